/// <summary>
/// A store item that grants nothing on Apply and shows only while RunnerApp's
/// FreeCoinsServerEnabled is true.
/// </summary>
public class StoreItemFreeCoins : StoreItemData
{
	public override bool Apply(PlayerProfile profile)
	{
		return true;
	}
	
	public override bool GetVisible(PlayerProfile profile)
	{
		return Singleton<RunnerApp>.Instance.FreeCoinsServerEnabled;
	}
}
