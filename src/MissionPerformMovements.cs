/*
 * Counts one chosen player movement toward a target from a MissionPerformMovementsData asset.
 * Register subscribes to all four movement events, and each handler counts only when the asset's
 * Movement matches its own event. Counting then goes through Performed, which raises
 * ProgressUpdate and, at the target, calls Complete.
 */
using System;



public class MissionPerformMovements : IMission 
{
	private static readonly string SaveTagPerformedAmount = "PerformedAmount";
	
	public event Action<IMission> Completed;
	public event Action<IMission> ProgressUpdate;

	private MissionPerformMovementsData _missionData;
	
	public MissionPerformMovements(MissionPerformMovementsData missionData)
	{
		_missionData = missionData;
	}

	public int PerformedAmount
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
			return string.Format(_missionData.ProgressTextFormat, _missionData.Total - PerformedAmount);
		}
	}

	public float Progress
	{
		get
		{
			return PerformedAmount / (float) _missionData.Total;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return PerformedAmount >= _missionData.Total;
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTagPerformedAmount] = PerformedAmount;
	}

	public void Load(SaveObject saveObject, SaveDocument document)
	{
		PerformedAmount = (int) saveObject[SaveTagPerformedAmount];
	}

	/// <summary>
	/// All four events are hooked whichever movement is chosen; the filter lives in the handlers,
	/// so Unregister must remove the same four.
	/// </summary>
	public void Register(IMissionGameEvents events)
	{
		events.PlayerJump += OnPlayerJump;
		events.PlayerDodge += OnPlayerDodge;
		events.PlayerSlide += OnPlayerSlide;
		events.PlayerShoot += OnPlayerShoot;
	}
	public void Unregister(IMissionGameEvents events)
	{
		events.PlayerJump -= OnPlayerJump;
		events.PlayerDodge -= OnPlayerDodge;
		events.PlayerSlide -= OnPlayerSlide;
		events.PlayerShoot -= OnPlayerShoot;
	}
	
	/// <summary>
	/// Each handler checks IsCompleted itself because Performed has no guard, so a new caller of
	/// Performed must check it too.
	/// </summary>
	void OnPlayerJump()
	{
		if (!IsCompleted && _missionData.Movement == MissionPerformMovementsData.MovementType.Jump)
		{
			Performed();
		}
	}

	void OnPlayerDodge()
	{
		if (!IsCompleted && _missionData.Movement == MissionPerformMovementsData.MovementType.Dodge)
		{
			Performed();
		}
	}

	void OnPlayerSlide()
	{
		if (!IsCompleted && _missionData.Movement == MissionPerformMovementsData.MovementType.Slide)
		{
			Performed();
		}
	}

	void OnPlayerShoot()
	{
		if (!IsCompleted && _missionData.Movement == MissionPerformMovementsData.MovementType.Shoot)
		{
			Performed();
		}
	}

	/// <summary>
	/// Adds one and raises ProgressUpdate. Reaching Total then calls Complete; for example, Total 3
	/// with 2 done completes on the next matching move.
	/// </summary>
	void Performed()
	{
		PerformedAmount++;
		if (ProgressUpdate != null)
		{
			ProgressUpdate(this);
		}

		if(PerformedAmount >=  _missionData.Total)
		{
			Complete();
		}
	}

	public void Reset()
	{
		PerformedAmount = 0;
	}

	/// <summary>
	/// Sets the count to exactly Total, then raises Completed.
	/// </summary>
	public void Complete()
	{
		PerformedAmount = _missionData.Total;
		if (Completed != null)
		{
			Completed(this);
		}
	}
}
