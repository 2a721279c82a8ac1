/*
 * Fades two child objects to white over 0.5 seconds while swinging them apart and together along
 * local Z, mirrored about this object. The effect destroys itself when Duration runs out.
 */
using UnityEngine;

public class MagnetEffect : MonoBehaviour {

	public GameObject Left;

	public GameObject Right;

	private float CurOffsetZ;

	private bool isOutside = true;

	private float BaseOffsetZ = 0.13f;

	private float OffsetMax = 0.16f;
	
	private float OffsetMin = 0.12f;

	public float Duration = 0.5f;

	// Use this for initialization
	void Start () {
		CurOffsetZ = BaseOffsetZ;
		iTween.ColorTo(Left, iTween.Hash("r", 1f, "g", 1f, "b", 1f, "time", 0.5f));
		iTween.ColorTo(Right, iTween.Hash("r", 1f, "g", 1f, "b", 1f, "time", 0.5f));
	}
	
	// Update is called once per frame
	void Update () {
		Duration -= Time.deltaTime;
		if (Duration <= 0)
			Destroy(gameObject);
		if (isOutside) {
			// The offset moves at 1.3 units per second between 0.12 and 0.16, starting at 0.13.
			// One full sweep takes about 0.03 seconds.
			CurOffsetZ += Time.deltaTime * 1.3f;
			if (CurOffsetZ >= OffsetMax)
				isOutside = false;
		} else {
			CurOffsetZ -= Time.deltaTime * 1.3f;
			if (CurOffsetZ <= OffsetMin) {
				isOutside = true;
			}
		}

		Left.transform.localPosition = new Vector3(0, 0, CurOffsetZ);
		Right.transform.localPosition = new Vector3(0, 0, -CurOffsetZ);
	}
}
