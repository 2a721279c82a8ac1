/// <summary>
/// What the road holds now. RefreshDistance draws the hazard states from 1 to 7; the tutorial
/// states follow, in the order of CarControl's Hints (indexed by state minus baseGamingState).
/// </summary>
public enum GamingState
{
	Normal = 0,
	YunShi = 1,
	LuZhang = 2,
	JingChe = 3,
	JingCheSmart = 4,

	Guide_Tilt = 8,
	Guide_Speed,
	Guide_HitSide,
	Guide_Combo,
	Guide_ComboOver,
	Guide_BigCar,
	Guide_UFO,

	Guide_Fly,
	Guide_FlySkill,
	Guide_FlyPress,

	Guide_Tank,
	Guide_TankHit,
	Guide_TankShoot
}
