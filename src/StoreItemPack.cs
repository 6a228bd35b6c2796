/*
 * A store item that bundles other items, applies each one in turn and always reports success.
 */
using UnityEngine;

public class StoreItemPack : StoreItemData
{
	#region Members

	[SerializeField]
	private StoreItemData[] _items;
	
	#endregion

	public override bool Apply(PlayerProfile profile)
	{
		foreach (StoreItemData item in _items)
		{
			// While purchases are being restored, only items implementing IEquipableStoreItem are
			// applied again, and the rest of the pack is skipped.
			if(Singleton<StoreManager>.Instance.RestoringPurchases())
			{
				if(item is IEquipableStoreItem)
				{
					item.Apply(profile);
				}
			}
			else
			{
				item.Apply(profile);
			}
		}
		return true;
	}

	#region Properties

	public StoreItemData[] Items
	{
		get { return _items; }
	}
	
	#endregion
}
