/*
 * Each frame, counts the profile's pending items that report ready, shows the badge only when that
 * count is above zero, and writes the count to the label.
 */
using UnityEngine;

public class PendingItemsCountBadge : MonoBehaviour
{
    [SerializeField] private GameObject _badge;
    [SerializeField] private UILabel _countLabel;

    #region Mono

    void Update()
    {
        int readyCount = 0;
        foreach (var pendingItem in RunnerApp.Instance.PlayerProfile.PendingItems)
        {
            if (pendingItem.IsReady())
                ++readyCount;
        }

        _badge.SetActive(readyCount > 0);
        _countLabel.text = readyCount.ToString();
    }

    #endregion
}
