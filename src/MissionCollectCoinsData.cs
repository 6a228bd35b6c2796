/*
 * Asset for a collect-coins mission; Total is the coin count required.
 */
using UnityEngine;

public class MissionCollectCoinsData : MissionData 
{
	[SerializeField]
	int _total = 0;
	
	public int Total
	{
		get { return _total; }
	}

	public override IMission CreateMission()
	{
		return new MissionCollectCoins(this);
	}

	public override string Text
	{
		// Fills the localized TextFormat's {0} with the coin target.
		get { return string.Format(TextFormat, _total); }
	}
}
