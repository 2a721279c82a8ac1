/*
 * Holds an upgrade buy background sprite and its text; Start and Update are empty.
 */
using UnityEngine;

public class UpgradeBtnLogic : MonoBehaviour
{
	public PackedSprite UpgradeBuyBG;

	public SpriteText UpgradeBuyText;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
