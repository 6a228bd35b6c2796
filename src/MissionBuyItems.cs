/*
 * Counts purchases toward a float target from a MissionBuyItemsData asset, filtering each bought
 * item against the asset's item list. Register hooks BoughtItem; each matching purchase adds one,
 * raises ProgressUpdate and, at the target, calls Complete.
 */
using System;



public class MissionBuyItems : IMission 
{
	private static readonly string SaveTagBoughtAmount = "BoughtAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionBuyItemsData _missionData;
	
	public MissionBuyItems(MissionBuyItemsData missionData)
	{
		_missionData = missionData;
	}

	public float BoughtAmount
	{
		get; 
		set;
	}

	public MissionData MissionData
	{
		get 
		{
			return _missionData;
		}
	}

	public string ProgressText
	{
		get
		{
			// Both values are truncated to int before subtracting, e.g. Total 3.5 and 1 bought
			// gives 3 - 1 = 2.
			return string.Format(_missionData.ProgressTextFormat, (int) _missionData.Total - (int) BoughtAmount);
		}
	}

	public float Progress
	{
		get
		{
			return BoughtAmount / _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return BoughtAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagBoughtAmount] = BoughtAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		BoughtAmount = (int) saveObject[SaveTagBoughtAmount];
	}

	public void Register(IMissionGameEvents events)
	{
		events.BoughtItem += BoughtItem;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.BoughtItem -= BoughtItem;
	}
	
	void BoughtItem(StoreItemData itemData)
	{
		if (IsCompleted)
		{
			return;
		}

		// A null Items list accepts every purchase. With OnlyMatchItemType, any item whose runtime
		// type equals that of some listed item counts; otherwise the bought item itself must be in
		// the list, as decided by List.Contains.
		if (_missionData.Items != null)
		{
			if (_missionData.OnlyMatchItemType)
			{
				if (_missionData.Items.Find(i => i.GetType() == itemData.GetType()) == null)
				{
					return;
				}
			}
			else if (!_missionData.Items.Contains(itemData))
			{
				return;
			}
		}

		BoughtAmount++;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(BoughtAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	public void Reset()
	{
		BoughtAmount = 0;
	}

	public void Complete()
	{
		// Clamps the count to Total so Progress reads 1, then raises Completed.
		BoughtAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
