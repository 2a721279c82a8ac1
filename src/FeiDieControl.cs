/*
 * Moves a chasing object that drifts at a fixed velocity until the player's car is ahead of it,
 * then homes in on the car horizontally and slows to the car's minimum speed once it is close.
 * Start registers the object in GlobalGameData.CurFeiDie and replaces any earlier one, so only the
 * newest instance is kept there. A bullet collision counts an escape and removes the registered
 * instance.
 */
using UnityEngine;

public class FeiDieControl : MonoBehaviour {
	
	public Vector3 OrigSpeed = new Vector3 (0f, 0f, 0f);
	public Vector3 Speed = new Vector3 (0f, 0f, 0f);
	public float SpeedValue = 2f;
	public Vector3 Offset = new Vector3 (0f, 0f, 0f);
	private float OrigSpeedValue;
	public ParticleEmitter CarOnUFOFire;
	
	// Use this for initialization
	void Start () {
		if (GlobalGameData.CurFeiDie != null) {
			Destroy(GlobalGameData.CurFeiDie);	
		}
		GlobalGameData.CurFeiDie = this.gameObject;
		
		// Keeps the inspector velocity so Update can fall back to it whenever the car is dead,
		// missing or behind this object.
		OrigSpeed = Speed;
		
		
		// Division binds first, so with MinSpeedX 3 and MaxSpeedX 8 this is 3 + 0.5 = 3.5; the
		// next two lines cap it at 6 and at 75% of MaxSpeedX.
		SpeedValue = (GlobalGameData.CurrentCarObject.MinSpeedX + 4.0f / GlobalGameData.CurrentCarObject.MaxSpeedX);
		SpeedValue = Mathf.Min(SpeedValue, GlobalGameData.CurrentCarObject.MaxSpeedX * 0.75f);
		SpeedValue = Mathf.Min(SpeedValue, 6.0f);
		OrigSpeedValue = SpeedValue;
		AudioManager.Instance.PlaySound("UFOApr");
	}
	
	// Update is called once per frame
	void Update () {
		if(GlobalGameData.CurrentCarObject != null && !GlobalGameData.CurrentCarObject.IsDead) {
			if (GlobalGameData.CurrentCarObject.transform.position.x > this.transform.position.x) {
				// Only the horizontal gap counts, so height differences never stop the chase or
				// trigger the catch.
				Vector3 thevel = GlobalGameData.CurrentCarObject.transform.position + Offset - this.transform.position;
				thevel.y = 0f;
				
				// Inside 0.2 units the car is hit every frame and this object drops to the car's
				// minimum speed to stay over it.
				if (thevel.magnitude < 0.2f) {
					GlobalGameData.CurrentCarObject.UFODestroy();
					CarOnUFOFire.emit = true;
					CarOnUFOFire.transform.position = GlobalGameData.CurrentCarObject.transform.position;
					SpeedValue = GlobalGameData.CurrentCarObject.MinSpeedX;
				}
				else {
					SpeedValue = OrigSpeedValue;
					CarOnUFOFire.emit = false;
				}

				Speed = thevel.normalized * SpeedValue;
			}
			else {
				Speed = OrigSpeed;
			}
		}
		else {
			Speed = OrigSpeed;
		}
		
		
		
		this.transform.position += Speed * Time.deltaTime;
		
		// Banks against horizontal motion: Speed.x of 3 gives a roll of -18 degrees.
		this.transform.eulerAngles = new Vector3 (this.transform.eulerAngles.x, this.transform.eulerAngles.y, -Speed.x * 6f);
	}
	
	void OnCollisionEnter(Collision collision) {
        // Only the first contact is checked.
        ContactPoint contact = collision.contacts[0];
        Collider hitObject = contact.otherCollider;
        
		if (hitObject.gameObject.tag == "Bullet") {
			GlobalGameData.ThisTimeEscapeUFOCount ++;
			DestroyObject(GlobalGameData.CurFeiDie);
			GlobalGameData.CurFeiDie = null;
		}
	}
	
	
}
