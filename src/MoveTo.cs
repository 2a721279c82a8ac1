/*
 * Handles an item that stays put until it gets a Target, either through SetTarget or by being hit
 * by a collider tagged Bullet, which targets the current car. The Rigidbody is then made kinematic
 * so physics stops moving the item. It then homes in with an accelerating speed. On arrival it
 * passes CurItemType to the car's OnGetItem, except for the self type. The object must have a
 * Rigidbody.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour {
	private Transform Target;

	public Vector3 Offset = new Vector3();

	public float Speed = 6f;

	public eItemType CurItemType = eItemType.self;

	public float minHitDistance = 0.05f;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		if (Camera.mainCamera == null || Camera.mainCamera.enabled == false)
			return;
		if (Target == null)
			return;
		
		Vector3 target = Target.position + Offset;
		Vector3 vec = target - transform.position;
		
		
		// Speed grows by the frame time plus the remaining distance, so the approach speeds up as
		// it goes.
		Speed += Time.deltaTime + vec.magnitude;
		
		if (vec.magnitude <= Speed * Time.deltaTime) {
			
			transform.position = Target.position;
			// The self type only removes the object and grants nothing.
			if (CurItemType != eItemType.self) {
				GlobalGameData.CurrentCarObject.OnGetItem(CurItemType);
			}
			Destroy(gameObject);
			
		} else {
			
			transform.position += vec.normalized * Speed * Time.deltaTime;
		}
	}

	public void SetTarget(Transform target) {
		this.GetComponent<Rigidbody>().isKinematic = true;
		Target = target;
	}

	private void OnCollisionEnter(Collision collision) {
		ContactPoint contact = collision.contacts[0];
		
		Collider cl = contact.otherCollider;
		
		if (cl.gameObject.tag == "Bullet") {
			this.GetComponent<Rigidbody>().isKinematic = true;
			Target = GlobalGameData.CurrentCarObject.transform;
		}
	}
}
