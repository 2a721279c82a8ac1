/*
 * Picks and configures the player car at scene start, then moves the camera after it every
 * LateUpdate. Start reads the saved car, which the guide can override, activates only that entry
 * of AllPlayerCars, derives HP, MP and upgrade bonuses from PlayerPrefs and AllSkillInfo, and
 * shows item counters. With IsUseForCamera set, the camera first follows the OpenCar animation,
 * and LateUpdate switches to the real car once that animation stops. Follow eases the camera's own
 * x speed toward the target's measured speed and tilts and lowers the camera as speed rises.
 * GoToTarget supplies the capped steps, and Shake adds a short vertical jitter.
 */
using System;
using UnityEngine;

public class CameraSmoothFollow : MonoBehaviour
{
	public Transform[] AllPlayerCars;

	public Transform FollowTarget;

	public Vector3 Offset;

	public bool IsYFixed;

	public float YFixedValue;

	public bool IsZFixed;

	public float ZFixedValue;

	public float ZScaleValue = 0.1f;

	public bool IsRotationYFollow;

	private Vector3 PreAngles;

	public Vector3 PreSpeed;

	public Animation OpenCar;

	public GameObject OpenObject;

	private bool IsPlayed;

	public Vector3 OpenSpeed = new Vector3(1f, 0f, 0f);

	public Transform CurrentFollow;

	public bool IsUseForCamera;

	public bool IsOpening = true;

	public SpriteText MagnetCountText;

	public SpriteText MegaDashCountText;

	public SpriteText DashCountText;

	public SpriteText DoubleCoinText;

	public GameObject MegaDashCount;

	public GameObject DashCount;

	public GameObject DoubleCoinSign;

	public FeiDieControl FeiDie;

	public GameObject LastCarSkillBtns;

	public GameObject ComboLine;

	public GameObject OpenExplodeCars;

	public GameObject BeginBlack;

	public float MinDis = 1f;

	private float AddSpeedMin = 0.01f;

	public float SpeedX;

	private float SpeedXMax = 8f;

	private float SpeedXMin;

	private float SlowDisX = 0.1f;

	private float TargetPreX;

	private float TargetSpeedX;

	private float ShakeTime;

	public float MaxDistance = 1f;

	public float MaxDistanceFirst = 2f;

	private void OnDestroy()
	{
		SDK.HideMoGoAD();
	}

	private void Start()
	{
		SDK.HideMoGoAD();
		// Fades the black cover's alpha to 0 over 2 s, then OnBeginBlackHide deactivates it.
		BeginBlack.SetActiveRecursively(true);
		iTween.ColorTo(BeginBlack, iTween.Hash("a", 0, "time", 2, "oncomplete", "OnBeginBlackHide", "oncompletetarget", base.gameObject));
		// Saved car index, 0 when nothing is stored; during the guide the steps below replace it.
		GlobalGameData.CurrentCarType = (CarType)PlayerPrefs.GetInt("UsingCar", 0);
		string carName = string.Empty;
		int carIndex = 0;
		// Deactivates every car so that only the chosen one ends up active.
		for (int i = 0; i < AllPlayerCars.Length; i++)
		{
			AllPlayerCars[i].gameObject.SetActiveRecursively(false);
		}
		if (GlobalGameData.IsInGuide)
		{
			if (GlobalGameData.GuideCarStep == 0)
			{
				GlobalGameData.CurrentCarType = CarType.Car7;
			}
			else if (GlobalGameData.GuideCarStep == 1)
			{
				GlobalGameData.CurrentCarType = CarType.Fly;
			}
			else if (GlobalGameData.GuideCarStep == 2)
			{
				GlobalGameData.CurrentCarType = CarType.Tank;
			}
		}
		// The CarType value serves both as the index into AllPlayerCars and as the first index of
		// AllSkills, so both must follow the enum order.
		carIndex = (int)GlobalGameData.CurrentCarType;
		FollowTarget = AllPlayerCars[carIndex];
		carName = GlobalGameData.GetCarName(GlobalGameData.CurrentCarType);
		FollowTarget.gameObject.SetActiveRecursively(true);
		// Follow later reads IsOpening from this object.
		GlobalGameData.CurrentCarObject = FollowTarget.GetComponent<CarControl>();
		if (GlobalGameData.CurrentCarType == CarType.Last)
		{
			LastCarSkillBtns.SetActiveRecursively(true);
		}
		else
		{
			LastCarSkillBtns.SetActiveRecursively(false);
		}
		// These stay 0 for any car type that the switch does not list.
		int hpLevel = 0;
		int mpLevel = 0;
		int dashadd = 0;
		int coinAdd = 0;
		int recoveradd = 0;
		int largecar = 0;
		switch (GlobalGameData.CurrentCarType)
		{
		case CarType.Car7:
			coinAdd = PlayerPrefs.GetInt(carName + "_Upgrade1", 0);
			// The HP upgrade key defaults to 1, so a car with no stored upgrade gets hpLevel 0.
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade2", 1) - 1;
			break;
		case CarType.PiLi:
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade2", 1) - 1;
			break;
		case CarType.Muscle:
			largecar = PlayerPrefs.GetInt(carName + "_Upgrade2", 0);
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade3", 1) - 1;
			break;
		case CarType.Fly:
			mpLevel = PlayerPrefs.GetInt(carName + "_Upgrade1", 1);
			largecar = PlayerPrefs.GetInt(carName + "_Upgrade2", 0);
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade3", 1) - 1;
			if (GlobalGameData.IsInGuide)
			{
				largecar = 1;
			}
			// A trial run ignores saved upgrades and uses fixed levels.
			if (GlobalGameData.IsTryingCar)
			{
				largecar = 1;
				hpLevel = 4;
				mpLevel = 5;
			}
			break;
		case CarType.End:
			coinAdd = PlayerPrefs.GetInt(carName + "_Upgrade2", 0);
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade3", 1) - 1;
			if (GlobalGameData.IsTryingCar)
			{
				hpLevel = 4;
			}
			break;
		case CarType.LBJN:
			mpLevel = PlayerPrefs.GetInt(carName + "_Upgrade1", 1);
			dashadd = PlayerPrefs.GetInt(carName + "_Upgrade2", 0);
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade3", 1) - 1;
			break;
		case CarType.Bat:
			mpLevel = PlayerPrefs.GetInt(carName + "_Upgrade1", 1);
			recoveradd = PlayerPrefs.GetInt(carName + "_Upgrade2", 0);
			hpLevel = PlayerPrefs.GetInt(carName + "_Upgrade3", 1) - 1;
			break;
		case CarType.Tank:
			hpLevel = 0;
			break;
		case CarType.Last:
			hpLevel = 0;
			mpLevel = 5;
			break;
		}
		CarControl carControl = FollowTarget.GetComponent<CarControl>();
		// HP is (AllSkills[carIndex, 4, hpLevel + 1] truncated to int, plus 1) times 50; an entry
		// of 3 gives 200. hpLevel + 1 must fit the table's third dimension.
		carControl.SetHP(((int)AllSkillInfo.AllSkills[carIndex, 4, hpLevel + 1] + 1) * 50);
		// MP is 50 plus 70 per level: level 0 gives 50, level 5 gives 400.
		carControl.SetMP(mpLevel * 70 + 50);
		carControl.SetDashAdd(dashadd);
		carControl.SetCoinAdd(coinAdd);
		carControl.SetRecoverAdd(recoveradd);
		carControl.SetPressLargeCar(largecar);
		// The combo line stays only for LBJN with a dash upgrade or Bat with a recovery upgrade;
		// otherwise it is hidden and the flag is cleared.
		if ((GlobalGameData.CurrentCarType != CarType.LBJN || dashadd <= 0) && (GlobalGameData.CurrentCarType != CarType.Bat || recoveradd <= 0))
		{
			GlobalGameData.HaveComboLine = false;
			ComboLine.SetActiveRecursively(false);
		}
		else
		{
			GlobalGameData.HaveComboLine = true;
		}
		if (GlobalGameData.IsInGuide)
		{
			UnityEngine.Object.Destroy(OpenExplodeCars);
		}
		else
		{
			// Each counter slides in after 1.5 s and slides out after 6 s, and its completion
			// callback then deactivates it.
			GlobalGameData.ItemMegaOpenDashCount = PlayerPrefs.GetInt("ItemMegaOpenDashCount", 0);
			if (GlobalGameData.ItemMegaOpenDashCount > 0)
			{
				MegaDashCountText.Text = GlobalGameData.ItemMegaOpenDashCount.ToString();
				iTween.MoveTo(MegaDashCount.gameObject, iTween.Hash("x", 20, "time", 1, "delay", 1.5f));
				iTween.MoveTo(MegaDashCount.gameObject, iTween.Hash("x", 150, "time", 1, "delay", 6f, "oncomplete", "OnMegaDashCountHidden", "oncompletetarget", base.gameObject));
			}
			GlobalGameData.ItemOpenDashCount = PlayerPrefs.GetInt("ItemOpenDashCount", 0);
			if (GlobalGameData.ItemOpenDashCount > 0)
			{
				DashCountText.Text = GlobalGameData.ItemOpenDashCount.ToString();
				iTween.MoveTo(DashCount.gameObject, iTween.Hash("x", -20, "time", 1, "delay", 1.5f));
				iTween.MoveTo(DashCount.gameObject, iTween.Hash("x", -150, "time", 1, "delay", 6f, "oncomplete", "OnDashCountHidden", "oncompletetarget", base.gameObject));
			}
			if (GlobalGameData.IsHaveDoubleCoin)
			{
				DoubleCoinSign.renderer.enabled = true;
				iTween.MoveTo(DoubleCoinSign, iTween.Hash("x", -55, "time", 1, "delay", 3f));
			}
			else
			{
				DoubleCoinSign.renderer.enabled = false;
			}
		}
		// Starting angles are saved so that IsRotationYFollow adds the target's yaw to them each
		// frame instead of piling up.
		PreAngles = base.transform.eulerAngles;
		// Opening mode hides the real car and follows the animated OpenCar instead.
		if (IsUseForCamera)
		{
			FollowTarget.gameObject.SetActiveRecursively(false);
			CurrentFollow = OpenCar.gameObject.transform;
			Follow();
			DelayPlayOpening();
		}
		else
		{
			CurrentFollow = FollowTarget;
		}
	}

	private void OnBeginBlackHide()
	{
		BeginBlack.SetActiveRecursively(false);
	}

	private void OnMagnetCountHidden()
	{
		MagnetCountText.gameObject.SetActiveRecursively(false);
	}

	private void OnMegaDashCountHidden()
	{
		MegaDashCount.gameObject.SetActiveRecursively(false);
	}

	private void OnDashCountHidden()
	{
		DashCount.gameObject.SetActiveRecursively(false);
	}

	private void OnDoubleCoinCountHidden()
	{
		DoubleCoinText.gameObject.SetActiveRecursively(false);
	}

	private void DelayPlayOpening()
	{
		OpenCar.Play();
		IsPlayed = true;
	}

	private void LateUpdate()
	{
		// While a box is opening, the camera does not move at all.
		if (GlobalGameData.IsOpeningBox)
		{
			return;
		}
		if (IsUseForCamera && IsOpening)
		{
			if (!IsPlayed)
			{
				return;
			}
			// When the opening animation ends, control passes to the real car: it is activated,
			// given an x speed of 2 and placed at the animation's x and z with y at 0.
			if (!OpenCar.isPlaying)
			{
				IsUseForCamera = false;
				IsOpening = false;
				OpenObject.SetActiveRecursively(false);
				FollowTarget.gameObject.SetActiveRecursively(true);
				CarControl carControl = FollowTarget.GetComponent<CarControl>();
				carControl.Speed = new Vector3(2f, 0f, 0f);
				FollowTarget.position = new Vector3(OpenCar.gameObject.transform.position.x, 0f, OpenCar.gameObject.transform.position.z);
				CurrentFollow = FollowTarget;
			}
		}
		// With nothing active to follow, the camera drifts on at its last measured velocity, with
		// y forced to -0.05 so it sinks slowly.
		if (CurrentFollow == null || !CurrentFollow.gameObject.active)
		{
			PreSpeed.y = -0.05f;
			base.transform.position += PreSpeed * Time.deltaTime;
		}
		else
		{
			Follow();
		}
	}

	/// <summary>
	/// Moves the camera on x by its own SpeedX, which chases the target's measured speed. Y and z
	/// come from fixed values or from the target, and then pitch and height ease toward values
	/// based on speed.
	/// </summary>
	private void Follow()
	{
		Vector3 position = base.transform.position;
		// Skips paused or zero-length frames, because the speed estimates divide by deltaTime.
		if (Time.timeScale == 0f || Time.deltaTime == 0f)
		{
			return;
		}
		// The target's speed is estimated from its x change since the last call; TargetPreX starts
		// at 0, so the first estimate measures from the origin.
		TargetSpeedX = (CurrentFollow.position.x - TargetPreX) / Time.deltaTime;
		TargetPreX = CurrentFollow.position.x;
		float newX = base.transform.position.x;
		// The camera moves by the previous frame's SpeedX; the SpeedX computed below takes effect
		// next frame.
		newX += SpeedX * Time.deltaTime;
		// A positive value means the target, shifted by Offset.x, is still ahead of the camera.
		float distanceX = CurrentFollow.position.x - newX + Offset.x;
		if (distanceX > 0f)
		{
			float previousSpeedX = SpeedX;
			// When the target is ahead, the aim is its speed scaled by gap / SlowDisX (0.1), and
			// the rise is capped at 0.02 per frame. A target at 5/s that is 0.05 ahead gives an
			// aim of 2.5.
			float targetSpeed = TargetSpeedX * (distanceX / SlowDisX);
			SpeedX = Mathf.Min(targetSpeed, previousSpeedX + 0.02f);
			// If the gap reaches MaxDistanceFirst while the target outpaces the camera, SpeedX
			// jumps straight to the target's speed, and the threshold drops to MaxDistance for
			// later catch-ups.
			if (CurrentFollow.position.x - newX >= MaxDistanceFirst && TargetSpeedX > SpeedX)
			{
				MaxDistanceFirst = MaxDistance;
				SpeedX = TargetSpeedX;
			}
			else if (!IsOpening)
			{
				// Outside the opening, speed is also capped at the target's speed plus half the
				// gap.
				SpeedX = Mathf.Min(SpeedX, TargetSpeedX + 0.5f * distanceX);
			}
		}
		else
		{
			// At or past the target, the camera drops to a fifth of the target's speed so the
			// target pulls ahead again.
			SpeedX = TargetSpeedX * 0.2f;
		}
		// SpeedXMin is never assigned here and stays 0, so this only stops the camera from moving
		// backwards.
		SpeedX = Mathf.Max(SpeedX, SpeedXMin);
		base.transform.position = new Vector3(newX, base.transform.position.y, base.transform.position.z);
		if (IsYFixed)
		{
			base.transform.position = new Vector3(base.transform.position.x, YFixedValue, base.transform.position.z);
		}
		if (IsZFixed)
		{
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, ZFixedValue);
		}
		else
		{
			// Without a fixed z, the camera tracks the target's z scaled by ZScaleValue (0.1 by
			// default).
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, CurrentFollow.position.z * ZScaleValue);
		}
		// This velocity is the drift that LateUpdate uses when there is nothing to follow.
		PreSpeed = (base.transform.position - position) / Time.deltaTime;
		if (IsRotationYFollow)
		{
			base.transform.eulerAngles = new Vector3(PreAngles.x, PreAngles.y + CurrentFollow.eulerAngles.y, PreAngles.z);
		}
		// During a shake, y is set to YFixedValue plus up to ±0.01 of jitter, whether or not
		// IsYFixed is set.
		if (ShakeTime > 0f)
		{
			ShakeTime -= Time.deltaTime;
			base.transform.position = new Vector3(base.transform.position.x, YFixedValue + UnityEngine.Random.Range(-0.01f, 0.01f), base.transform.position.z);
		}
		if (!GlobalGameData.CurrentCarObject.IsOpening)
		{
			// Once the car has left its opening state, the targets at SpeedX 3 are a pitch of 40°
			// and a height of 1. Each 2 units of speed above 3 lowers the pitch by 1°, at most 3°
			// (37° at SpeedX 9), and the height drops by up to 0.3 (0.7 at SpeedX 9).
			float targetAngleX = 40f - Mathf.Min(3f, (SpeedX - 3f) / 2f);
			base.transform.eulerAngles = new Vector3(GoToTarget(base.transform.eulerAngles.x, targetAngleX, 0.6f * Time.deltaTime), base.transform.eulerAngles.y, base.transform.eulerAngles.z);
			// Height moves toward its target by at most 0.06 units per second, and pitch by at
			// most 0.6° per second.
			float targetY = 1f - Mathf.Min(0.3f, (SpeedX - 3f) / 20f);
			base.transform.position = new Vector3(base.transform.position.x, GoToTarget(base.transform.position.y, targetY, 0.06f * Time.deltaTime), base.transform.position.z);
		}
	}

	/// <summary>
	/// Steps curValue toward targetValue by at most maxGo and lands exactly on the target when it
	/// is within reach: (38, 40, 0.5) gives 38.5, and (39.8, 40, 0.5) gives 40.
	/// </summary>
	private float GoToTarget(float curValue, float targetValue, float maxGo)
	{
		float direction = 1f;
		if (targetValue < curValue)
		{
			direction = -1f;
		}
		if (Mathf.Abs(targetValue - curValue) > maxGo)
		{
			curValue += maxGo * direction;
		}
		else
		{
			curValue = targetValue;
		}
		return curValue;
	}

	public void Shake()
	{
		MonoBehaviour.print("Shake!");
		// Starts the half-second jitter window that Follow counts down; calling again restarts it.
		ShakeTime = 0.5f;
	}
}
