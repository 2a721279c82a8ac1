/// <summary>
/// Reward boxes, cheapest first: CarControl's box counters and task rewards (type - 1) index them.
/// The common box is the wooden one.
/// </summary>
public enum BoxType
{
	BoxWood,
	BoxTong,
	BoxSilver,
	BoxGold,
	BoxCommon = BoxWood
}
