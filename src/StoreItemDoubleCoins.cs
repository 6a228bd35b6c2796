/// <summary>
/// Non-consumable perk; owned once the profile flag is set.
/// </summary>
public class StoreItemDoubleCoins : StoreItemData, INonConsumableStoreItem
{
	#region INonConsumableStoreItem implementation

	public bool Owned(PlayerProfile profile)
	{
		bool needComparison = true;
		return profile.DoubleCoins == needComparison;
	}

	#endregion
	
	public override bool Apply (PlayerProfile profile)
	{
		profile.DoubleCoins = true;
		return true;
	}
}
