/*
 * A store item that adds extra lives to the profile, with a bonus while daily events are enabled.
 */
using UnityEngine;

public class StoreItemRevive : StoreItemData, IQuantityStoreItem
{
	#region Members

	[SerializeField]
	private int _quantity = 1;
	
	
	#endregion
	
	public int Amount
	{
		get {return _quantity;}
	}

	public override bool Apply(PlayerProfile profile)
	{
		int bonus = 0;
		if(Singleton<DailyEventsManager>.Instance.Enabled)
		{
			// The bonus is the multiplier's extra share, rounded up. A multiplier of 1.5 and a
			// quantity of 3 give ceil(1.5) = 2, so 5 lives are added.
			bonus = Mathf.CeilToInt((Singleton<DailyEventsManager>.Instance.RevivePackMultiplier - 1) * _quantity);
		}
		profile.ExtralLifes += _quantity + bonus;
		return true;
	}
	
	#region IQuantityStoreItem implementation
	
	public int GetQuantity(PlayerProfile profile)
	{
		// Reports the lives held now, not the pack size.
		return profile.ExtralLifes;
	}
	
	#endregion
}
