/*
 * Pulses the mesh between the colors ColorLow and ColorHigh with iTween, passing only r, g and b.
 * Each tween's completion callback starts the opposite one until End sets isEnd.
 */
using UnityEngine;

public class AutoShine2Color : MonoBehaviour
{
	public GameObject mesh;

	public Color ColorLow;

	public Color ColorHigh;

	private bool isEnd;

	public float ChangeTime = 0.5f;

	private void Start()
	{
		OnColorOn();
	}

	private void OnColorOn()
	{
		if (!isEnd)
		{
			iTween.ColorTo(mesh, iTween.Hash("r", ColorLow.r, "g", ColorLow.g, "b", ColorLow.b, "time", ChangeTime, "oncomplete", "OnColorOff", "oncompletetarget", base.gameObject));
		}
	}

	private void OnColorOff()
	{
		if (!isEnd)
		{
			iTween.ColorTo(mesh, iTween.Hash("r", ColorHigh.r, "g", ColorHigh.g, "b", ColorHigh.b, "time", ChangeTime, "oncomplete", "OnColorOn", "oncompletetarget", base.gameObject));
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Fades to ColorLow over 0.1 s and blocks further callback tweens; Begin clears the flag and
	/// restarts.
	/// </summary>
	public void End()
	{
		iTween.ColorTo(mesh, iTween.Hash("r", ColorLow.r, "g", ColorLow.g, "b", ColorLow.b, "time", 0.1f));
		isEnd = true;
	}

	public void Begin()
	{
		isEnd = false;
		OnColorOn();
	}
}
