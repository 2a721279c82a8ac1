/*
 * Animates a SpriteText number stepping toward a target every 0.05 seconds once SetUpCount starts
 * it, with the "EndGetCoin" sound playing until the target is reached. If HideWhenDone was called,
 * the AddCoin and TotalCoin objects slide away after the given delay. ShakeCoinText plays the
 * object's attached animation.
 */
using UnityEngine;

public class CoinTextChange : MonoBehaviour {
	public SpriteText mSpriteText;
	private int CurCount;
	private int TargetCount = 100;
	private int curGoCount;
	
	private float updateTime = 0.05f;	
	
	private bool isEffect;

	private bool IsHideWhenDone;
	private float HideTime;
	public GameObject AddCoin;
	public GameObject TotalCoin;

	void Start () {
		mSpriteText = GetComponent<SpriteText>();
		curGoCount = CurCount;
	}
	
	// Update is called once per frame
	void Update () {
		if(!isEffect)
		{
			return;
		}
		if(curGoCount!=TargetCount)
		{
			updateTime -=Time.deltaTime;
			if(updateTime<=0)
			{
				updateTime+=0.05f;
				UpdateText();
			}
		}
		else
		{
			isEffect = false;
			print("EndGetCoin");
			AudioManager.Instance.StopSound("EndGetCoin");

			if(IsHideWhenDone)
			{
				Invoke("LaterHide",HideTime);
			}
			
		}
	}

	void LaterHide()
	{
		if(AddCoin!=null)
		{
			iTween.MoveTo(AddCoin, iTween.Hash("x",100,"islocal",true,"time",0.5f));
			iTween.MoveTo(TotalCoin, iTween.Hash("y",5.5f,"islocal",true,"time",0.5f));
		}
	}
	
	void UpdateText()
	{
		int gap = TargetCount - curGoCount;
		if(gap>0)
		{
			// The step grows with the distance, 6 × (1 + |gap|/40) using integer division, and is
			// capped at the remaining gap so the count lands exactly on the target; a drop of 4000
			// moves 606 on the first tick, while a gap of 30 moves 6.
			gap = Mathf.Min(6*(1+Mathf.Abs(gap/40)),gap);
		}
		else
		{
			gap = Mathf.Max(-6*(1+Mathf.Abs(gap/40)),gap);
		}
		curGoCount += gap;
		mSpriteText.Text = curGoCount.ToString();
	}

	public void SetUpCount(int curCount,int targetCount)
	{
		// When the start equals the target, nothing runs and no sound plays.
		if(curCount==targetCount)
		{
			return;
		}
		print("SetUpCount");
		CurCount = curCount;
		TargetCount = targetCount;
		curGoCount = CurCount;

		isEffect = true;
		
		AudioManager.Instance.PlaySound("EndGetCoin");
	}

	public void HideWhenDone(float time)
	{
		IsHideWhenDone = true;
		HideTime = time;
	}

	public void ShakeCoinText()
	{
		animation.Play();
	}

}
