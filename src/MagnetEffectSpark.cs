/*
 * Destroys its object once more than two seconds of frame time have built up.
 */
using UnityEngine;

public class MagnetEffectSpark : MonoBehaviour {

	float lastTime = 0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		lastTime += Time.deltaTime;

		if (lastTime > 2f)
			Destroy(gameObject);
	}
}
