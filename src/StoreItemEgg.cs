/*
 * A store item that adds eggs to the pending items. Each egg gets a pet tier chosen by PetManager
 * and a hatch time drawn from that tier. A count of eggs ever collected, kept in PlayerPrefs under
 * TotalCollectedEggs, makes the first egg hatch at once.
 */
using System;
using UnityEngine;

public class StoreItemEgg : StoreItemData
{
	#region Members

	[SerializeField]
	private bool _rare;
	
	[SerializeField]
	private int _amount = 1;
	
	[SerializeField]
	private int _fastHatchTime = 300;    // 5 Minutes

	[SerializeField]
	private int _mediumHatchTime = 3600;    // 1 hour

	[SerializeField]
	private int _longHatchTime = 86400;    // 1 day

	[SerializeField]
	private int _superLongHatchTime = 259200;    // 3 days
	
	#endregion

	public override bool Apply(PlayerProfile profile)
	{
		for (int i = 0; i < _amount; i++)
		{
			// Eggs go to the profile held by RunnerApp, not to the profile passed in.
			Singleton<RunnerApp>.Instance.PlayerProfile.PendingItems.Add(CreateEggPendingItem());
		}
		return true;
	}

	#region Properties

	public int Amount
	{
		get { return _amount; }
	}
	
	public bool Rare
	{
		get { return _rare; }
	}
	
	#endregion

	public PendingItem CreateEggPendingItem()
	{
		PetData.PetTier tier = Singleton<PetManager>.Instance.SelectTier(Rare);
		// The hatch time is chosen before the egg is counted, so the first egg sees a count of 0.
		float hatchTime = HatchTime(Rare, tier);

		int totalCollectedEggs = PlayerPrefs.GetInt("TotalCollectedEggs", 0);
		PlayerPrefs.SetInt("TotalCollectedEggs", totalCollectedEggs + 1);
		PlayerPrefs.Save();
		
		// The egg is due at the local time now plus the hatch time. Its type is rareEgg or
		// commomEgg, and its data is the tier's name.
		return new PendingItem(DateTime.Now.AddSeconds(hatchTime), Rare ? "rareEgg" : "commomEgg", tier.ToString());
	}

	private float HatchTime(bool rare, PetData.PetTier tier)
	{
		// Any tier not handled by the switch keeps this longest time.
		float time = _superLongHatchTime;
		float rnd = UnityEngine.Random.value;
		int petEggs = PlayerPrefs.GetInt("TotalCollectedEggs", 0);

		// The first egg ever collected, and every rare egg, hatch at once, taking 0 seconds.
		if (petEggs == 0 || rare)
		{
			return 0;
		}
		// One random draw picks between two times for each tier. A Common tier with rnd 0.15 gets
		// _fastHatchTime (300 by default), and with rnd 0.5 gets _mediumHatchTime (3600).
		switch (tier)
		{
		case PetData.PetTier.Common:
			if (rnd < 0.2)
			{
				time = _fastHatchTime;
			}
			else
			{
				time = _mediumHatchTime;
			}
			break;
		case PetData.PetTier.Rare:
			if (rnd < 0.2)
			{
				time = _mediumHatchTime;
			}
			else
			{
				time = _longHatchTime;
			}
			break;
		case PetData.PetTier.SuperRare:
			if (rnd < 0.5)
			{
				time = _longHatchTime;
			}
			else
			{
				time = _superLongHatchTime;
			}
			break;
		case PetData.PetTier.Legend:
			if (rnd < 0.1)
			{
				time = _longHatchTime;
			}
			else
			{
				time = _superLongHatchTime;
			}
			break;
		}

		return time;
	}
}
