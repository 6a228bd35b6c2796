/// <summary>
/// A non-consumable item that sets the profile's double coins flag and counts as owned once that
/// flag is set.
/// </summary>
public class StoreItemDoubleCoins : StoreItemData, INonConsumableStoreItem
{
	#region INonConsumableStoreItem implementation

	public bool Owned(PlayerProfile profile)
	{
		return profile.DoubleCoins;
	}

	#endregion
	
	public override bool Apply (PlayerProfile profile)
	{
		profile.DoubleCoins = true;
		return true;
	}
}
