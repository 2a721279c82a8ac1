/*
 * Places this object at a target plus an offset each LateUpdate, after targets have moved, with
 * optional fixed Y and a fixed or scaled Z. In camera mode Start first follows the intro car and
 * plays its animation. When that animation ends, LateUpdate swaps in the real car, starts it at
 * speed 2 on the intro car's x and z, and follows it. If the target is lost, the last measured
 * velocity keeps the object drifting.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

	public Transform FollowTarget;
	public Vector3 Offset;
	public bool IsYFixed;
	public float YFixedValue;
	public bool IsZFixed;
	public float ZFixedValue;
	public bool IsRotationYFollow;
	public float ZScaleValue = 0.1f;
	private Vector3 PreAngles;
	
	/// <summary>
	/// Velocity measured in Follow and reused while CurrentFollow is null.
	/// </summary>
	public Vector3 PreSpeed;
	public Animation OpenCar;
	public bool IsUseForCamera;
	public bool IsOpening = true;
	public Vector3 OpenSpeed = new Vector3(1f, 0f, 0f);
	
	/// <summary>
	/// Stops LateUpdate from ending the intro before the animation has started.
	/// </summary>
	bool IsPlayed;
	
	public Transform CurrentFollow;
	public float MinDis = 1f;
	
	// Use this for initialization
	void Start () {
		PreAngles = this.transform.eulerAngles;
		if (IsUseForCamera) {	
			FollowTarget.gameObject.SetActiveRecursively(false);
			CurrentFollow = OpenCar.gameObject.transform;
			Follow();
			DelayPlayOpening();
		}
		else {
			CurrentFollow = FollowTarget;
		}
	}
	
	void DelayPlayOpening() {
		OpenCar.Play();			
		IsPlayed = true;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (IsUseForCamera) {
			
			if (IsOpening) {
				
				if (!IsPlayed) {
					return;
				}
				
				if (!OpenCar.isPlaying) {
					this.IsUseForCamera = false;
					IsOpening = false;
					// The intro car is hidden and the real car is shown in its place, at ground
					// height.
					OpenCar.gameObject.SetActiveRecursively(false);
					FollowTarget.gameObject.SetActiveRecursively(true);
					CarControl theCarControl = FollowTarget.GetComponent<CarControl>();
					theCarControl.Speed = new Vector3(2f, 0f, 0f);
					FollowTarget.position = new Vector3(OpenCar.gameObject.transform.position.x, 0f, OpenCar.gameObject.transform.position.z);
					CurrentFollow = FollowTarget;
				}
			}
		}
		if (CurrentFollow == null) {
			this.transform.position += PreSpeed * Time.deltaTime;
			return;
		}
		Follow();
	}
	
	void Follow () {
		Vector3 preVel = this.transform.position;				
		this.transform.position = CurrentFollow.position + Offset;
		
		if (IsYFixed) {
			this.transform.position = new Vector3(this.transform.position.x, YFixedValue, this.transform.position.z);
		}
		
		if (IsZFixed) {
			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, ZFixedValue);
		}
		else {
			// Z is scaled rather than offset: a target at z = 2 with ZScaleValue 0.1 gives z =
			// 0.2, and Offset.z is dropped in both branches.
			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, CurrentFollow.position.z * ZScaleValue);
		}
	
		PreSpeed = (this.transform.position - preVel ) / Time.deltaTime;
	
		if (IsRotationYFollow) {
			this.transform.eulerAngles = new Vector3(PreAngles.x, PreAngles.y + CurrentFollow.eulerAngles.y, PreAngles.z);
		}
	}
	
}
