/*
 * Fills the pause screen with the run score, coins, stored high score and soft currency, and
 * rebuilds the mission list each time the screen is enabled. ShowMissions clears the old list and
 * creates one item per mission in the current set, stacked downward.
 */
using UnityEngine;

public class GamePauseUIController : MonoBehaviour
{
    [SerializeField] 
    private UILabel _distanceLabel;
    [SerializeField] 
    private UILabel _coinsLabel;
    [SerializeField] 
    private UILabel _highScoreLabel;
    [SerializeField] 
    private UILabel _softCurrencyLabel;
    [SerializeField] 
    private Transform _listAnchor;
    [SerializeField] 
    private GameObject _missionListItem;
    [SerializeField]
    private UILabel _missionSetRewardLabel;

	public void Init(int score, int coins)
    {
       _distanceLabel.text = score.ToString();
       _coinsLabel.text = coins.ToString();
       ShowScore();
       UpdateCurrencyIndicator();
    }

    public void UpdateCurrencyIndicator()
    {
        if (Singleton<RunnerApp>.Instance != null)
        {
            _softCurrencyLabel.text = Singleton<RunnerApp>.Instance.PlayerProfile.SoftCurrency.ToString();
        }
    }

    void OnEnable()
    {
        ShowMissions();
        UpdateCurrencyIndicator();
    }

    private void ShowMissions()
    {
        // Removes the items from the previous showing before the list is rebuilt.
        foreach (Transform child in _listAnchor)
        {
            Destroy(child.gameObject);
        }

        if (Singleton<RunnerApp>.Instance != null
            && Singleton<RunnerApp>.Instance.PlayerProfile.CurrentMissionSet != null)
        {
            int pos = 0;
            GameObject item;

            // Shows the reward as x followed by the set's multiplier.
            _missionSetRewardLabel.text = "x" + Singleton<RunnerApp>.Instance.PlayerProfile.CurrentMissionSet.Data.MultiplierReward;

            foreach (IMission mission in Singleton<RunnerApp>.Instance.PlayerProfile.CurrentMissionSet.Missions)
            {
                item = InstantiateListItem(pos++);
                var missionItem = item.GetComponent<MissionListItem>();
                missionItem.SetMission(mission);
            }
        }
    }

    private GameObject InstantiateListItem(int pos)
    {
        GameObject listItem = Instantiate(_missionListItem) as GameObject;      
        listItem.transform.parent = _listAnchor;
        listItem.transform.localPosition = Vector3.zero;
        // Each item moves down by its scaled collider height times its index, so index 2 sits two
        // item heights below the anchor. This needs a collider on the item prefab.
        listItem.transform.Translate(new Vector3(0, -(listItem.collider.bounds.size.y * listItem.transform.localScale.y) * pos, 0));
        return listItem;
    }

    public void ShowScore()
    {
        if (Singleton<RunnerApp>.Instance != null)
        {
            _highScoreLabel.text = Singleton<RunnerApp>.Instance.PlayerProfile.Score.ToString();
        }
    }
}
