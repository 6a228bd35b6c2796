/*
 * A store item that adds its quantity to the profile's pet slot count; both Amount and GetQuantity
 * report the pack size.
 */
using UnityEngine;

public class StoreItemPetSlot : StoreItemData, IQuantityStoreItem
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
		// A profile with 3 slots that buys a pack of 2 ends with 5.
		profile.PetSlots += _quantity;
		return true;
	}
	
	#region IQuantityStoreItem implementation
	
	public int GetQuantity(PlayerProfile profile)
	{
		return _quantity;
	}
	
	#endregion
}
