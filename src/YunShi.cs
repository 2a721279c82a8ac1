/*
 * Moves one falling object toward a shadow marker that slides along x near the followed car,
 * enables its collider close to the ground and, on reaching the shadow's height, spawns
 * YunShiExplode and destroys collider, shadow and parent. Start places the shadow and picks the
 * speed, and removes the whole group when the game is not in the gaming state.
 */
using UnityEngine;

public class YunShi : MonoBehaviour {
	
	public Vector3 OffsetRangeFrom = new Vector3(0, 0, -0.5f);		// 偏移范围
	public Vector3 OffsetRange = new Vector3(2f, 0, 0.5f);			// 偏移范围
	
	public Transform Target;
	
	public Vector3 Offset;
	
	public float Speed = 1f;
	public float TargetSpeed = 2.2f;
	public float TargetSpeedFloat = 0.4f;

	public GameObject YunShiExplode;
	public Transform TargetShadow;
	public Collider YunShiCollider;
	public ParticleEmitter Trailer;

	private float genExplode;
	private bool isExploded;

	// Use this for initialization
	void Start () {
		
		// With the defaults x falls between 0 and 2 and z between -0.5 and 0.5; y stays 0.
		Offset = new Vector3( Random.Range(OffsetRangeFrom.x, OffsetRange.x), 0, Random.Range(OffsetRangeFrom.z, OffsetRange.z) );
		
		if ( GlobalGameData.CurGameState != GameState.Gaming )
		{
			Destroy(this.transform.parent.gameObject);
			return;
		}
		
		if (Camera.mainCamera.transform.parent.GetComponent<CameraSmoothFollow>().CurrentFollow == null)
		{
			return;
		}
		
		GameObject target = Camera.mainCamera.transform.parent.GetComponent<CameraSmoothFollow>().CurrentFollow.gameObject;
		if (target == null)
		{
			Destroy(this.transform.parent.gameObject);
			return;
		}
		
		Target = target.transform;
		
		TargetShadow.position = new Vector3(Target.position.x + Offset.x, 0.05f, Offset.z);
		
		//	计算速度
		TargetSpeed = Mathf.Max(1.5f, GlobalGameData.CurrentCarObject.Speed.x) + Random.Range(-TargetSpeedFloat, TargetSpeedFloat);
		
		Invoke("LaterSound", 0.5f);
	}
	
	void LaterSound()
	{
		AudioManager.Instance.PlaySound("YunShiPassBy");
	}
	
	// Update is called once per frame
	void Update () {
		
		// 已经爆了，等待销毁
		if ( isExploded ) {
			if ( genExplode > 0 ) {
				genExplode -= Time.deltaTime;
			}
			
			if ( genExplode <= 0 ) {
				if ( null != Trailer ) {
					// 残留物
					Trailer.minEnergy *= 0.5f;
					Trailer.maxEnergy *= 0.5f;
				}
			}
			return;
		}
		
		TargetShadow.position = new Vector3( TargetShadow.position.x+TargetSpeed*Time.deltaTime,0.05f,Offset.z);

		// Snapping x to the shadow first makes the next step move only in y and z at Speed per
		// second while keeping pace with the shadow.
		transform.position = new Vector3(TargetShadow.position.x, transform.position.y, transform.position.z);
		transform.position = transform.position + (TargetShadow.position - transform.position).normalized * Speed * Time.deltaTime;
		
		// With the shadow at 0.05 this turns on at height 0.15.
		if ( transform.position.y <= TargetShadow.position.y*3 && YunShiCollider.enabled == false ) {
			YunShiCollider.enabled = true;
		}
		
		// 爆炸了
		if ( transform.position.y-0.01f <= TargetShadow.position.y )
		{
			genExplode = 0.1f;
			if ( isExploded == false ) {
				isExploded = true;
				Transform yunShiTrans = ((GameObject)Instantiate(YunShiExplode, transform.position, Quaternion.identity)).transform;
				yunShiTrans.eulerAngles = new Vector3(0, Random.Range(0,360), 0);
			}
			
			if ( null != Trailer ) {
				Trailer.minEnergy *= 0.5f;
				Trailer.maxEnergy *= 0.5f;
			}
			
			Destroy(YunShiCollider.gameObject);
			Destroy( TargetShadow.gameObject );
			Destroy( transform.parent.gameObject );
			
		} else {
			// The shadow grows as the object falls: height 1 gives 0.15, height 0.1 gives 0.6.
			float shadowScale = 0.1f + TargetShadow.position.y / transform.position.y;
			TargetShadow.localScale = new Vector3(shadowScale, shadowScale, shadowScale);
		}
	}
}
