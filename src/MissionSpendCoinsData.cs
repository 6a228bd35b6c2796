/*
 * Asset for a spend-coins mission; CreateMission builds a MissionSpendCoins bound to this asset.
 */
using UnityEngine;

public class MissionSpendCoinsData : MissionData 
{
	[SerializeField]
	int _total = 0;
	
	public int Total
	{
		get { return _total; }
	}

	public override IMission CreateMission()
	{
		return new MissionSpendCoins(this);
	}

	/// <summary>
	/// Fills the localized TextFormat's {0} with the coin target.
	/// </summary>
	public override string Text
	{
		get { return string.Format(TextFormat, _total); }
	}
}
