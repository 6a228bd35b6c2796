/*
 * Drives the end-of-run screen. It shows the distance, coins and currency, opens the missions
 * popup, reveals the retry or continue button after a delay, and builds a friends leaderboard that
 * includes the player. Init must run before the object is enabled and started, because OnEnable
 * reads _missionCompleted and Start reads _showContinueButton. Start runs only once per component
 * lifetime, so the button delay and the friend list are set up on the first enable. Later enables
 * reopen only the missions popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEndUIController : MonoBehaviour
{
	[SerializeField]
	private UILabel _distanceLabel = null;
    
	[SerializeField]
	private UILabel _coinsLabel = null;
    
	[SerializeField]
	private UILabel _softCurrencyLabel = null;
    
	[SerializeField]
	private UILabel _notConnecteLabel = null;
    
    [SerializeField]
    private UIImageButton _notConnecteButton = null;
    
	[SerializeField]
	private UIImageButton _tryAgain = null;
    
	[SerializeField]
	private UIImageButton _continue = null;
    
	[SerializeField]
	private UIImageButton _home = null;
    
    [SerializeField]
    private MissionsPopupController _missionsPopupController = null;
    
    [SerializeField]
    private UIDraggablePanel _dragPanel = null;
    
    [SerializeField]
    private GameObject _runAgainGroup = null;
    
    [SerializeField]
    private GameObject _continueGroup = null;
    
    [SerializeField]
    private GameObject _friendListItem = null;
    
    [SerializeField]
    private Transform _listAnchor = null;

    [SerializeField]
    private GameObject _specialPackGroup = null;

    [SerializeField]
    private UILabel _specialPackTimeLabel = null;

    private float _tryAgainDelay;
    private bool _missionCompleted;
    private bool _showContinueButton;
    
    
    public void Init(int score, int coins, float tryAgainDelay, bool missionCompleted, bool showContinueButton)
    {
        _distanceLabel.text = score.ToString();
        _coinsLabel.text = coins.ToString();
        UpdateCurrencyIndicator();
        _tryAgainDelay = tryAgainDelay;
        _missionCompleted = missionCompleted;
        _showContinueButton = showContinueButton;
        _specialPackGroup.SetActive(false);
        // The home button is hidden when the pets server is enabled and no pet is equipped.
        _home.gameObject.SetActive(!(RunnerApp.Instance.PetsServerEnabled && RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null));
    }
    
    
    private void OnEnable()
    {
        UpdateCurrencyIndicator();
        _missionsPopupController.Show(_missionCompleted);
    }


    private void OnDisable()
    {
        _missionsPopupController.Hide();
        // Reset here so a later enable does not inherit a continue option unless Init sets it
        // again.
        _showContinueButton = false;
    }
    
    
    private void SetupButtons()
    {
        _runAgainGroup.SetActive(!_showContinueButton);
        _continueGroup.SetActive(_showContinueButton);
    }
    
    
    public void UpdateCurrencyIndicator()
    {
        if(RunnerApp.Instance != null)
        {
            _softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
        }
    }
    
    
    private void Start()
    {
        // Only the chosen button is activated after the delay. SetupButtons then shows the group
        // that holds it.
        if(_showContinueButton)
        {
            SetActiveDelay(_continue.gameObject, true, _tryAgainDelay);
        }
        else
        {
            SetActiveDelay(_tryAgain.gameObject, true, _tryAgainDelay);
        }

        ShowFriendsList();
        // The scroll position is moved to the top and kept inside the panel's bounds after the
        // list is rebuilt.
        _dragPanel.verticalScrollBar.scrollValue = 0f;
        _dragPanel.RestrictWithinBounds(true);
        SetupButtons();
    }
    
    
    private void SetActiveDelay(GameObject gameObject, bool active, float delay)
    {
        StartCoroutine(SetActiveDelayCoroutine(gameObject, active, delay));
    }
    
    
    private IEnumerator SetActiveDelayCoroutine(GameObject gameObject, bool active, float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(active);
    }

    public void ShowSpecialPack(bool visible)
    {
        _specialPackGroup.SetActive(visible);
    }

    /// <summary>
    /// More than one day shows, for example, "3 days". Exactly one day shows "1 day". Anything
    /// shorter shows hours, minutes and seconds, so 5h 3m 9s becomes "05:03:09".
    /// </summary>
    public void SetSpecialPackRemaningTime(TimeSpan timeSpan)
    {
        if (timeSpan.Days > 1)
        {
            _specialPackTimeLabel.text = timeSpan.Days + " days";
        }
        else if (timeSpan.Days > 0)
        {
            _specialPackTimeLabel.text = timeSpan.Days + " day";
        }
        else
        {
            _specialPackTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    public void ShowFriendsList()
    {
        GameObject listItem;
        
        // Destroy takes effect at the end of the frame, so the old rows still exist while the new
        // ones are being added.
        foreach(Transform listTransform in _listAnchor)
        {
            Destroy(listTransform.gameObject);
        }
        
        if(RunnerSocialManager.Instance != null &&
           RunnerSocialManager.Instance.IsAuthenticated() &&
           RunnerSocialManager.Instance.PlayerProfile != null &&
           RunnerSocialManager.Instance.PlayerProfile.Score != null)
        {
        	int row = 0;
			
			float playerScore = RunnerSocialManager.Instance.PlayerProfile.Score.value;
			bool placed = false;
			
			// The player's row goes just before the first friend whose score is not higher, and
			// that row is tinted yellow. Rows follow the order of the Friends list. For a player
			// score of 50 and friends scoring 80, 40 and 60, the rows are 80, the player, 40, 60.
			foreach(var friend in RunnerSocialManager.Instance.PlayerProfile.Friends)
			{
				if(friend.Score.value > playerScore)
				{
					listItem = InstatiateListItem(row++);
					ProfileImageFrame profileImageFrame = listItem.GetComponent<ProfileImageFrame>();
					profileImageFrame.ShowFriend(friend);
				}
				else
				{
					ProfileImageFrame profileImageFrame = null;
					
					if(!placed)
					{
						listItem = InstatiateListItem(row++);
						profileImageFrame = listItem.GetComponent<ProfileImageFrame>();
						profileImageFrame.ShowFriend(RunnerSocialManager.Instance.PlayerProfile);
						profileImageFrame.SetBgColor(new Color(1f, 0.9f, 0.3f, 1f));
						placed = true;
					}
					
					listItem = InstatiateListItem(row++);
					profileImageFrame = listItem.GetComponent<ProfileImageFrame>();
					profileImageFrame.ShowFriend(friend);
				}
			}
			
			// If every friend outscored the player, or there are no friends, the player is
			// appended last.
			if(!placed)
			{
				listItem = InstatiateListItem(row++);
				ProfileImageFrame profileImageFrame = listItem.GetComponent<ProfileImageFrame>();
				profileImageFrame.ShowFriend(RunnerSocialManager.Instance.PlayerProfile);
				profileImageFrame.SetBgColor(new Color(1f, 0.9f, 0.3f, 1f));
			}

			_notConnecteLabel.gameObject.SetActive(false);
			_notConnecteButton.gameObject.SetActive(false);
        }
        else
        {
            _notConnecteLabel.gameObject.SetActive(true);
            _notConnecteButton.gameObject.SetActive(true);
        }
    }
    
    
    private GameObject InstatiateListItem(int pos)
    {
        GameObject listItem = Instantiate(_friendListItem) as GameObject;
        listItem.transform.parent = _listAnchor;
        listItem.transform.localPosition = Vector3.zero;
        // Each row is stacked downward by its collider height times its local y scale. Row 0 sits
        // at the anchor, and row 2 sits two row-heights below it.
        listItem.transform.Translate(new Vector3(0f, -(listItem.collider.bounds.size.y * listItem.transform.localScale.y) * pos, 0f));
        return listItem;
    }
    
    
    public void GameCenterAuthenticate()
    {
        if(RunnerSocialManager.Instance != null)
        {
            // Only starts authentication. The list is not rebuilt here, so it changes only when
            // ShowFriendsList is called again.
            RunnerSocialManager.Instance.Authenticate();

            if(NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.UserSocialTryAuthenticate("EndGame");
            }
        }
    }
}
