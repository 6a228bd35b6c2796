/*
 * Counts destroyed obstacles toward a target from a MissionDestroyObstaclesData asset, optionally
 * only for one obstacle kind. Register hooks DestroyedObstacle; each accepted obstacle adds one,
 * raises ProgressUpdate and, at the target, calls Complete. The count is saved and loaded under
 * one key.
 */
using System;



public class MissionDestroyObstacles : IMission 
{
	private static readonly string SaveTagDestroyedAmount = "DestroyedAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionDestroyObstaclesData _missionData;
	
	public MissionDestroyObstacles(MissionDestroyObstaclesData missionData)
	{
		_missionData = missionData;
	}

	public int DestroyedAmount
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
			// Shows what is left, e.g. Total 10 and 4 destroyed gives 6.
			return string.Format(_missionData.ProgressTextFormat, _missionData.Total - DestroyedAmount);
		}
	}

	public float Progress
	{
		get
		{
			// The cast makes this float division; 4 of 10 gives 0.4, not 0.
			return (float) DestroyedAmount / _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return DestroyedAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagDestroyedAmount] = DestroyedAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		DestroyedAmount = (int) saveObject[SaveTagDestroyedAmount];
	}

	public void Register(IMissionGameEvents events)
	{
		events.DestroyedObstacle += DestroyedObstacle;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.DestroyedObstacle -= DestroyedObstacle;
	}
	
	/// <summary>
	/// Adds one per accepted obstacle, regardless of how it was destroyed. Once completed, further
	/// obstacles change nothing and raise no events.
	/// </summary>
	void DestroyedObstacle(Destructable obstacle)
	{
		if (IsCompleted)
		{
			return;
		}

		// A kind of Any accepts every obstacle. Any other kind must match the obstacle's
		// DestructableKind exactly.
		if (_missionData.ObstacleKind != Destructable.Kind.Any && obstacle.DestructableKind != _missionData.ObstacleKind)
		{
			return;
		}
		
		DestroyedAmount++;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(DestroyedAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	/// <summary>
	/// Only zeroes the count; no ProgressUpdate or Completed is raised.
	/// </summary>
	public void Reset()
	{
		DestroyedAmount = 0;
	}

	public void Complete()
	{
		// Sets the count to exactly Total, then raises Completed.
		DestroyedAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
