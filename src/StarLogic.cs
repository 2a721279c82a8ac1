using UnityEngine;

public class StarLogic : MonoBehaviour {
	
	public PackedSprite[] UpgradeStars;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
