using UnityEngine;

public class SpeedParticleControl : MonoBehaviour {
    public ParticleSystem SpeedEffect;
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
    public void SetSpeed(float speedRate)
    {
        SpeedEffect.emissionRate = 60 * speedRate;
    }
}
