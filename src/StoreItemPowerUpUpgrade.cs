using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each purchase raises the power-up's level by one; cost is looked up by current level.
/// </summary>
public class StoreItemPowerUpUpgrade : StoreItemData, IUpgradableStoreItem
{
	#region Members

	[SerializeField]
	private PowerUp _powerUp;
	
	[SerializeField]
	private List<int> _costPerLevel;
	
	#endregion
	
	public int GetUpgradeLevel(PlayerProfile profile)
	{
		return profile.GetPowerUpUpgradeLevel(_powerUp);
	}

	public override int GetSoftCurrencyCost(PlayerProfile profile)
	{
		// One entry per purchasable level; past the last one (fully upgraded) nothing is left to buy.
		int level = GetUpgradeLevel(profile);
		return level < _costPerLevel.Count ? _costPerLevel[level] : 0;
	}
	
	public override bool Apply(PlayerProfile profile)
	{
		int level = profile.GetPowerUpUpgradeLevel(_powerUp);
		level++;
		profile.SetPowerUpUpgradeLevel(_powerUp, level);
		return true;
	}
}
