/*
 * On Awake, fixes the camera's orthographic size at 100 and its aspect at 0.667.
 */
using UnityEngine;

public class CameraInGameControlPortrait : MonoBehaviour
{
	private void Awake()
	{
		base.camera.orthographicSize = 100f;
		base.camera.aspect = 0.667f;
	}
}
