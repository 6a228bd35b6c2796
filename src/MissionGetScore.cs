/*
 * Accumulates float score toward a target from a MissionGetScoreData asset. Register hooks
 * ScoreAdded; each event adds its amount, raises ProgressUpdate and, once the target is reached,
 * calls Complete. The running score is saved and loaded as a float under one key.
 */
using System;



public class MissionGetScore : IMission 
{
	private static readonly string SaveTagScoreAmount = "ScoreAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionGetScoreData _missionData;

	public MissionGetScore(MissionGetScoreData missionData)
	{
		_missionData = missionData;
	}

	public float ScoreAmount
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
			// Truncates both sides before subtracting, e.g. Total 1000 and 250.9 scored gives 1000
			// - 250 = 750.
			return string.Format(_missionData.ProgressTextFormat, (int) _missionData.Total - (int) ScoreAmount);
		}
	}

	public float Progress
	{
		get
		{
			return ScoreAmount / _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return ScoreAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagScoreAmount] = ScoreAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		ScoreAmount = (float) saveObject[SaveTagScoreAmount];
	}

	public void Register(IMissionGameEvents events)
	{
		events.ScoreAdded += ScoreAdded;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.ScoreAdded -= ScoreAdded;
	}
	
	/// <summary>
	/// One event can overshoot. For example, Total 1000 with 990 held plus 25 gives 1015, which
	/// ProgressUpdate sees before Complete clamps it to 1000.
	/// </summary>
	void ScoreAdded(float score)
	{
		if (IsCompleted)
		{
			return;
		}

		ScoreAmount += score;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(ScoreAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	public void Reset()
	{
		ScoreAmount = 0;
	}

	public void Complete()
	{
		// Clamps the score to Total so Progress reads 1, then raises Completed.
		ScoreAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
