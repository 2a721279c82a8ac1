/*
 * Drives the in-run display each frame from GlobalGameData: coin count, distance, best record,
 * milestone markers spawned ahead of the camera, and a speed-up step every 200 raw units that
 * flashes a speed-up or top-speed tip. It also shows how far the car has pulled ahead of
 * CurFeiDie, counts an escape and removes it at 100 shown units, then slides the label away. Tip
 * fade-outs run through iTween oncomplete callbacks named by string, so those methods must keep
 * their names. DelayLaterOverGuide schedules the end-of-guide dialog and first-time reward once.
 */
using UnityEngine;

public class UIControl : MonoBehaviour {
	
	public SpriteText Distance;
	public SpriteText BestDistance;
	public SpriteText CoinCountText;
	public SpriteText FeiDieDistance;						
	public GameObject Coin;
	public GameObject EscapeUFO;
	public GameObject TipSpeedUp;
	public GameObject TipSpeedMax;
	
	/// <summary>
	/// Held in raw run units; the screen shows ten times this value, so 12.5 is drawn as 125.
	/// </summary>
	private float bestRecord;	
	
	private bool isHidingUFOInfo;				//	正在离开UFO的追捕提示
	
	private bool isReachMaxSpeed;				// 是否已经到达最大速度
	
	public GameObject GuideOverDialog;					//	指导结束后的对话框
	public GameObject GuideOverDialog_Title;			//	对话框的标题
	public GameObject GuideOverDialog_Play;				//	对话框的开玩按钮
	public GameObject BlackMask;						//	背景淡入黑色效果
	
	private int curDistanceShow;						//	当前显示的距离
	private float targetSpeedUpDis = 200;				//	当前加速的距离
	private float targetSpeedUpDisStep = 200;			//	每次达到后新的步长
	/// <summary>
	/// Milestones in shown units (raw ×10); DistanceShowGround is matched by index and needs at
	/// least as many entries.
	/// </summary>
	private float[] DistanceShow = new float[]{ 1000, 3000, 5000, 7000, 10000, 20000, 30000, 40000, 50000, 100000 };
	public GameObject[] DistanceShowGround;				//	里程碑提示物体
	
	public OpenBox GuideEndBox;							//	完成指导时的礼盒
	
	private bool isOverGuide;							//	是否已经完成指导标志
	
	// Use this for initialization
	void Start () {
		
		bestRecord = PlayerPrefs.GetFloat("BestRunDistance", 0);
		int bestDistance = (int)(bestRecord * 10);
		BestDistance.Text = bestDistance.ToString();
		
		// Time 0 makes the tips transparent at once; they only become visible when Update fades
		// them in.
		iTween.ColorTo(EscapeUFO, iTween.Hash("a",0, "time",0f));
		iTween.ColorTo(TipSpeedUp, iTween.Hash("a",0, "time",0f));
		iTween.ColorTo(TipSpeedMax, iTween.Hash("a",0, "time",0f));
		GuideOverDialog.SetActiveRecursively(false);
		
		if ( GlobalGameData.IsInGuide )
		{			
			Distance.Text = string.Empty;
			CoinCountText.Text = string.Empty;
			Coin.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (GlobalGameData.IsInGuide == false) 
		{		
			CoinCountText.Text = GlobalGameData.ThisTimeCoin.ToString();
			
			int distance = (int) (GlobalGameData.CurrentRunDistance * 10);
			
			//	里程碑显示
			if ( curDistanceShow <= (DistanceShow.Length-1) && distance >= (DistanceShow[curDistanceShow]-100) )
			{
				// Placed 11 units right of the camera so it appears ahead of the car.
				GameObject.Instantiate( DistanceShowGround[curDistanceShow], new Vector3(Camera.main.transform.position.x + 11, 0f,0f), Quaternion.identity );
				
				curDistanceShow += 1;
			}
			
			Distance.Text = distance.ToString();
			
			//	最佳纪录
			if ( GlobalGameData.CurrentRunDistance > bestRecord )
			{
				// Only the label changes; bestRecord itself is not updated here.
				BestDistance.Text = Distance.Text;
			}
			
			// 达到最大速度的提示
			if ( isReachMaxSpeed == false && GlobalGameData.CurrentRunDistance >= targetSpeedUpDis )
			{
				targetSpeedUpDis += targetSpeedUpDisStep;
				
				if ( !GlobalGameData.CurrentCarObject.SetMinSpeed() )
				{
					iTween.ColorTo(TipSpeedMax, iTween.Hash("a",1, "time",0.5f));
					iTween.PunchScale(TipSpeedMax, iTween.Hash("x",1f, "y",1f, "time",1.5f, "oncomplete","TipSpeedMaxShaked", "oncompletetarget",gameObject));
					
					isReachMaxSpeed = true;
				}
				else
				{
					iTween.ColorTo(TipSpeedUp, iTween.Hash("a",1, "time",0.5f));
					iTween.PunchScale(TipSpeedUp, iTween.Hash("x",1f, "y",1f, "time",1.5f, "oncomplete","TipSpeedUpShaked", "oncompletetarget",gameObject));
				}
			}
		}
		
		// Anything behind the car or less than one unit ahead counts as in range; escapeDistance
		// is then above -10, e.g. a chaser 3.2 units behind gives 32.
		if (GlobalGameData.CurFeiDie != null && GlobalGameData.CurFeiDie.transform.position.x < GlobalGameData.CurrentCarObject.transform.position.x + 1.0f )
		{	
			int escapeDistance = (int)((GlobalGameData.CurrentCarObject.transform.position.x - GlobalGameData.CurFeiDie.transform.position.x) * 10);
			
			// Empty text marks the first frame in range, so the slide-in tween starts once rather
			// than every frame.
			if (FeiDieDistance.Text == string.Empty)
			{
				// 新上升
				iTween.MoveTo(FeiDieDistance.gameObject, iTween.Hash("y",-160, "time",1, "islocal",true));
			}
			
			FeiDieDistance.Text = escapeDistance.ToString();
			
			// 100 shown units is 10 world units behind; in the Guide_UFO stage this also ends the
			// guide and reloads the scene after 3 seconds.
			if (escapeDistance >= 100)
			{
				GlobalGameData.ThisTimeEscapeUFOCount += 1;
				GameObject.DestroyObject(GlobalGameData.CurFeiDie);
				GlobalGameData.CurFeiDie = null;	
				
				if ( GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_UFO )
				{
					GlobalGameData.CurrentCarObject.EndGuide();
				
					// 开始甩飞碟的指导
					GlobalGameData.GuideCarStep = 1;
					
					GlobalGameData.CurrentCarObject.ReloadScene(3f);
				}
				
				AudioManager.Instance.PlaySound("InGameBonusCoin");
			}
		}
		else 
		{
			// The flag keeps the 2-second slide-out from restarting each frame; FeiDieDistanceHide
			// clears both text and flag when it ends.
			if ( FeiDieDistance.Text != string.Empty && isHidingUFOInfo == false )
			{
				isHidingUFOInfo = true;
				
				iTween.MoveTo(FeiDieDistance.gameObject, iTween.Hash("y",-250, "time",2, "islocal",true, "oncomplete","FeiDieDistanceHide", "oncompletetarget",gameObject));
				iTween.ColorTo(EscapeUFO, iTween.Hash("a",1, "time",0.5f));
				iTween.PunchScale(EscapeUFO, iTween.Hash("x",2f, "y",2f, "time",1.5f, "oncomplete","EscapeUFOShaked", "oncompletetarget",gameObject));
			}
		}
	}
	
	public void DelayLaterOverGuide()
	{
		// Repeated calls schedule the dialog only once; Invoke's 3 seconds follow Time.timeScale.
		if ( isOverGuide == false )
		{
			isOverGuide = true;
			Invoke("LaterOverGuide", 3f);
		}
	}
	
	private void LaterOverGuide()
	{
		Time.timeScale = 0.9f;
		
		GuideOverDialog.SetActiveRecursively(true);
		BlackMask.SetActiveRecursively(true);
		// The instant ColorTo fixes alpha at 0 so the 0.5-second fade always starts from
		// transparent and ends half dark.
		iTween.ColorFrom(BlackMask.gameObject, iTween.Hash("a",0));
		iTween.ColorTo(BlackMask.gameObject, iTween.Hash("a",0, "time",0));
		iTween.ColorTo(BlackMask.gameObject, iTween.Hash("a",0.5f, "time",0.5f));
		
		// First pass only: a gold box with a fixed 10000 reward opens after 1 second and is
		// destroyed at 2, when the hidden play button pops to 1.2 scale; the flag saved below
		// skips this later.
		if ( PlayerPrefs.GetInt("IsGuidePass", 0) == 0 )
		{
			GuideOverDialog_Title.SetActiveRecursively(false);
			GuideOverDialog_Play.transform.localScale = new Vector3(0,0,0);
			
			GuideEndBox.SetBoxType(BoxType.BoxGold);
			GuideEndBox.SetFixedReward(10000);
			GuideEndBox.Open(1f);
			Destroy(GuideEndBox.gameObject, 2f);
			
			iTween.ScaleTo(GuideOverDialog_Play.gameObject, iTween.Hash("x",1.2f, "y",1.2f, "easetype",iTween.EaseType.easeOutElastic, "time",1f, "delay",2));
		}
		else
		{
			GuideOverDialog_Play.SetActiveRecursively(false);
			GuideEndBox.gameObject.SetActiveRecursively(false);
		}
		
		PlayerPrefs.SetInt("IsGuidePass", 1);
	}
	
	private void FeiDieDistanceHide ()
	{
		FeiDieDistance.Text = string.Empty;
		isHidingUFOInfo = false;
	}
	
	private void EscapeUFOShaked()
	{
		iTween.ColorTo(EscapeUFO, iTween.Hash("a",0, "time",0.3f));
	}
	
	private void TipSpeedUpShaked()
	{
		iTween.ColorTo(TipSpeedUp, iTween.Hash("a",0, "time",0.3f));
	}
	
	private void TipSpeedMaxShaked()
	{
		iTween.ColorTo(TipSpeedMax, iTween.Hash("a",0, "time",0.3f));
	}
	
	private void BuyBox()
	{
	}
}
