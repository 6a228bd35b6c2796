/*
 * Asset for a buy-items mission: the purchase target, an optional item filter and whether the
 * filter matches by type or by item.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionBuyItemsData : MissionData 
{
	/// <summary>
	/// Left null, this filter lets every bought item count.
	/// </summary>
	[SerializeField]
	List<StoreItemData> _items = null;
	
	[SerializeField]
	bool _onlyMatchItemType = false;

	[SerializeField]
	float _total = 0;

	public float Total
	{
		get { return _total; }
	}

	public List<StoreItemData> Items
	{
		get { return _items; }
	}

	public bool OnlyMatchItemType
	{
		get 
		{
			return _onlyMatchItemType;
		}
	}

	public override IMission CreateMission()
	{
		return new MissionBuyItems(this);
	}

	public override string Text
	{
		// The float target is truncated for display, e.g. 2.9 shows as 2.
		get { return string.Format(TextFormat, (int) _total); }
	}
}
