using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the live enemy cars: the spawners add them, CarEnemyControl removes each one when it is
/// destroyed, and the player car's magnet walks the list.
/// </summary>
public class EnemyManager : MonoBehaviour {

	public List<GameObject> EnemyCarList = new List<GameObject>();
}
