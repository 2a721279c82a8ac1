/*
 * Caps the frame rate at 60, disables screen sleep, and fixes camera size and aspect.
 */
using UnityEngine;

public class CameraControlPortrait : MonoBehaviour
{
	private void Awake()
	{
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = -1;
		base.camera.orthographicSize = 100f;
		base.camera.aspect = 0.667f;
	}

	private void Update()
	{
	}
}
