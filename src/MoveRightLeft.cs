/*
 * Loops a leftward move: snap back to the original local x, ease left by MoveDistance in 1/Speed
 * seconds, wait 0.5 seconds, then repeat. With Speed 6, each move takes about 0.17 seconds.
 */
using UnityEngine;

public class MoveRightLeft : MonoBehaviour {

	private float OrigX;

	public float MoveDistance = 10f;

	public float Speed = 6f;

	// Use this for initialization
	void Start () {
		OrigX = transform.localPosition.x;
		OnMove1();
	}

	void OnMove1() {
		// The return to OrigX is an instant jump, not a tween.
		transform.localPosition = new Vector3(OrigX, transform.localPosition.y, transform.localPosition.z);
		iTween.MoveTo(gameObject, iTween.Hash(
			"x", OrigX - MoveDistance,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 1f / Speed,
			"oncomplete", "OnMove2",
			"oncompletetarget", gameObject));

	}
	
	void OnMove2() {
		Invoke("OnMove1", 0.5f);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
