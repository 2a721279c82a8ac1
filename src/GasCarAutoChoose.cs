/*
 * Replaces itself with one of two prefabs at its own position and rotation: blue or yellow at even
 * odds when the car has MP, otherwise always yellow.
 */
using UnityEngine;

public class GasCarAutoChoose : MonoBehaviour {

	public GameObject GasCarBlue;
	public GameObject GasCarYellow;
	
	// Use this for initialization
	void Start () {
		if (GlobalGameData.CurrentCarObject.IsHaveMP) {
			if (Random.Range(0f, 1f) > 0.5f) {
				Instantiate(GasCarBlue, transform.position, transform.rotation);
			}
			else {
				Instantiate(GasCarYellow, transform.position, transform.rotation);
			}		
		}
		else {
			Instantiate(GasCarYellow, transform.position, transform.rotation);
		}
		Destroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
