/*
 * Pulses the mesh between grey levels ColorLow and ColorHigh with iTween. Each tween's completion
 * callback starts the opposite tween, so the loop runs until End sets isEnd.
 */
using UnityEngine;

public class AutoShine : MonoBehaviour
{
	public GameObject mesh;

	private bool isEnd;

	public float ColorLow = 0.7f;

	public float ColorHigh = 1f;

	public float ChangeTime = 0.5f;

	private void Start()
	{
		OnColorOn();
	}

	private void OnColorOn()
	{
		if (!isEnd)
		{
			iTween.ColorTo(mesh, iTween.Hash("r", ColorLow, "g", ColorLow, "b", ColorLow, "time", ChangeTime, "oncomplete", "OnColorOff", "oncompletetarget", base.gameObject));
		}
	}

	private void OnColorOff()
	{
		if (!isEnd)
		{
			iTween.ColorTo(mesh, iTween.Hash("r", ColorHigh, "g", ColorHigh, "b", ColorHigh, "time", ChangeTime, "oncomplete", "OnColorOn", "oncompletetarget", base.gameObject));
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Fades to ColorLow over 0.1 s and sets the flag that stops either callback from queueing
	/// another tween.
	/// </summary>
	public void End()
	{
		iTween.ColorTo(mesh, iTween.Hash("r", ColorLow, "g", ColorLow, "b", ColorLow, "time", 0.1f));
		isEnd = true;
	}

	/// <summary>
	/// Clears the flag and restarts the loop.
	/// </summary>
	public void Begin()
	{
		isEnd = false;
		OnColorOn();
	}
}
