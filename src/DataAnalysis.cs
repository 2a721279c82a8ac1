/// <summary>
/// The store's analytics events, sent through ApsalarUtil as an event name with key/value pairs.
/// </summary>
public static class DataAnalysis
{
	public static void ClickShopItemSilver(int count)
	{
		ApsalarUtil.Event("ClickShopItemSilver", "count", count);
	}

	public static void ClickShopItemGolden(int count)
	{
		ApsalarUtil.Event("ClickShopItemGolden", "count", count);
	}

	public static void OpenShop()
	{
		ApsalarUtil.Event("OpenShop");
	}

	public static void BuyCar(string carName)
	{
		ApsalarUtil.Event("BuyCar", "car", carName);
	}
}
