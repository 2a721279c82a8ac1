/*
 * Flies a spawned piece with a random, mainly upward starting velocity under constant gravity,
 * playing the explosion sound once at start.
 */
using UnityEngine;

public class YunShiExplode : MonoBehaviour {

	private Vector3 OrigSpeed;
	public float MinX = -0.2f;
	public float MaxX = 0.2f;
	public float MinY = 1.6f;
	public float MaxY = 2;
	public float MinZ = -0.2f;
	public float MaxZ = 0.2f;
	public float Gravity = 4f;

	// Use this for initialization
	void Start () {
		OrigSpeed = new Vector3(Random.Range(MinX, MaxX), Random.Range(MinY, MaxY), Random.Range(MinZ, MaxZ));
		
		AudioManager.Instance.PlaySound("YunShiExplode");
	}
	
	// Update is called once per frame
	void Update () {
		// Per-frame integration; with defaults the upward 1.6 to 2 is gone after 0.4 to 0.5
		// seconds.
		OrigSpeed.y -= Time.deltaTime * Gravity;
		transform.position += OrigSpeed * Time.deltaTime;
	}
}
