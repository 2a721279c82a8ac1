/*
 * A MonoBehaviour with empty Start and Update methods, so attaching it adds no behavior.
 */
using UnityEngine;

public class PushAdUtil : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
