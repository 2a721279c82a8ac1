/// <summary>
/// The player cars, in the order of the store pages, AllSkillInfo rows and the "UsingCar" pref.
/// Normal is the tutorial's name for the default car.
/// </summary>
public enum CarType
{
	Car7,
	PiLi,
	Muscle,
	Fly,
	End,
	LBJN,
	Bat,
	Tank,
	Last,
	Normal = Car7
}
