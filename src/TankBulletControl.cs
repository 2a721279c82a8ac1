/*
 * Wraps a physics bullet: SetForce pushes its Rigidbody, and when Explode is called or the
 * Rigidbody drops below y 0 in Update, it spawns BulletExplode at that position and destroys this
 * script's GameObject.
 */
using UnityEngine;

public class TankBulletControl : MonoBehaviour {
    public Rigidbody BulletObj;
    public GameObject BulletExplode;
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(BulletObj.transform.position.y < 0)
        {
            Instantiate(BulletExplode, BulletObj.transform.position, Quaternion.identity);
            Destroy(this.gameObject);
        }
	}
    public void SetForce(Vector3 force)
    {
        this.BulletObj.AddForce(force);
    }
    public void Explode()
    {
        Instantiate(BulletExplode, BulletObj.transform.position, Quaternion.identity);
        Destroy(this.gameObject);
    }
}
