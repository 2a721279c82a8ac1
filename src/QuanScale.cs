/*
 * Shrinks the object by 8 units per second on every axis while moving it by Direction each second.
 * It is destroyed once any axis reaches zero, so a scale of 1 lasts 0.125 seconds.
 */
using UnityEngine;

public class QuanScale : MonoBehaviour {

	public Vector3 Direction;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.localScale -= new Vector3(1f, 1f, 1f) * 8f * Time.deltaTime;

		transform.localPosition += Direction * Time.deltaTime;

		if (transform.localScale.x <= 0 || transform.localScale.y <= 0 || transform.localScale.z <= 0)
			Destroy(gameObject);
	}
}
