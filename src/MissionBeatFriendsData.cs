/*
 * Asset for a beat-friends mission; Total is the number of beats needed.
 */
using UnityEngine;

public class MissionBeatFriendsData : MissionData
{
	[SerializeField]
	int _total = 0;
	
	public int Total
	{
		get { return _total; }
	}
	
	
	public override IMission CreateMission()
	{
		return new MissionBeatFriends(this);
	}

	/// <summary>
	/// Fills the localized TextFormat's {0} with the target count.
	/// </summary>
	public override string Text
	{
		get { return string.Format(TextFormat, _total); }
	}
}
