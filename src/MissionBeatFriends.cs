/*
 * Counts friends beaten toward a target taken from a MissionBeatFriendsData asset. Register
 * subscribes to the FriendBeaten game event; each event adds one, raises ProgressUpdate and, at
 * the target, calls Complete. Save and Load keep the count under one save key.
 */
using UnityEngine;
using System;



public class MissionBeatFriends : IMission 
{
	private static readonly string SaveTagBeatenAmount = "BeatenAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionBeatFriendsData _missionData;
	

	public MissionBeatFriends(MissionBeatFriendsData missionData)
	{
		_missionData = missionData;
	}

	public int BeatenAmount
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
			// Shows the count still needed, e.g. Total 5 and BeatenAmount 2 gives 3.
			return string.Format(_missionData.ProgressTextFormat, _missionData.Total - BeatenAmount);
		}
	}

	public float Progress
	{
		get
		{
			return (float) BeatenAmount / _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return BeatenAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagBeatenAmount] = BeatenAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		BeatenAmount = (int) saveObject[SaveTagBeatenAmount];
	}

	public void Register(IMissionGameEvents events)
	{
		events.FriendBeaten += FriendBeaten;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.FriendBeaten -= FriendBeaten;
	}
	
	/// <summary>
	/// The score argument is not used; every event adds exactly one. The IsCompleted guard stops
	/// counting past the target and stops Completed from firing again.
	/// </summary>
	void FriendBeaten(int score)
	{
		if (IsCompleted)
		{
			return;
		}

		BeatenAmount++;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(BeatenAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	/// <summary>
	/// Only zeroes the count; no ProgressUpdate or Completed is raised.
	/// </summary>
	public void Reset()
	{
		BeatenAmount = 0;
	}

	/// <summary>
	/// Clamps the count to Total, so Progress reads exactly 1 afterwards, then raises Completed.
	/// ProgressUpdate has already fired for the step that reached the target.
	/// </summary>
	public void Complete()
	{
		BeatenAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
