/*
 * Counts power-up pickups toward a target from a MissionCollectPowerUpsData asset, optionally only
 * for one configured power-up. Register hooks CollectedPowerUp; each accepted pickup adds one,
 * raises ProgressUpdate and, at the target, calls Complete.
 */
using System;



public class MissionCollectPowerUps : IMission 
{
	private static readonly string SaveTagCollectedAmount = "CollectedAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionCollectPowerUpsData _missionData;
	
	public MissionCollectPowerUps(MissionCollectPowerUpsData missionData)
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
		events.CollectedPowerUp += OnGrabbedPowerUp;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.CollectedPowerUp -= OnGrabbedPowerUp;
	}
	
	void OnGrabbedPowerUp(PowerUp powerUp)
	{
		// With no PowerUp set in the data, every pickup counts; otherwise the pickup must compare
		// equal to that PowerUp under !=. Nothing counts once the mission is completed.
		if (IsCompleted || (_missionData.PowerUp != null && powerUp != _missionData.PowerUp))
		{
			return;
		}

		CollectedAmount++;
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

	public void Complete()
	{
		// Sets the count to exactly Total, then raises Completed.
		CollectedAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
