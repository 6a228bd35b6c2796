/*
 * Tracks coins spent toward a target from its data, counting amounts delivered by the SpentCoins
 * game event once registered, persisting the count through Save and Load, and firing
 * ProgressUpdate and Completed as it advances.
 */
using System;

/// <summary>
/// Mission that requires player to spend a certain amount of coins.
/// </summary>
public class MissionSpendCoins : IMission, ISaveable
{
    private static readonly string SaveTagSpentAmount = "SpentAmount";

    public event Action<IMission> Completed;
    public event Action<IMission> ProgressUpdate;

    public int SpentAmount { get; set; }

    public MissionData MissionData
    {
        get { return _missionData; }
    }

    public string ProgressText
    {
        // Shows the coins still to spend; Total 500 and SpentAmount 200 format as 300.
        get { return string.Format(_missionData.ProgressTextFormat, _missionData.Total - SpentAmount); }
    }

    public float Progress
    {
        get { return (float) SpentAmount/_missionData.Total; }
    }

    public bool IsCompleted
    {
        // A Total of zero counts as completed from the start.
        get { return SpentAmount >= _missionData.Total; }
    }

    private MissionSpendCoinsData _missionData;

    public MissionSpendCoins(MissionSpendCoinsData missionData)
    {
        _missionData = missionData;
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject[SaveTagSpentAmount] = SpentAmount;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        SpentAmount = saveObject[SaveTagSpentAmount];
    }

    public void Register(IMissionGameEvents events)
    {
        events.SpentCoins += SpentCoins;
    }

    public void Unregister(IMissionGameEvents events)
    {
        events.SpentCoins -= SpentCoins;
    }

    private void SpentCoins(int amount)
    {
        // Spending after completion is ignored, and the count is clamped to Total only in
        // Complete: with Total 500, 450 spent and 100 more, ProgressUpdate sees 550 before
        // Complete sets it to 500.
        if (IsCompleted) return;

        SpentAmount += amount;

        if (ProgressUpdate != null)
        {
            ProgressUpdate(this);
        }

        if (SpentAmount >= _missionData.Total)
        {
            Complete();
        }
    }

    public void Reset()
    {
        SpentAmount = 0;
    }

    public void Complete()
    {
        SpentAmount = _missionData.Total;

        if (Completed != null)
        {
            Completed(this);
        }
    }
}
