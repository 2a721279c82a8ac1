/*
 * Measures how far this object has moved along x since Start and writes the running total and the
 * per-frame change into GlobalGameData, adding that change to the boost and no-hit tallies while
 * those flags are set. It also switches GlobalGameData.CurGamingState each time the scaled
 * distance passes another threshold: the first switch always sets Normal, and later ones pick
 * Normal or a random other state with equal odds. Start must run before Update so that origX and
 * the shared distances are reset.
 */
using UnityEngine;
public class RefreshDistance : MonoBehaviour {
    private float origX;
    private float LastChangeDistance = 0;
    private float ChangeStateDistance = 200;
    private bool firstTime = true;
    
	// Use this for initialization
	void Start () {
        origX = transform.position.x;
        GlobalGameData.DeltaDistance = 0f;
        GlobalGameData.CurrentRunDistance = 0f;
        Time.timeScale = 1;
        ChangeStateDistance = 200;
	}
	
	// Update is called once per frame
	void Update () {
        if (GlobalGameData.IsInGuide)
        {
            return;
        }
        if (GlobalGameData.CurrentCarObject.IsDead)
        {
            return;
        }
        float tempDistance = transform.position.x - origX;
        // The delta is taken against the previous total before that total is overwritten, so these
        // two lines must stay in this order; e.g. a previous total of 12.0 and a new one of 12.5
        // gives 0.5.
        GlobalGameData.DeltaDistance = tempDistance - GlobalGameData.CurrentRunDistance;
        GlobalGameData.CurrentRunDistance = tempDistance;
        if (GlobalGameData.CurrentCarObject.IsBoosting)
        {
            GlobalGameData.ThisTimeBoostRunDistance += GlobalGameData.DeltaDistance;
        }
        if (GlobalGameData.IsInNoHitState)
        {
            GlobalGameData.ThisTimeNoHitRunDistance += GlobalGameData.DeltaDistance;
        }
        // Distance is scaled by 10, so the first threshold of 200 is reached at 20 units of x;
        // LastChangeDistance then advances by the threshold, not to the current distance.
        if (GlobalGameData.CurrentRunDistance * 10 - LastChangeDistance >= ChangeStateDistance)
        {
            LastChangeDistance += ChangeStateDistance;
            if (firstTime)
            {
                firstTime = false;
                GlobalGameData.CurGamingState = GamingState.Normal;
                ChangeStateDistance = 500;
            }
            else
            {
                //一般情况50%普通一个状态50%其他状态随机
                float RandomTemp = Random.Range(0f, 1f);
                if (RandomTemp < 0.5f)
                {
                    GlobalGameData.CurGamingState = GamingState.Normal;
                    ChangeStateDistance = 1500;
                }
                else
                {
                    int TotalStateNum = 4 + 4;

                    // The integer overload of Random.Range excludes its upper bound, so this
                    // yields 1 through 7.
                    GlobalGameData.CurGamingState = (GamingState)(Random.Range(1, TotalStateNum));
                    //管制关卡时间短，因为速率很快
                    if (GlobalGameData.CurGamingState == GamingState.LuZhang)
                    {
                        ChangeStateDistance = 500;
                    }
                    else if (GlobalGameData.CurGamingState == GamingState.JingChe || 
                        GlobalGameData.CurGamingState == GamingState.JingCheSmart)
                    {
                        ChangeStateDistance = 500;
                    }
                    else
                    {
                        ChangeStateDistance = 1000;
                    }
                }
            }
        }
	}
}
