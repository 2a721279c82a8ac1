/*
 * Represents a coin that is either idle or homing. While idle it spins slowly. It is collected
 * when the current car comes within minHitDistance. While the car's HaveCoinCollectionTime is
 * positive, it instead takes the car as Target once within five times that distance. A coin given
 * a Target at Start first rises briefly through iTween. Afterwards it accelerates toward Target
 * plus Offset and adds Value to ThisTimeCoin on arrival. Value doubles at Start when
 * IsHaveDoubleCoin is set.
 */
using UnityEngine;

public class GoldControl : MonoBehaviour {
	public Transform Target;

	public Vector3 Offset;

	/// <summary>
	/// Blocks homing until the iTween rise calls OnMoveUp. The proximity path clears it directly,
	/// so homing starts at once.
	/// </summary>
	private bool isMovingUp = true;

	public float Speed = 6f;

	public float minHitDistance = 0.1f;

	public bool isLocalUp = true;

	public int Value = 1;

	public float ThePitch = 1;

	// Use this for initialization
	void Start () {
		if (Target != null) {
			isMovingUp = true;
			if (isLocalUp) {
				iTween.MoveTo(this.gameObject, iTween.Hash
			              ("y", transform.localPosition.y + 0.2f, "time", 0.2f, "islocal", true, "oncomplete", "OnMoveUp", "oncompletetarget", this.gameObject));
			} else {
				iTween.MoveTo(this.gameObject, iTween.Hash
			              ("y", transform.position.y + 0.5f, "time", 0.5f, "oncomplete", "OnMoveUp", "oncompletetarget", this.gameObject));
			}
		}

		if (GlobalGameData.IsHaveDoubleCoin) {
			Value *= 2;
		}
	}



	private void OnMoveUp() {
		isMovingUp = false;
		// Detaching keeps a moving parent from dragging the coin while it homes in world space.
		transform.parent = null;
	}

	// Update is called once per frame
	void Update () {
		if (Camera.mainCamera == null || Camera.mainCamera.enabled == false)
			return;

		if (Target == null) {
			transform.localEulerAngles += new Vector3(0, 400f * Time.deltaTime, 0);
			if (GlobalGameData.CurrentCarObject.HaveCoinCollectionTime > 0) {
				if ((GlobalGameData.CurrentCarObject.transform.position - transform.position).magnitude
						<= minHitDistance * 5) {
					Target = GlobalGameData.CurrentCarObject.transform;
					isMovingUp = false;
				}

			} else if ((GlobalGameData.CurrentCarObject.transform.position - transform.position).magnitude
					<= minHitDistance) {
				GlobalGameData.ThisTimeCoin += Value;
				AudioManager.Instance.PlaySound("InGameGetCoin");
				Destroy(gameObject);
			}

			// Idle coins left behind the camera on x are destroyed.
			if (transform.position.x < Camera.mainCamera.transform.position.x) {
				Destroy(gameObject);
			}
			return;
		}


		transform.localEulerAngles += new Vector3(0, 2000f * Time.deltaTime, 0);

		if (isMovingUp)
			return;

		Vector3 target = Target.position + Offset;
		Vector3 vec = target - transform.position;
		
		// Speed grows each frame by the frame time plus the remaining distance. For example, Speed
		// 6 at distance 2 with a 0.02 s frame becomes 8.02, giving a step of 0.16.
		Speed += Time.deltaTime + vec.magnitude;

		// Snaps to the target when this frame's step would reach or pass it, so the coin cannot
		// overshoot.
		if (vec.magnitude <= Speed * Time.deltaTime) {
			
			transform.position = Target.position;

			GlobalGameData.ThisTimeCoin += Value;
			if (GlobalGameData.IsAudioOn == 1) {
				// The sound name uses ThePitch truncated to an int, so 1 gives "InGameGetCoin1".
				AudioManager.Instance.PlaySound("InGameGetCoin" + (int)ThePitch);
				
			}
			Destroy(gameObject);
			
		} else {

			transform.position += vec.normalized * Speed * Time.deltaTime;
		}

	}
}
