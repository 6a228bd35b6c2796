/*
 * Runs the start screen: the high score, login and profile widgets, the special pack timer, and
 * the pets, missions and daily event buttons. Init installs the callback that puts the login prize
 * value into the localized prize label. Update re-checks the daily event button every frame
 * against DailyEventsManager.
 */
using UnityEngine;

public class GameStartUIController : MonoBehaviour
{
    [SerializeField] 
    private UILabel _highScoreLabel;
    [SerializeField]
    private GameObject _highScoreGroup;
    [SerializeField]
    private UITexture _profileTexture; 
    [SerializeField]
    private UITweener _loginGroupAnim;
    [SerializeField]
    private UITweener _profilePicGroupAnim;
    [SerializeField]
    private UITweener _inviteGroupAnim;
    [SerializeField]
    private GameObject _loginButton;
    [SerializeField]
    private GameObject _loginProcess;
    [SerializeField]
    private GameObject _loginPrizeGroup;
    [SerializeField]
    private GameObject _loginNoPrizeGroup;
    [SerializeField]
    private UILabelLocalize _loginPrize;
    [SerializeField]
    private UIImageButton _otherGameModeButton;
    [SerializeField]
    private GameObject _specialPackGroup;
    [SerializeField]
    private UILabel _specialPackTimeLabel;
    [SerializeField]
    private UIImageButton _dailyEventButton;
    [SerializeField]
    private UIImageButton _morePetsButton;
    [SerializeField]
    private UIImageButton _missionsButton;

    private string _loginPrizeValue;

	void Start()
	{
        // Exactly one of the more-pets and missions buttons shows: more pets when a pet is
        // equipped, missions otherwise.
        ShowScore();
        PetData equippedPet = Singleton<RunnerApp>.Instance.PlayerProfile.GetEquippedPet();
        _morePetsButton.gameObject.SetActive(equippedPet != null);
        _missionsButton.gameObject.SetActive(equippedPet == null);
	}

	public void Init(int loginPrizeValue)
    {
        _loginPrize.LocalizeEvent = OnLocalizePrizeLabel;
        _loginPrizeValue = loginPrizeValue.ToString();
        _specialPackGroup.SetActive(false);
    }

    public void ShowSpecialPack(bool visible)
    {
        _specialPackGroup.SetActive(visible);
    }

    public void SetSpecialPackRemaningTime(System.TimeSpan timeSpan)
    { 
        // Two or more days show as, for example, "3 days", exactly one day shows "1 day", and
        // under a day shows hh:mm:ss, for example 05:03:09.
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
            _specialPackTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}",
                timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    private static readonly string PrizeGivenLoginSaveKey = "PrizeGivenLoginSaveKey";

	void Update()
	{
        // The button shows while an event exists with time left, except for a CollectWord event
        // whose letters prize was already given.
        bool visibleDaily = Singleton<DailyEventsManager>.Instance.CurrentEvent != null
            && Singleton<DailyEventsManager>.Instance.RemaningTime().TotalSeconds > 0;

        if (Singleton<DailyEventsManager>.Instance.CurrentEvent != null
            && Singleton<DailyEventsManager>.Instance.CurrentEvent.Type == DailyEventsManager.EventType.CollectWord)
        {
            if (Singleton<DailyEventsManager>.Instance.IsLettersPrizeGiven())
            {
                visibleDaily = false;
            }
        }

        _dailyEventButton.gameObject.SetActive(visibleDaily);
	}

	private string OnLocalizePrizeLabel(string key, Localization loc)
    {
        // Fills the {0} of the localized string with the prize value stored by Init.
        return string.Format(loc.Get(key), _loginPrizeValue);
    }

    public void ShowScore()
    {
        if (Singleton<RunnerApp>.Instance != null)
        {
            // A zero score hides the whole group instead of showing 0.
            if (Singleton<RunnerApp>.Instance.PlayerProfile.Score == 0)
            {
                _highScoreGroup.SetActive(false);
            }
            else
            {
                _highScoreLabel.text = Singleton<RunnerApp>.Instance.PlayerProfile.Score.ToString();
                _highScoreGroup.SetActive(true);
            }
        }
    }

    public void EnableOtherGameButton(bool enable)
    {
        _otherGameModeButton.gameObject.SetActive(enable);
    }

    public void ShowFBLoginButton()
    {
        // Either the local PlayerPrefs flag or the profile flag counts as the prize being given,
        // and exactly one of the prize and no-prize groups is shown.
        bool prizeGiven = PlayerPrefs.GetInt(PrizeGivenLoginSaveKey, 0) == 1 || Singleton<RunnerApp>.Instance.PlayerProfile.SocialLoginPrizeGiven;

        _loginPrizeGroup.SetActive(!prizeGiven);
        _loginNoPrizeGroup.SetActive(prizeGiven);

        _loginButton.SetActive(true);
        _loginProcess.SetActive(false);
        if (_loginGroupAnim != null)
        {
            _loginGroupAnim.Play(true);
        }
    }

    public void HideFBLoginButton()
    {
        if (_loginGroupAnim != null)
        {
            _loginGroupAnim.Play(false);
        }
    }

    public void ShowFBLoginProcess()
    {
        _loginButton.SetActive(false);
        _loginProcess.SetActive(true);
        if (_loginGroupAnim != null)
        {
            _loginGroupAnim.Play(true);
        }
    }

    public bool IsFBUserInfoActive()
    {
        return _profilePicGroupAnim.gameObject.activeInHierarchy;
    }

    public void ShowProfileImage(bool sucess)
    {
        // On success, the player's photo, or the default image when there is none, is shown along
        // with the invite group. Otherwise both groups are hidden.
        if (sucess && Singleton<RunnerSocialManager>.Instance.PlayerProfile != null)
        {
            if (Singleton<RunnerSocialManager>.Instance.PlayerProfile.HasProfilePhoto)
            {
                _profileTexture.mainTexture = Singleton<RunnerSocialManager>.Instance.PlayerProfile.Profile.image;
            }
            else
            {
                _profileTexture.mainTexture = Singleton<RunnerSocialManager>.Instance.DefaultProfileImage;

            }
            _profilePicGroupAnim.gameObject.SetActive(true);
            _profilePicGroupAnim.Play(true);
            _inviteGroupAnim.gameObject.SetActive(true);    
            _inviteGroupAnim.Play(true); 
        }
        else
        {
            _profilePicGroupAnim.gameObject.SetActive(false);
            _profilePicGroupAnim.Play(false);
            _inviteGroupAnim.gameObject.SetActive(false);    
            _inviteGroupAnim.Play(false); 
        }
    }

    private void OnMorePets()
    {
        if (Singleton<RunnerApp>.Instance != null)
        {
            Singleton<RunnerApp>.Instance.PetsScreen(false, true);
        }
    }
}
