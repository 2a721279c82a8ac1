// Stand-in for LightningBolt, a laser-beam effect: it stays at its source and goes after duration.
// The beam is not drawn; its colliders (children of the prefab) do the hitting.
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    public Transform source;
    public float duration = 1f;
    public bool isOffset;
    public Vector3 Offset;

    void Update()
    {
        if (source != null) transform.position = source.position;
        duration -= Time.deltaTime;
        if (duration <= 0) Destroy(gameObject);
    }
}
