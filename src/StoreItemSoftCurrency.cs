/*
 * A store item that adds soft currency to the profile, with a bonus while daily events are
 * enabled.
 */
using UnityEngine;

public class StoreItemSoftCurrency : StoreItemData, IQuantityStoreItem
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
			// A multiplier of 2 and a quantity of 100 give a bonus of 100, so 200 is added; a
			// multiplier of 1 adds no bonus.
			bonus = Mathf.CeilToInt((Singleton<DailyEventsManager>.Instance.SoftCurrentyPackMultiplier - 1) * _quantity);
		}
		profile.SoftCurrency += _quantity + bonus;
		return true;
	}
	
	#region IQuantityStoreItem implementation
	
	public int GetQuantity(PlayerProfile profile)
	{
		// Reports the pack size, not the player's balance.
		return _quantity;
	}
	
	#endregion
}
