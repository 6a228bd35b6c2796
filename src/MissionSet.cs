/*
 * Holds one runtime mission for each MissionData in a MissionSetData, built in list order.
 * Completion and average progress are read across them. Mission state is saved as an array of
 * per-mission objects in that same order, and Load matches entries back by index.
 */
using System;
using System.Collections.Generic;

using System.Linq;



public class MissionSet : ISaveable
{
	public MissionSet(MissionSetData data)
	{
		Data = data;
		// Reads MissionsData.Count, so the data's mission list must be assigned before a set is
		// built.
		Missions = new List<IMission>(Data.MissionsData.Count);
		foreach(var missionData in Data.MissionsData)
		{
			Missions.Add(missionData.CreateMission());
		}
	}


	private static readonly string SaveTagStates = "States";

	
	public MissionSetData Data
	{
		get; 
		private set;
	}

	/// <summary>
	/// Any incomplete mission makes this false; an empty Missions list yields true.
	/// </summary>
	public bool IsAllCompleted
	{
		get
		{
			foreach(var mission in Missions)
			{
				if (!mission.IsCompleted)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Plain average of each mission's fraction, e.g. 1.0, 0.5 and 0 give 0.5.
	/// </summary>
	public float Progress
	{
		get 
		{
			float progressSum = 0;
			foreach(var mission in Missions)
			{
				progressSum += mission.Progress;
			}
			return progressSum / Missions.Count;
		}
	}

	public List<IMission> Missions
	{
		get; 
		private set;
	}

	/// <summary>
	/// Each mission writes into its own fresh SaveObject, so missions reusing the same key names do
	/// not collide.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		SaveArray savedMissions = new SaveArray();
		
		foreach (var mission in Missions)
		{
			SaveObject missionSave = new SaveObject();
			mission.Save(missionSave, document);
			
			savedMissions.Add(missionSave);
		}
		
		saveObject[SaveTagStates] = savedMissions;
	}
	
	/// <summary>
	/// A missing or non-array entry leaves every mission as it was. Non-object entries are skipped,
	/// and entries past the mission count are ignored. With fewer entries than missions, the later
	/// missions keep their current state.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		SaveArray savedMissions = saveObject[SaveTagStates] as SaveArray;
		if (savedMissions == null)
		{
			return;
		}
		
		for (int i = 0; i < savedMissions.Count; ++i)
		{
			SaveObject savedMission = savedMissions[i] as SaveObject;
			if (savedMission == null)
			{
				continue;
			}
			
			if (i < Missions.Count)
			{
				Missions[i].Load(savedMission, document);
			}
		}
	}
}
