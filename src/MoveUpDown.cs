/*
 * Bounces the object's local y between OrigY + MoveDistance/2 and OrigY - MoveDistance/2, starting
 * upward. Each leg eases over 1/Speed seconds, and iTween's oncomplete callback starts the next
 * leg. With the defaults, it swings 5 units above and 5 below the start in about 0.17 seconds per
 * leg.
 */
using UnityEngine;

public class MoveUpDown : MonoBehaviour {
	
	private float OrigY;
	
	public float MoveDistance = 10f;
	
	public float Speed = 6f;

	// Use this for initialization
	void Start () {
		OrigY = transform.localPosition.y;
		OnMoveBottom();
	}

	void OnMoveTop() {
		iTween.MoveTo(gameObject, iTween.Hash(
			"y", OrigY - MoveDistance / 2,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 1f / Speed,
			"oncomplete", "OnMoveBottom",
			"oncompletetarget", gameObject));
	}
	
	void OnMoveBottom() {
		iTween.MoveTo(gameObject, iTween.Hash(
			"y", OrigY + MoveDistance / 2,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 1f / Speed,
			"oncomplete", "OnMoveTop",
			"oncompletetarget", gameObject));
	}
	
	// Update is called once per frame
	void Update () {

	}
}
