/// <summary>
/// The kinds of task in AllTaskInfo; TaskManager checks each against the run's counters.
/// </summary>
public enum eTaskType
{
	OneGameRun,
	OneGameBoostRun,
	OneGameCoin,
	OneGameHitCar,
	OneGameHitYunChaoChe,
	OneGameHitJingChe,
	AllGameRun,
	AllGameBoostRun,
	AllGameHitCar,
	AllGameHitByYunShi,
	AllGameHitJingChe,
	AllGameHitLuZhang,
	NoHitRun,
	ComboHit,
	OwnCoin,
	EscapeFromUFO,
	UseCar,
	UpgradeCarFull,
	UseItemFuHuo,
	DestroyDaKaChe,
	DestroyTank,
	OneGamePressCar,
	OneGameJumpTime,
	OneGameJumpCar
}
