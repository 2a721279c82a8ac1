/*
 * Spawns bursts of objects ahead of the camera, timed by distance the car has travelled rather
 * than by time. Update fills a distance counter faster as the run gets longer. When the counter
 * reaches a random threshold, it picks a burst size and starts GenerateYunShi, which spawns one
 * object and reschedules itself until the count runs out.
 */
using UnityEngine;

public class GenerateLiuXingYu : MonoBehaviour {
	
	public GameObject usePrefab;
	
	public float GenCD = 20f;
	public float GenCDFloat = 5f;
	public float mGenCD;
	public float mGenTime;
	
	public int YunShiCount = 10;
	
	public float GenPositonZMin = -1.05f;
	public float GenPositonZMax = 1.05f;
	public float GenPositonXForward = 5f;
	
	private float QuickByDistanceBase = 10000f;


	public float SpeedScale = 3f;
	private Camera mainCamera;
	
	// Use this for initialization
	void Start () {
		if (GlobalGameData.IsInGuide) {
			// Destroy takes effect at the end of the frame, so the rest of Start still runs.
			Destroy(this.gameObject);
		}
		mainCamera = Camera.main;
		mGenCD = Random.Range(GenCD - GenCDFloat, GenCD + GenCDFloat);
		mGenTime = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		if (GlobalGameData.CurrentCarObject.IsDead) {
			return;
		}
		// The multiplier is 1 + 3 * min(2, distance / 10000): 2.5 at 5000 and capped at 7 from
		// 20000 on.
		mGenTime += GlobalGameData.DeltaDistance * (1 + SpeedScale * Mathf.Min(2, GlobalGameData.CurrentRunDistance / QuickByDistanceBase));
		
		if (mGenTime >= mGenCD) {
			mGenCD = Random.Range(GenCD - GenCDFloat, GenCD + GenCDFloat);
			mGenTime = 0f;
			// The int Random.Range excludes its upper bound: at distance 0 this gives 11 to 20,
			// and every further 10000 adds 1 to both ends.
			YunShiCount = Random.Range(10 + (int)((QuickByDistanceBase + GlobalGameData.CurrentRunDistance) / QuickByDistanceBase), 
				20 + (int)((QuickByDistanceBase + GlobalGameData.CurrentRunDistance) / QuickByDistanceBase));
			Invoke("GenerateYunShi", Random.Range(0f, 0.1f));
		}
	}
	
	void GenerateYunShi() {
		YunShiCount --;
		// The count is decremented before the check, so a count of N yields N spawns, each 0 to
		// 0.1 s apart.
		if (YunShiCount >= 0) {
			Vector3 position = new  Vector3(mainCamera.transform.position.x + Random.Range(0f, GenPositonXForward), 2f
				, Random.Range(GenPositonZMin, GenPositonZMax));
			Instantiate(usePrefab, position, usePrefab.transform.rotation);
			Invoke("GenerateYunShi", Random.Range(0f, 0.1f));
		}
	}
}
