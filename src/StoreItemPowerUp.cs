/*
 * A store item that adds its quantity to the player's stock of one power-up.
 */
using UnityEngine;

public class StoreItemPowerUp : StoreItemData, IQuantityStoreItem
{
	#region Members

	[SerializeField]
	private PowerUp _powerUp;
	
	[SerializeField]
	private int _quantity = 1;
	
	#endregion
	
	public override bool Apply(PlayerProfile profile)
	{
		// A player holding 2 who buys a pack of 3 ends with 5 stored.
		int quantity = profile.GetPowerUpQuantity(_powerUp);
		quantity += _quantity;
		profile.SetPowerUpQuantity(_powerUp, quantity);
		return true;
	}

	#region IQuantityStoreItem implementation
	
	public int GetQuantity(PlayerProfile profile)
	{
		// Reports the player's current stock, not the pack size.
		return profile.GetPowerUpQuantity(_powerUp);
	}
	
	#endregion
}
