/// <summary>
/// A store item whose Apply grants nothing to the profile and reports success.
/// </summary>
public class StoreItemEvolve : StoreItemData
{
	public override bool Apply (PlayerProfile profile)
	{
		return true;
	}
}
