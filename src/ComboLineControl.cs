/*
 * Drives a combo bar by sliding the material's x texture offset toward TargetOffsetX, where Base0
 * means empty and 0 means full. AddLine and AddExtLine lower the target; reaching 0 calls
 * CurrentCarObject.OnComboFull. A Bat car refills the bar (AddExtLine also advances colored
 * rounds), while an LBJN car enters a full state. From there Update drains the bar back to Base0
 * during a dash and then ends the dash. Reset restores the empty state.
 */
using UnityEngine;

public class ComboLineControl : MonoBehaviour {

	public GameObject ChangeMat;
	public float Base0 = 0.85f;
	public float IncreaseSpeed = 1f;
	public float DecreaseSpeed = 0.1f;
	private float Scale = 0.1f;
	private float TargetOffsetX = 0.85f;

	public bool IsFullState;

	public GameObject ChangeMatBG;
	public Color[] ChangeColors;

	private float reducePercent = 1f;
	public int round;
	// Use this for initialization
	void Start () {
		Scale = Base0;
		ChangeMatBG.SetActiveRecursively(false);
		iTween.ColorTo(ChangeMat, iTween.Hash("r",0,"g",1,"b",0,"time",0.5f));
	}
	
	// Update is called once per frame
	void Update () {
		// While an LBJN car's dash is active, the target drifts back toward Base0: at twice
		// DecreaseSpeed when full, otherwise at DecreaseSpeed / (offset + 0.85). That divides by
		// 0.85 at offset 0 and by 1.7 at 0.85, so draining slows as the bar empties.
		if(GlobalGameData.CurrentCarType == CarType.LBJN && GlobalGameData.CurrentCarObject.theDashAdd>0)
		{
			if(TargetOffsetX<Base0)
			{
				
				if(IsFullState)
				{
					TargetOffsetX += DecreaseSpeed*2f * Time.deltaTime;
				}
				else
				{
					TargetOffsetX += DecreaseSpeed * Time.deltaTime/(ChangeMat.renderer.material.mainTextureOffset.x+0.85f);
					
				}
				if(TargetOffsetX>=Base0)
				{
					// Emptying the bar ends the short dash and the combo, clears the full state
					// and tints the bar back to r0 g1 b0.
					if(GlobalGameData.HaveComboLine && GlobalGameData.CurrentCarType == CarType.LBJN)
					{
						GlobalGameData.CurrentCarObject.ShortDashOver();
						GlobalGameData.CurrentCarObject.CheckCombo(false);
					}
					
					
					TargetOffsetX = Base0;
					IsFullState = false;
					
					
					
					iTween.ColorTo(ChangeMat, iTween.Hash("r",0,"g",1,"b",0,"time",0.5f));
					
				}
				
			}
		}
		
		// The shown offset moves at most IncreaseSpeed × deltaTime per frame and snaps to the
		// target when it is within one step; differences up to 0.01 are ignored, and y is always
		// reset to 0.
		if(Mathf.Abs(ChangeMat.renderer.material.mainTextureOffset.x - TargetOffsetX)>0.01f)
		{
			float addValue = IncreaseSpeed * Time.deltaTime;
			
			float gap = TargetOffsetX - ChangeMat.renderer.material.mainTextureOffset.x;
			float sign = 1f;
			if(gap<0f)
			{
				sign = -1f;
			}
			if(Mathf.Abs(gap)>addValue)
			{
				ChangeMat.renderer.material.mainTextureOffset = new Vector2(ChangeMat.renderer.material.mainTextureOffset.x + addValue*sign,0);
			}
			else
			{
				ChangeMat.renderer.material.mainTextureOffset = new Vector2(TargetOffsetX,0);
			}
		}
	}
	
	
	
	public void AddLine(float p)
	{
		if(IsFullState)
		{
			// Once the bar is full, additions count at 20%.
			p*=0.2f;
		}
		
		// Scale equals Base0 after Start, so p = 1 fills an empty bar in one call (0.85 − 0.85 =
		// 0), and p = 0.5 fills half of it.
		TargetOffsetX -= Scale * p;
		TargetOffsetX = Mathf.Max(0,TargetOffsetX);		
		
		
		if(TargetOffsetX <= 0)
		{
			GlobalGameData.CurrentCarObject.OnComboFull(0);
			if(GlobalGameData.CurrentCarType == CarType.Bat)
			{
				TargetOffsetX = Base0;
				
			}
			else if(GlobalGameData.CurrentCarType == CarType.LBJN)
			{
				IsFullState = true;
				
				iTween.ColorTo(ChangeMat, iTween.Hash("r",0,"g",1,"b",1,"time",0.2f));
				
			}
			
		}
	}
	
	public void AddExtLine(float p)
	{
		// Each fill multiplies reducePercent by 0.75, so the next round needs 1/0.75 ≈ 1.33 times
		// as much input; this happens for any car type.
		TargetOffsetX -= reducePercent * Scale * p;
		
		
		
		
		if(TargetOffsetX <= 0f)
		{
			reducePercent *=0.75f;
			
			if(GlobalGameData.CurrentCarType == CarType.Bat)
			{
				print(ChangeColors.Length);
				round++;
				
				// Adding Base0 instead of resetting keeps any overflow, so a target of −0.1
				// becomes 0.75.
				TargetOffsetX += Base0;
				
				GlobalGameData.CurrentCarObject.OnComboFull(round);
				
				// The background takes the previous round's color and the bar the current one,
				// both clamped to the last ChangeColors entry; the offset is set directly so the
				// bar jumps instead of sliding.
				iTween.ColorTo(ChangeMatBG, iTween.Hash("r",ChangeColors[Mathf.Min(round-1,ChangeColors.Length-1)].r,"g",ChangeColors[Mathf.Min(round-1,ChangeColors.Length-1)].g,"b",ChangeColors[Mathf.Min(round-1,ChangeColors.Length-1)].b,"time",0f));
				ChangeMatBG.SetActiveRecursively(true);
				
				iTween.ColorTo(ChangeMat, iTween.Hash("r",ChangeColors[Mathf.Min(round,ChangeColors.Length-1)].r,"g",ChangeColors[Mathf.Min(round,ChangeColors.Length-1)].g,"b",ChangeColors[Mathf.Min(round,ChangeColors.Length-1)].b,"time",0.2f));
				
				ChangeMat.renderer.material.mainTextureOffset = new Vector2(TargetOffsetX,0);
				
			}
		}
	}
	
	public void Reset()
	{
		TargetOffsetX = Base0;
		IsFullState = false;
		if(GlobalGameData.CurrentCarType == CarType.Bat)
		{
			// Bat cars go back to the first ChangeColors entry, while others return to r0 g1 b0.
			iTween.ColorTo(ChangeMat, iTween.Hash("r",ChangeColors[0].r,"g",ChangeColors[0].g,"b",ChangeColors[0].b,"time",0.5f));
		}
		else 
		{
			iTween.ColorTo(ChangeMat, iTween.Hash("r",0,"g",1,"b",0,"time",0.5f));
		}
		
		reducePercent = 1f;
		round = 0;
		ChangeMatBG.SetActiveRecursively(false);
	}
}
