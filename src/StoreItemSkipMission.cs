/*
 * A store item that completes the mission at _missionSetIndex in the player's current mission set.
 * Its description, cost and visibility come from that mission and set when a set exists, and the
 * item hides once the mission is complete.
 */
using UnityEngine;

public class StoreItemSkipMission : StoreItemData
{
	#region Members

	[SerializeField]
	private int _missionSetIndex;
	
	#endregion

	private IMission GetMission(PlayerProfile profile)
	{
		if (profile.CurrentMissionSet == null)
		{
			return null;
		}
		// _missionSetIndex must fall within the set's Missions.
		return profile.CurrentMissionSet.Missions[_missionSetIndex];
	}

	public override bool Apply(PlayerProfile profile)
	{
		IMission mission = GetMission(profile);
		// With no current set, Apply changes nothing but still reports success.
		if (mission != null)
		{
			mission.Complete();
			
			profile.SkippedMissions++;
		}
		return true;
	}

	public override string GetDescription(PlayerProfile profile)
	{
		IMission mission = GetMission(profile);
		if (mission != null)
		{
			return mission.MissionData.Text;
		}
		return string.Empty;
	}
	
	public override int GetSoftCurrencyCost(PlayerProfile profile)
	{
		if (profile.CurrentMissionSet == null)
		{
			// Without a current set, the cost falls back to the serialized price.
			return base.GetSoftCurrencyCost(profile);
		}
		return profile.CurrentMissionSet.Data.CostToSkipMissions;
	}

	public override bool GetVisible(PlayerProfile profile)
	{
		return base.GetVisible(profile) && GetMission(profile) != null && !GetMission(profile).IsCompleted;
	}
}
