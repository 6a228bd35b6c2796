/*
 * Defines a mission that counts power-up uses: the data asset stores a target count and an
 * optional power-up filter and creates the mission, which adds one for each matching UsedPowerUp
 * event, saves its count and fires ProgressUpdate and Completed.
 */
using System;
using UnityEngine;

/// <summary>
/// Mission that requires player to use a certain number of power ups from the specified type.
/// </summary>
public class MissionUsePowerUpsData : MissionData
{
    [SerializeField]
    private PowerUp _powerUp;

    [SerializeField]
    private int _total;

    public int Total
    {
        get { return _total; }
    }

    public PowerUp PowerUp
    {
        get { return _powerUp; }
    }

    public override IMission CreateMission()
    {
        return new MissionUsePowerUps(this);
    }

    public override string Text
    {
        get { return string.Format(TextFormat, _total); }
    }
}

public class MissionUsePowerUps : IMission, ISaveable
{
    private static readonly string SaveTagUsedAmount = "UsedAmount";

    public event Action<IMission> Completed;
    public event Action<IMission> ProgressUpdate;

    public int UsedAmount { get; set; }

    public MissionData MissionData
    {
        get { return _missionData; }
    }

    public string ProgressText
    {
        get { return string.Format(_missionData.ProgressTextFormat, _missionData.Total - UsedAmount); }
    }

    public float Progress
    {
        // Fraction done; 3 of 5 uses gives 0.6.
        get { return (float) UsedAmount/_missionData.Total; }
    }

    public bool IsCompleted
    {
        get { return UsedAmount >= _missionData.Total; }
    }

    private MissionUsePowerUpsData _missionData;

    public MissionUsePowerUps(MissionUsePowerUpsData missionData)
    {
        _missionData = missionData;
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        // Load reads the count back from the same SaveTagUsedAmount key, so both must keep using
        // that tag.
        saveObject[SaveTagUsedAmount] = UsedAmount;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        UsedAmount = saveObject[SaveTagUsedAmount];
    }

    public void Register(IMissionGameEvents events)
    {
        events.UsedPowerUp += OnUsedPowerUp;
    }

    public void Unregister(IMissionGameEvents events)
    {
        events.UsedPowerUp -= OnUsedPowerUp;
    }

    private void OnUsedPowerUp(PowerUp powerUp)
    {
        // A null PowerUp in the data lets every power-up count; otherwise only that same power-up
        // does, and events after completion are ignored.
        if (IsCompleted || (_missionData.PowerUp != null && powerUp != _missionData.PowerUp))
            return;

        UsedAmount++;

        if (ProgressUpdate != null)
        {
            ProgressUpdate(this);
        }

        // Each matching use adds exactly one, so the count reaches Total without passing it, and
        // Complete then fires Completed.
        if (UsedAmount >= _missionData.Total)
        {
            Complete();
        }
    }

    /// <summary>
    /// MissionsController calls this when a reset condition fires on an unfinished mission.
    /// </summary>
    public void Reset()
    {
        UsedAmount = 0;
    }

    public void Complete()
    {
        UsedAmount = _missionData.Total;

        if (Completed != null)
        {
            Completed(this);
        }
    }
}
