/*
 * Holds an Animation reference and a minimum and maximum value, 6 and 10 by default, set per
 * instance.
 */
using UnityEngine;

public class RandomPlayAnim : MonoBehaviour {

	public Animation Anim;

	public float PlayCDMin = 6f;

	public float PlayCDMax = 10f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
