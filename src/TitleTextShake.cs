/*
 * Sways this object back and forth along x around the position saved when StartShake is called,
 * using 0.5-second iTween moves whose completion callbacks each start the opposite move, so the
 * motion repeats until StopShake. StopShake cancels the tweens and puts the object back at that
 * saved position.
 */
using UnityEngine;

public class TitleTextShake : MonoBehaviour {
    private Vector3 origPos;
    public float ShakeDistance = 10;
	// Use this for initialization
	void Start () {
	
	}
    public void StartShake(bool LeftOrRight)
    {
        origPos = transform.position;
        if(LeftOrRight)
        {
            OnShakeLeft();
        }
        else
        {
            OnShakeRight();
        }
    }
    void OnShakeRight()
    {
        iTween.MoveTo(gameObject, iTween.Hash("x", origPos.x - ShakeDistance, "time", 0.5f, 
                                "oncomplete", "OnShakeLeft", "oncompletetarget", gameObject, "easetype", "easeInOutSine"));
    }
    void OnShakeLeft()
    {
        iTween.MoveTo(gameObject, iTween.Hash("x", origPos.x + ShakeDistance, "time", 0.5f,
                                "oncomplete", "OnShakeRight", "oncompletetarget", gameObject, "easetype", "easeInOutSine"));
    }
    public void StopShake()
    {
        iTween.Stop(gameObject);
        transform.position = origPos;
    }
	// Update is called once per frame
	void Update () {
	
	}
}
