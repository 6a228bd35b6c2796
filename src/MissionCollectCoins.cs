/*
 * Sums collected coins toward a target from a MissionCollectCoinsData asset. Register hooks
 * CollectedCoin; each event adds its amount, raises ProgressUpdate and, at or past the target,
 * calls Complete. Save and Load keep the sum under one key.
 */
using System;



public class MissionCollectCoins : IMission 
{
	private static readonly string SaveTagCollectedAmount = "CollectedAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionCollectCoinsData _missionData;

	public MissionCollectCoins(MissionCollectCoinsData missionData)
	{
		_missionData = missionData;
	}

	public int CollectedAmount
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
			return string.Format(_missionData.ProgressTextFormat, _missionData.Total - CollectedAmount);
		}
	}

	public float Progress
	{
		get
		{
			return CollectedAmount / (float) _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return CollectedAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagCollectedAmount] = CollectedAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		CollectedAmount = (int) saveObject[SaveTagCollectedAmount];
	}

	public void Register(IMissionGameEvents events)
	{
		events.CollectedCoin += CollectedCoin;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.CollectedCoin -= CollectedCoin;
	}
	
	/// <summary>
	/// Adds the whole amount, so one event can overshoot. For example, Total 100, 95 held and 10
	/// collected gives 105. ProgressUpdate then sees 105, with ProgressText showing -5, before
	/// Complete sets it to 100.
	/// </summary>
	void CollectedCoin(int amount)
	{
		if (IsCompleted)
		{
			return;
		}

		CollectedAmount += amount;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(CollectedAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	public void Reset()
	{
		CollectedAmount = 0;
	}

	/// <summary>
	/// Clamps any overshoot back to Total, then raises Completed.
	/// </summary>
	public void Complete()
	{
		CollectedAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
