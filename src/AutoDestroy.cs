/*
 * Destroys this object once it is more than DestroyDistance units left of the main camera, or that
 * camera is missing or disabled.
 */
using System;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	private Camera mainCamera;

	public int DestroyDistance = 5;

	private void Start()
	{
		mainCamera = Camera.main;
	}

	private void Update()
	{
		if (mainCamera == null || !mainCamera.enabled || base.transform.position.x < mainCamera.transform.position.x - DestroyDistance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
