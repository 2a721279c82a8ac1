using UnityEngine;

public class AutoRotate : MonoBehaviour {
	
	public float RotateSpeed = 10;
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(new Vector3(0,0,1), RotateSpeed * Time.deltaTime);
	}
}
