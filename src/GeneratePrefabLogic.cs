/*
 * Spawns randomly chosen prefabs ahead of the main camera each time a counter passes a randomly
 * drawn threshold. The counter grows by frame time or by the run's per-frame distance. It grows
 * faster as the run gets longer. It only grows while the game is in Gaming state, the gaming state
 * matches EffectGamingState unless IsAlwaysGenerate is set, and the current car is alive. Spawned
 * cars, or each child of a car team, are added to the EnemyManager's list and given a reference
 * back to it. Instances meant only for the guide, or only for normal play, destroy themselves in
 * the other mode.
 */
using UnityEngine;

/// <summary>
/// 间隔一定时间生成预制体
/// </summary>
public class GeneratePrefabLogic : MonoBehaviour {
	
	/// <summary>
	/// The prefab objs.
	/// </summary>
	public GameObject[] PrefabObjs;
	
	/// <summary>
	/// The gen CD.
	/// </summary>
	public float GenCD = 2f;

	public float GenCDFloat = 1.5f;
	
	/// <summary>
	/// The gen positon X forward.
	/// </summary>
	public float GenPositonXForward = 5f;

	public float GenPositonXForwardMax = 10f;
	
	/// <summary>
	/// The gen position Z.
	/// </summary>
	public float GenPositonZMin = 0.9f;

	public float GenPositonZMax = 1.05f;

	/// <summary>
	/// When set, each random Z has a one-in-four chance of being negated, because the integer
	/// Random.Range(0, 4) returns 0 to 3.
	/// </summary>
	public bool IsGenZConverse;

	public bool IsGenPositionZFixed;

	/// <summary>
	/// Used instead of the Z range when IsGenPositionZFixed is set. One entry is picked at random,
	/// so the array must not be empty then.
	/// </summary>
	public float[] GenPositionZArrow;

	/// <summary>
	/// mGenCD is the current threshold and mGenTime the counter that builds toward it. A new
	/// threshold is drawn after every spawn.
	/// </summary>
	public float mGenCD = 0f;
	public float mGenTime = 0f;

	/// <summary>
	/// Run distance at which the growth multiplier reaches its cap of 1 + SpeedScale.
	/// </summary>
	private float QuickByDistanceBase = 3000;
	
	public float SpeedScale = 1.0f;

	private Camera mainCamera = null;

	public bool IsUsePrefabPosition = false;

	public float GenPositionY;

	public EnemyManager CarManager;

	public bool IsAlwaysGenerate = false;

	public GamingState EffectGamingState = GamingState.Normal;

	/// <summary>
	/// A positive value counts down each frame and destroys this spawner at zero. The default -1
	/// means no lifespan.
	/// </summary>
	public float LastTime = -1f;

	/// <summary>
	/// When positive, the first spawn picks only from the first FirstTimeRestrict prefabs. The
	/// value is then set to -1.
	/// </summary>
	public int FirstTimeRestrict = -1;

	public bool IsCarTeam = false;

	public bool IsGenByTime = false;

    public bool IsNeedAddToList = true;

	/// <summary>
	/// While the run distance is below this value, only PrefabObjs[0] is spawned. Zero turns the
	/// rule off.
	/// </summary>
	public float DistanceOnlyOne = 0;

	public bool IsGuidMode = false;
    public bool IsMute = false;

	// Use this for initialization
	void Start () {
		if (GlobalGameData.IsInGuide && !IsGuidMode) {
			Destroy(gameObject);
		} else if (!GlobalGameData.IsInGuide && IsGuidMode) {
			Destroy(gameObject);
		}
		mainCamera = Camera.main;
		// With the defaults, GenCD 2 and GenCDFloat 1.5, the threshold falls between 0.5 and 3.5.
		mGenCD = Random.Range(GenCD - GenCDFloat, GenCD + GenCDFloat);

	}
	
	// Update is called once per frame
	void Update () {
		// The lifespan runs before the state checks, so it elapses even on frames where nothing is
		// spawned.
		if (LastTime > 0) {
			LastTime -= Time.deltaTime;
			if (LastTime <= 0) {
				Destroy(gameObject);
			}
		}

		if (GlobalGameData.CurGameState != GameState.Gaming)
			return;

		if (!IsAlwaysGenerate && GlobalGameData.CurGamingState != EffectGamingState)
			return;

		if (GlobalGameData.CurrentCarObject.IsDead)
			return;

		// The multiplier is 1 + SpeedScale * min(1, distance / 3000). With SpeedScale 1, a
		// distance of 1500 gives 1.5, and any distance from 3000 up gives 2.
		if (IsGenByTime)
			mGenTime += Time.deltaTime * (1f + SpeedScale * Mathf.Min(1.0f, 
				GlobalGameData.CurrentRunDistance / QuickByDistanceBase));
		else
			mGenTime += GlobalGameData.DeltaDistance * (1f + SpeedScale * Mathf.Min(1.0f, 
				GlobalGameData.CurrentRunDistance / QuickByDistanceBase));

		if (mGenTime >= mGenCD)		//每隔时间控制
		{
			mGenCD = Random.Range(GenCD - GenCDFloat, GenCD + GenCDFloat);
			
			// Any overshoot past the threshold is dropped rather than carried over.
			mGenTime = 0f;

			float posZ = 0f;
			
			Vector3 pos;

			GameObject obj;
			if (DistanceOnlyOne > 0 && GlobalGameData.CurrentRunDistance < DistanceOnlyOne) {
				obj = PrefabObjs[0];
			} else if (FirstTimeRestrict > 0) {
				// The integer range excludes its upper bound, so FirstTimeRestrict 3 picks index
				// 0, 1 or 2.
				obj = PrefabObjs[Random.Range(0, FirstTimeRestrict)];
				FirstTimeRestrict = -1;
			} else {
				obj = PrefabObjs[Random.Range(0, PrefabObjs.Length)];
			}

			// X is always the camera's x plus 5 to 10 by default. The prefab option keeps the
			// prefab's own y and z.
			if (IsUsePrefabPosition) {
				pos = new Vector3(mainCamera.transform.position.x + Random.Range(GenPositonXForward, GenPositonXForwardMax), 
				obj.transform.position.y, obj.transform.position.z);
			} else {
				if (!IsGenPositionZFixed) {
					posZ = Random.Range(GenPositonZMin, GenPositonZMax);

					if (IsGenZConverse && Random.Range(0, 4) == 0) {
						posZ = -posZ;
					}
				} else {
					posZ = GenPositionZArrow[Random.Range(0, GenPositionZArrow.Length)];
				}
				pos = new Vector3(mainCamera.transform.position.x + Random.Range(GenPositonXForward, GenPositonXForwardMax), 
				GenPositionY, posZ);
			}

			GameObject newObj = Instantiate(obj, pos, obj.transform.rotation) as GameObject;

			if (CarManager != null && IsNeedAddToList) {
				// In a team, each child is registered separately, so every child needs a
				// CarEnemyControl component.
				if (IsCarTeam) {
					for (int i = 0; i < newObj.transform.childCount; i++) {
						Transform child = newObj.transform.GetChild(i);
                        CarManager.EnemyCarList.Add(child.gameObject);
						child.GetComponent<CarEnemyControl>().theEnemyManager = CarManager;
					}
				} else {
					CarManager.EnemyCarList.Add(newObj);
					newObj.GetComponent<CarEnemyControl>().theEnemyManager = CarManager;
				}
			}
		}
	}
}
