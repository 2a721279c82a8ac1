/*
 * Animates a reward box and grants its contents. SetBoxType picks the tier and pauses its sprite
 * animation, and SetFixedReward, if called before Open, replaces the random roll with a set coin
 * amount. Open tweens the box into place and then calls OnBoxOpened. OnBoxOpened rolls rewards by
 * tier, spawns display objects, adds the rewards to saved counts and plays delayed sounds. Random
 * boxes destroy themselves two seconds after opening; fixed-reward boxes stay.
 */
using UnityEngine;

public class OpenBox : MonoBehaviour {
	
	private BoxType TheBoxType;
	
	private PackedSprite BoxRenderer;
	
	public GameObject BoxItemShowMoney;
	public GameObject BoxItemShowGold;
	public GameObject BoxItemShowDashS;
	public GameObject BoxItemShowDashL;
	public GameObject BoxItemShowLive;
	
	public ParticleEmitter OpenEmitter;
	
	/// <summary>
	/// Zero means a random roll; any positive value is granted as coins and skips the move-in
	/// tween.
	/// </summary>
	private int FixedCoinCount;
	
	/// <summary>
	/// When false the box keeps its own x and only moves to y 25.
	/// </summary>
	public bool IsMoveToCenter = true;
	// Use this for initialization
	void Start () {
		BoxRenderer = GetComponent<PackedSprite>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Open(float delay)
	{
		if(FixedCoinCount > 0)
		{
			OnBoxOpened();
			return;	
		}
		
		if(!IsMoveToCenter)
		{
			iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(gameObject.transform.position.x, 25, -5), "easetype", iTween.EaseType.easeInOutSine, "time", 0.5f, "delay", delay,
			"oncomplete", "OnBoxOpened", "oncompletetarget", this.gameObject)); 
		}
		else
		{
			// Both paths end at y 25 and z -5 after the delay plus 0.5 s, while the box scales to
			// 1.
			iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(0, 25, -5), "easetype", iTween.EaseType.easeInOutSine, "time", 0.5f, "delay", delay,
			"oncomplete", "OnBoxOpened", "oncompletetarget", this.gameObject)); 	
		}
		
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f, "delay", delay ));
	}
	
	void OnBoxOpened()
	{
        AudioManager.Instance.PlaySound("OpenBox");
        
		BoxRenderer.UnpauseAnim();
		OpenEmitter.emit = true;
		
		int CoinCount = 0;
		int GoldCount = 0;
		int DashOpenCount = 0;
		int DashMegaCount = 0;
		int LiveOpenCount = 0;
		
		if(FixedCoinCount > 0)
		{
			CoinCount = FixedCoinCount;	
		}
		
		else if(TheBoxType == BoxType.BoxCommon)
		{
			// Common tier: below 0.5 gives 500 to 999 coins (integer Range excludes the maximum),
			// below 0.8 gives 5 to 9 gold, and anything else gives one open-dash item.
			float RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f)	//常见箱子，产生0.5的概率获得500 ~ 1000钱
			{
				CoinCount += Random.Range(500, 1000);
			}
			else if(RandomFloat < 0.8f)	//产生0.3的概率获得5 ~ 10金币
			{
				GoldCount += Random.Range(5, 10);
			}
			else	//0.2的概率获得一个普通直接消灭一排车道
			{
				DashOpenCount ++;
			}
		}
		else if(TheBoxType == BoxType.BoxTong)
		{
			float RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f)	//铜箱子，产生0.5的概率获得1000 ~ 2000钱
			{
				CoinCount += Random.Range(1000, 2000);
			}
			else if(RandomFloat < 0.8f)	//产生0.3的概率获得10 ~ 20金币
			{
				GoldCount += Random.Range(10, 20);
			}
			else	//0.2的概率
			{
				// A second roll splits the remaining 0.2: above 0.8 gives one life (0.04 overall),
				// above 0.5 one mega dash (0.06), and otherwise one open dash (0.1).
				RandomFloat = Random.Range(0, 1f);
				if(RandomFloat > 0.8f)	//获得一个清空屏幕的道具，概率为0.2 * 0.2
				{
					LiveOpenCount ++;
				}
				else if(RandomFloat > 0.5f)	//获得一个巨武，概率为0.2 * 0.3
				{
					DashMegaCount ++;
				}
				else	//获得一个普通直接消灭一排车道的道具，概率为0.2 * 0.5
				{
					DashOpenCount ++;
				}
			}
		}
		else if(TheBoxType == BoxType.BoxSilver)
		{
			float RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f) 	//银箱子
			{
				CoinCount += Random.Range(1000, 3000);
			}
			else if(RandomFloat < 0.8f)
			{
				GoldCount += Random.Range(10, 30);
			}
			else
			{
				RandomFloat = Random.Range(0, 1f);
				if(RandomFloat > 0.8f)
				{
					LiveOpenCount ++;
				}
				else if(RandomFloat > 0.5f)
				{
					DashMegaCount ++;
				}
				else
				{
					DashOpenCount ++;
				}
			}
			
			// Silver always adds a second grant, 1000 to 2999 coins or 10 to 29 gold on an even
			// roll, so one box can give both kinds.
			RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f)	//银箱子能够额外产生一次1000 ~ 3000的钱或10 ~ 30金币
			{
				CoinCount += Random.Range(1000, 3000);	
			}
			else
			{
				GoldCount += Random.Range(10, 30);	
			}
		}
		else if(TheBoxType == BoxType.BoxGold)
		{
			// Gold rolls twice between 3000 to 9999 coins and 30 to 99 gold; the first roll
			// assigns with =, but CoinCount is still 0 at that point.
			float RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f) 	//金箱子
			{
				CoinCount = Random.Range(3000, 10000);
			}
			else
			{
				GoldCount += Random.Range(30, 100);
			}
			
			RandomFloat = Random.Range(0, 1f);
			if(RandomFloat < 0.5f)					//金箱子能产生两次随机
			{
				CoinCount += Random.Range(3000, 10000);	
			}
			else
			{
				GoldCount += Random.Range(30, 100);	
			}
		}
		
		// Coins are truncated to whole hundreds, e.g. 1234 becomes 1200; fixed rewards are
		// truncated too, so 250 grants 200.
		CoinCount = CoinCount / 100 * 100;
		
		float delay = 0.5f;
		// The first display spawned gets a TargetMinusY of 15 and every later one gets 0.
		float TargetMinus = 15;
		
		// Each roll makes at most one item count nonzero, so at most one item display appears.
		if(DashOpenCount > 0)
		{
			GameObject Item = Object.Instantiate(BoxItemShowDashS, new Vector3(transform.position.x, BoxItemShowDashS.transform.position.y, BoxItemShowDashS.transform.position.z), Quaternion.identity) as GameObject;
			BoxItemShow ItemScript = Item.GetComponent<BoxItemShow>();
			ItemScript.Delay = delay;
			ItemScript.TargetMinusY = TargetMinus;
			TargetMinus = 0f;
			
			// The saved item count is read with a default of 0, increased, and written back.
			GlobalGameData.ItemOpenDashCount = PlayerPrefs.GetInt("ItemOpenDashCount") + DashOpenCount;
			PlayerPrefs.SetInt("ItemOpenDashCount", GlobalGameData.ItemOpenDashCount);
			
			Invoke("PlaySoundItem", delay);
		}
		else if(DashMegaCount > 0)
		{
			GameObject Item = Object.Instantiate(BoxItemShowDashL, new Vector3(transform.position.x, BoxItemShowDashL.transform.position.y, BoxItemShowDashL.transform.position.z), Quaternion.identity) as GameObject;
			BoxItemShow ItemScript = Item.GetComponent<BoxItemShow>();
			ItemScript.Delay = delay;
			ItemScript.TargetMinusY = TargetMinus;
			TargetMinus = 0f;
			
			GlobalGameData.ItemMegaOpenDashCount = PlayerPrefs.GetInt("ItemMegaOpenDashCount") + DashMegaCount;
			PlayerPrefs.SetInt("ItemMegaOpenDashCount", GlobalGameData.ItemMegaOpenDashCount);
			
			Invoke("PlaySoundItem", delay);
		}
		else if(LiveOpenCount > 0)
		{
			GameObject Item = Object.Instantiate(BoxItemShowLive, new Vector3(transform.position.x, BoxItemShowLive.transform.position.y, BoxItemShowLive.transform.position.z), Quaternion.identity) as GameObject;
			BoxItemShow ItemScript = Item.GetComponent<BoxItemShow>();
			ItemScript.Delay = delay;
			ItemScript.TargetMinusY = TargetMinus;
			TargetMinus = 0f;
			
			GlobalGameData.ItemLifeCount = PlayerPrefs.GetInt("ItemLifeCount") + LiveOpenCount;
			PlayerPrefs.SetInt("ItemLifeCount", GlobalGameData.ItemLifeCount);
			
			Invoke("PlaySoundItem", delay);
		}
		
		if(CoinCount > 0)
		{
			BoxItemShow ItemScript;
            
			// Fixed-reward coins spawn at the box itself; rolled coins use the box's x with the
			// prefab's own y and z.
			if(FixedCoinCount > 0)
			{
				GameObject Item = Object.Instantiate(BoxItemShowMoney, transform.position, Quaternion.identity) as GameObject;
				ItemScript = Item.GetComponent<BoxItemShow>();
			}
			else
			{
				GameObject Item = Object.Instantiate(BoxItemShowMoney, new Vector3(transform.position.x, BoxItemShowMoney.transform.position.y, BoxItemShowMoney.transform.position.z), Quaternion.identity) as GameObject;
				ItemScript = Item.GetComponent<BoxItemShow>();				
			}
		
			ItemScript.CoinCount.Text = CoinCount.ToString();		
			ItemScript.Delay = delay;
			ItemScript.TargetMinusY = TargetMinus;
			
			TargetMinus = 0f;
			
			// Coins and gold are added to the in-memory totals and saved immediately.
			GlobalGameData.TotalCoin += CoinCount;

			PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);		
			
			Invoke("PlaySoundSilver", delay);
		}
		
		if(GoldCount > 0)
		{
			GameObject Item = Object.Instantiate(BoxItemShowGold, new Vector3(transform.position.x, BoxItemShowGold.transform.position.y, BoxItemShowGold.transform.position.z), Quaternion.identity) as GameObject;
			BoxItemShow ItemScript = Item.GetComponent<BoxItemShow>();
			ItemScript.CoinCount.Text = GoldCount.ToString();		
			ItemScript.Delay = delay;
			ItemScript.TargetMinusY = TargetMinus;
			
			GlobalGameData.TotalGoldCoin += GoldCount;
           
			PlayerPrefs.SetInt("TotalGoldCoin", GlobalGameData.TotalGoldCoin);		
			
			Invoke("PlaySoundGold", delay);
		}
		
		// Only random boxes are destroyed, 2 s later; a fixed-reward box stays in the scene.
		if(FixedCoinCount == 0)
			Object.Destroy(this.gameObject, 2);
	}
	
	void PlaySoundItem()
	{
		AudioManager.Instance.PlaySound("OpenBoxGetItem");
	}

	void PlaySoundGold()
	{
		AudioManager.Instance.PlaySound("OpenBoxGetGold");
	}

	void PlaySoundSilver()
	{
		AudioManager.Instance.PlaySound("OpenBoxGetSilver");
	}
	
	public void SetBoxType(BoxType type)
	{
		TheBoxType = type;
		// Fetches the sprite again because this may run before Start has cached it, e.g. right
		// after instantiation; the enum's integer value picks the animation, which is then paused.
		BoxRenderer = GetComponent<PackedSprite>();
		BoxRenderer.DoAnim((int) type);
		BoxRenderer.PauseAnim();
	}
	
	public void SetFixedReward(int coinCount)
	{
		FixedCoinCount = coinCount; 
	}
	
}
