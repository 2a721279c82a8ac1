/// <summary>
/// What a pickup gives the car; self only removes the pickup.
/// </summary>
public enum eItemType
{
	self,
	Gas,
	Dash,
	Magnet,
	BoxWood,
	BoxTong,
	BoxSilver,
	BoxGold
}
