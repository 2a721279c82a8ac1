/// <summary>
/// The store page showing; Page_Task is the mission overlay.
/// </summary>
public enum PageState
{
	Page_Root,
	Page_Vehicles,
	Page_Items,
	Page_GetCoins,
	Page_Task
}
