using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daily bonus panel: shows the prize for the day of the streak and grants it on collect.
/// </summary>
public class DailyBonusUIController : MonoBehaviour
{
    [SerializeField] private UILabel _dayLabel;
    [SerializeField] private UILabel _prizeLabel;
    [SerializeField] private string _dayTextId = "dailyBonusDay";

    // One prize per streak day; days past the end of the list keep getting the last one.
    [SerializeField] private List<StoreItemData> _prizePerDay;

    public event Action<StoreItemData> CollectedEvent;

    private StoreItemData _prize;

    /// <summary>
    /// The day is 0-based: the first consecutive day is day 0.
    /// </summary>
    public void Show(int day)
    {
        _prize = _prizePerDay[Mathf.Min(day, _prizePerDay.Count - 1)];

        _dayLabel.text = Localization.Localize(_dayTextId) + " " + (day + 1);
        _prizeLabel.text = Localization.Localize(_prize.GetTitle(RunnerApp.Instance.PlayerProfile));

        gameObject.SetActive(true);
    }

    private void OnCollectButton()
    {
        if (_prize == null)
        {
            return;
        }

        // Granted as a prize, like the mystery box: applied and saved, never charged or billed.
        _prize.Apply(RunnerApp.Instance.PlayerProfile);
        RunnerApp.Instance.SaveGame();

        StoreItemData prize = _prize;
        _prize = null;
        gameObject.SetActive(false);

        if (CollectedEvent != null)
        {
            CollectedEvent(prize);
        }
    }
}
