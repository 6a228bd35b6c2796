/*
 * Fills the alert from the event's word and the collected letter count, shows it, and hides it
 * after the display time.
 */
using System;
using UnityEngine;

/// <summary>
/// HUD alert for the collect-the-word daily event: shows the word and one slot per collected
/// letter, then hides itself.
/// </summary>
public class CollectWordAlert : MonoBehaviour
{
    [SerializeField] private UILabel _wordLabel;
    [SerializeField] private UITexture[] _letters;
    [SerializeField] private float _displayTime = 3.0f;

    public void Show(DailyEventsManager.EventData eventData)
    {
        string word = eventData.Param ?? string.Empty;
        _wordLabel.text = word;

        // Capped at the word length so word[i] stays in range; e.g. a five-letter word with 2
        // collected shows the first two slots and hides the rest.
        int collected = Mathf.Min(DailyEventsManager.Instance.CollectedLetters, word.Length);
        for (int i = 0; i < _letters.Length; i++)
        {
            bool shown = i < collected;
            _letters[i].gameObject.SetActive(shown);
            if (shown)
            {
                string letter = word[i].ToString();
                _letters[i].mainTexture = DailyEventsManager.Instance.Letters.Find(t => t.name.EndsWith(letter, StringComparison.OrdinalIgnoreCase));
            }
        }

        gameObject.SetActive(true);
        // Cancelling first makes a repeated Show restart the full display time instead of being
        // hidden by an earlier call.
        CancelInvoke("Hide");
        Invoke("Hide", _displayTime);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
