/*
 * At Start, shifts the world position once by a random amount between -Offset and Offset on each
 * axis. An axis with a zero offset does not move.
 */
using UnityEngine;

public class RandomMovePos : MonoBehaviour {

	public Vector3 Offset = new Vector3();

	// Use this for initialization
	void Start () {
		transform.position += new Vector3(Random.Range(- Offset.x, Offset.x),
		                                 Random.Range(-Offset.y, Offset.y),
		                                 Random.Range(-Offset.z, Offset.z));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
