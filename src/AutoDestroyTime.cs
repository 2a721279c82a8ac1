/*
 * Destroys the object after LastTime seconds of scaled frame time; a value of zero or less
 * destroys it on the first Update.
 */
using System;
using UnityEngine;

public class AutoDestroyTime : MonoBehaviour
{
	public float LastTime = 2f;

	private void Start()
	{
	}

	private void Update()
	{
		LastTime -= Time.deltaTime;
		if (LastTime <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
