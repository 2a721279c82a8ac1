/*
 * Acts as an obstacle that reacts to the first contact point of each collision. The car always
 * shows a hit effect at that point. A collider tagged Bullet or Laser destroys the obstacle and
 * makes the car play its knock-down at this position.
 */
using UnityEngine;

public class LuZhangControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnCollisionEnter(Collision collision) {
		ContactPoint contact = collision.contacts[0];
		
		Collider cl = contact.otherCollider;

		GlobalGameData.CurrentCarObject.InitHitEffect(contact.point);

		if (cl.gameObject.tag == "Bullet") {

			// The TankBulletControl is looked up two parents above the bullet's collider. The
			// bullet is exploded only if that component is found.
			TankBulletControl bulletControl = cl.transform.parent.parent.gameObject.GetComponent<TankBulletControl>();
			if (bulletControl != null) {
				bulletControl.Explode();
			}

			Destroy(this.gameObject);
			GlobalGameData.CurrentCarObject.PlayLuZhangDown(transform.position);
			
		} else if (cl.gameObject.tag == "Laser") {
			Destroy(this.gameObject);
			GlobalGameData.CurrentCarObject.PlayLuZhangDown(transform.position);
		}


	}
}
