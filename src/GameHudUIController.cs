/*
 * Drives the in-run HUD, which shows the score as split digits, coins, lives and the stored high
 * score, and updates them from game events passed to its public methods. Init must run before
 * lives or power-up timers change, because it builds the life icons and a pool of six timer boxes
 * that later calls reuse. Each timed power-up claims a free box and is matched back to it for
 * progress and release, after which the busy boxes are compacted downward. A friend score
 * threshold advances as the player passes it, and Update counts down the power-up button cooldown
 * and hide delays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameHudUIController : MonoBehaviour
{
    [SerializeField]
    private UILabel _distanceLabel;
    [SerializeField]
    private UILabel _coinsLabel;
    [SerializeField]
    private UILabel _highScoreLabel;
    [SerializeField]
    private UILabel _countdownLabel;
    [SerializeField]
    private UISprite _lifeIcon;
    [SerializeField]
    private Transform _lifesAnchor;
    [SerializeField]
    private Animation _highScoreLabelAnimation;
    [SerializeField]
    private UITweener _highScoreHudTweenAnimation;
    [SerializeField]
    private UILabel _infoTextLabel;
    [SerializeField]
    private float _infoTextDisplayTime;
    [SerializeField]
    private UITweener _infoTextTweenAnimation;
    [SerializeField]
    private UILabel _multiplierTextLabel;
    [SerializeField]
    private UITweener _multiplierTextLabelTweener;
    [SerializeField]
    private Transform _powerUpIconTransform;
    /// <summary>
    /// Pool size for the timer boxes built in Init. It has no SerializeField, so the Inspector
    /// cannot change it.
    /// </summary>
    private int _maxPowerUpTimeBox = 6;
    [SerializeField]
    private SFXData _newHighScoreSound;
    [SerializeField]
    private PowerUpTimerBox _powerUpTimerBox;

    [SerializeField]
    private ProfileImageFrame _profileImageFrame;

    [SerializeField]
    private GameObjectToggle _screenFlash;

    [SerializeField]
    private MissionAlertBox _missionAlertBox;
    [SerializeField]
    private PowerUpHudButton _powerUpHudButtonOne;
    [SerializeField]
    private PowerUpHudButton _powerUpHudButtonTwo;
    [SerializeField]
    private PowerUpHudButton _powerUpHudButtonFixed;

    [SerializeField]
    private SplitDigitUILabel _splitDigitLabel;

    [SerializeField]
    private CollectWordAlert _collectWordAlert;

	/// <summary>
	/// Raised only once, from OnScoreChanged, when the run first passes a nonzero stored high
	/// score.
	/// </summary>
	public System.Action NewhighScoreEvent;

	/// <summary>
	/// Built in Init with one icon per possible life. Icon i is shown while i is below the
	/// remaining lives.
	/// </summary>
	private List<GameObject> _lifeIcons;

    /// <summary>
    /// Set on the first high-score crossing so the feedback and the event fire once. Only Start
    /// clears it.
    /// </summary>
    private bool _newHighScore;
    private float _timeBoxHeight;

    /// <summary>
    /// Number of boxes in use. A new box is placed at this index, which is the top of the stack.
    /// </summary>
    private int _activeTimedPowerUpCount;

    private List<PowerUpTimerBox> _timeBoxList;

    /// <summary>
    /// Score of the next friend to beat. While it is 0, any positive score triggers a lookup.
    /// Int32.MaxValue means no friend is left, since no int score can exceed it.
    /// </summary>
    private long _currentFriendScore = 0;
    /// <summary>
    /// A request stored while the HUD is inactive and replayed by OnEnable. A later request
    /// overwrites the stored score.
    /// </summary>
    private bool _showNextFriend = false;
    private int _showNextFriendScore;

    void Start()
    {
        // A score of 0 writes zero to every digit slot.
        SetDistanceLabel(0);
        _coinsLabel.text = "0";
        _newHighScore = false;
        if (Singleton<RunnerApp>.Instance != null)
        {
            _highScoreLabel.text = Singleton<RunnerApp>.Instance.PlayerProfile.Score.ToString();

            // The high-score tween plays only when a previous score exists.
            if (Singleton<RunnerApp>.Instance.PlayerProfile.Score > 0)
            {
                _highScoreHudTweenAnimation.Play(true);
            }
        }
        _countdownLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lays out maxLifes icons from right to left, each one icon width (relativeSize times scale)
    /// plus 0.01 left of the previous one, and hides every icon from index lifes upward. For
    /// example, lifes 2 and maxLifes 3 put icons at 0, -w and -2w, with the third hidden.
    /// </summary>
    public void Init(int lifes, int maxLifes)
    {
        _lifeIcons = new List<GameObject>(maxLifes);
        for (int i = 0; i < maxLifes; i++)
        {
            _lifeIcons.Add(Instantiate(_lifeIcon.gameObject) as GameObject);
            _lifeIcons[i].transform.parent = _lifesAnchor;
            _lifeIcons[i].transform.localPosition = Vector3.zero;
            _lifeIcons[i].transform.Translate(new Vector3(-((_lifeIcon.relativeSize.x * _lifeIcon.cachedTransform.localScale.x) + 0.01f) * i, 0, 0));
            if (i >= lifes) _lifeIcons[i].SetActive(false);
        }
        // Moves the anchor right by half of (maxLifes - 1) steps, computed here from the icon's
        // local scale, so the row sits around the anchor's original point.
        _lifesAnchor.Translate(new Vector3(((_lifeIcon.transform.localScale.x + 0.01f) * (maxLifes - 1)) / 2, 0, 0));

        // The prefab's box height is the vertical step between stacked boxes. Every pool box
        // starts hidden at its own slot.
        _timeBoxHeight = _powerUpTimerBox.BoxHeight();
        _timeBoxList = new List<PowerUpTimerBox>(_maxPowerUpTimeBox);
        for (int i = 0; i < _maxPowerUpTimeBox; i++)
        {
            PowerUpTimerBox box = CreateTimeBox(i);
            box.Active(false);
            _timeBoxList.Add(box);
        }
    }

    void OnEnable()
    {
        // Replays a friend lookup that was requested while inactive. Clearing the flag makes it
        // run once.
        if (_showNextFriend)
        {
            // The deferred lookup starts from the score given with the request.
            ShowNextFriendScoreInternal(_showNextFriendScore);
            _showNextFriend = false;
        }
    }

    public void ShowNextFriendScore(int score)
    {        
        // While the object is inactive, the request is only stored, and OnEnable performs it
        // later.
        if (!gameObject.activeInHierarchy)
        {
            _showNextFriend = true;
            _showNextFriendScore = score;
            return;
        }
             
        ShowNextFriendScoreInternal(score);
    }


    private void ShowNextFriendScoreInternal(int score)
    {
        // Does nothing unless a signed-in profile exists and leaves the threshold unchanged, so
        // with the initial 0 every positive score retries this lookup.
        if (Singleton<RunnerSocialManager>.Instance != null && Singleton<RunnerSocialManager>.Instance.IsAuthenticated() && Singleton<RunnerSocialManager>.Instance.PlayerProfile != null)
        {
            UserProfile nextFriend = Singleton<RunnerSocialManager>.Instance.FindNextRankedFriend(score);
            if (nextFriend != null)
            {
                _currentFriendScore = nextFriend.Score.value;
                _profileImageFrame.ShowFriend(nextFriend);
            }
            else
            {
                // No friend ranks above this score, so the threshold goes past any int score and
                // OnScoreChanged stops looking up friends.
                _currentFriendScore = System.Int32.MaxValue;
                _profileImageFrame.HideFriend();
            }
        }
    }

    /// <summary>
    /// Shows icon i only while i &lt; remaningLifes. For example, 1 remaining of 3 shows only index
    /// 0, and a value above the icon count shows them all.
    /// </summary>
    public void OnLifeChanged(int remaningLifes)
    {
        for (int i = _lifeIcons.Count - 1; i >= 0; i--)
        {
            _lifeIcons[i].SetActive(i < remaningLifes);
        }
    }

    public void OnScoreChanged(int score)
    {
        SetDistanceLabel(score);

        // Fires only when the profile holds a nonzero score and the run exceeds it, for example
        // stored 120 and score 121. Later scores skip it because _newHighScore stays true.
        if (!_newHighScore && Singleton<RunnerApp>.Instance != null && Singleton<RunnerApp>.Instance.PlayerProfile.Score > 0 && score > Singleton<RunnerApp>.Instance.PlayerProfile.Score)
        {
            _newHighScore = true;
            ShowHighScoreFeedBack();

            if (NewhighScoreEvent != null)
            {
                NewhighScoreEvent();
            }
        }

        // Crossing the current friend's score looks up the next friend; the missions are told the
        // score of the friend just passed.
        if (Singleton<RunnerApp>.Instance != null && score > _currentFriendScore)
        {
            // Kept before the lookup, because the lookup overwrites _currentFriendScore.
            long beatenFriendScore = _currentFriendScore;
            ShowNextFriendScoreInternal(score);
            // Skipped while the threshold was still 0, that is when no friend was looked up.
            if (Singleton<MissionsController>.Instance != null && beatenFriendScore != 0)
            {
                Singleton<MissionsController>.Instance.OnFriendBeaten((int)beatenFriendScore);
            }
        }
    }

    /// <summary>
    /// Writes digits least significant first, so slot 0 holds units and slot 1 holds tens, then
    /// pads the remaining slots with zeros. For example, 305 with DigitLength 5 sets slots 0 to 4
    /// to 5, 0, 3, 0, 0. A zero or negative score skips the first loop and gives all zeros.
    /// </summary>
    private void SetDistanceLabel(int score)
    {
        int slot = 0;
        while (score > 0)
        {
            int remainder = score % 10;
            score /= 10;
            _splitDigitLabel.Set(slot++, remainder);
        }
        while (slot < _splitDigitLabel.DigitLength)
        {
            _splitDigitLabel.Set(slot++, 0);
        }
    }

    public void OnCoinsChanged(int coins)
    {
        _coinsLabel.text = coins.ToString();
    }

    public void FlashScreen(float fadeInTime)
    {
        // The toggle first notifies its receiver, if one is set, and then activates the flash
        // object.
        _screenFlash.EnableGameObject();
    }

    public void OnMissionComplete(IMission mission)
    {
        _missionAlertBox.ShowMissionComplete(mission);
    }

    public void OnMissionSetComplete(MissionSet missionSet)
    {
        _missionAlertBox.ShowMissionSetComplete();
    }
	
    private void ShowHighScoreFeedBack()
    {
        //Update the HighScore label. 
        if (Singleton<RunnerApp>.Instance != null)
        {
            _highScoreLabel.text = Singleton<RunnerApp>.Instance.PlayerProfile.Score.ToString();            
        }

        //Play the on new HighScore animation.
        _highScoreLabelAnimation.Play("NewHighScoreLabel");
        // Resetting the tween and clearing its delay makes it replay from its start immediately.
        _highScoreHudTweenAnimation.Reset();

        _highScoreHudTweenAnimation.delay = 0;
        _highScoreHudTweenAnimation.Play(true);


        //Play the sound.
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_newHighScoreSound, 1.0f);
        }
    }

    public void ShowAllLettersCollected()
    {
        if (Singleton<DailyEventsManager>.Instance.CurrentEvent != null)
        {
            _collectWordAlert.Show(Singleton<DailyEventsManager>.Instance.CurrentEvent);
        }        
    }

    public void StartCountDown()
    {
        // Hides the new-high-score label before the countdown when a new high score was reached in
        // this run.
        if (_newHighScore)
        {
            _highScoreLabelAnimation.gameObject.SetActive(false);
        }

        _countdownLabel.gameObject.SetActive(true);
        StartCoroutine(StartCountDownCoroutine());
    }

    /// <summary>
    /// Shows 3, 2 and 1 for one second each, then hides the label. WaitForSeconds follows Unity's
    /// scaled time.
    /// </summary>
    private System.Collections.IEnumerator StartCountDownCoroutine()
    {
        int i = 3;
        while (i > 0)
        {
            _countdownLabel.text = i.ToString();
            yield return new WaitForSeconds(1);
            i--;
        }
        _countdownLabel.gameObject.SetActive(false); 
    }

    public void OnPowerUpTimeChange(TimeBasedPowerUp powerUp, float progress)
    {
        PowerUpTimerBox timeBox = GetTimeBox(powerUp);
        if (timeBox != null)
        {
            // The box shows the time left, so progress 0.25 shows 0.75. Updates for a power-up
            // without a box are ignored.
            timeBox.SetProgress(1f - progress);
        }
    }

    public void OnTimeBasedPowerUpUsed(TimeBasedPowerUp powerUp)
    {
        // The info text shows even when all six boxes are taken. In that case the power-up gets no
        // timer box and the active count is not raised.
        ShowInfoText(powerUp.InfoText);
        PowerUpTimerBox timeBox = GetFreeBox();
        if (timeBox != null)
        {
            // Placed on top of the stack, one box height above each active box below it.
            SetTimeBoxPosition(timeBox, _activeTimedPowerUpCount);
            timeBox.Setup(powerUp);
            timeBox.Active(true);
            _activeTimedPowerUpCount++;
        }
    }

    public void OnTimeBasedPowerUpEnded(TimeBasedPowerUp powerUp)
    {
        if (!String.IsNullOrEmpty(powerUp.InfoText))
        {
            HideInfoText();
        }

        PowerUpTimerBox timeBox = GetTimeBox(powerUp);
        if (timeBox != null)
        {
            timeBox.Release();
            timeBox.Active(false);
            AdjustTimeBoxPosition();        
            _activeTimedPowerUpCount--;
        }
    }

    public void OnScoreMultiplierChanged(float baseMultiplier, float multiplier)
    {
        // Shows the product truncated to an int, so base 1 with multiplier 2.5 shows x2.
        _multiplierTextLabel.text = "x" + (int)(baseMultiplier * multiplier);

        // If any multiplier were used, show the text.
        if (multiplier>1.0f)
        {
            _multiplierTextLabelTweener.Play(true);
        }
        else
        {
            // At multiplier 1 or below, the tween is played, reset to its start and disabled,
            // which leaves it stopped in its starting state.
            _multiplierTextLabelTweener.Play(true);
            _multiplierTextLabelTweener.Reset();
            _multiplierTextLabelTweener.enabled = false;
        }
    }

    public void OnSingleUsePowerUpUsed(SingleUsePowerUp powerUp)
    {
        ShowInfoText(powerUp.InfoText);
    }

    /// <summary>
    /// A single forward pass that moves free boxes toward the end. Whenever slot i is free and slot
    /// i+1 is busy, the two swap and the busy box falls to slot i. The free box lands at i+1, so
    /// the next step tests it again. For example, [free, B, C] becomes [B, free, C] and then [B, C,
    /// free], with B falling to 0 and C to 1.
    /// </summary>
    private void AdjustTimeBoxPosition()
    {
        for (int i = 0; i < _timeBoxList.Count; i++)
        {
            if (!_timeBoxList[i].IsProcessingPowerUp() 
                && i+1 < _timeBoxList.Count && _timeBoxList[i+1].IsProcessingPowerUp())
            {
                PowerUpTimerBox temp = _timeBoxList[i+1];
                _timeBoxList[i+1] = _timeBoxList[i];
                _timeBoxList[i] = temp;
                TimeBoxFallToPosition(_timeBoxList[i], i); 
            }
        }
    }

    /// <summary>
    /// Returns the first box not running a power-up, or null when all six are in use.
    /// </summary>
    private PowerUpTimerBox GetFreeBox()
    {
        for (int i = 0; i < _timeBoxList.Count; i++)
        {
            if (!_timeBoxList[i].IsProcessingPowerUp())
            {
                return _timeBoxList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the box running this power-up, or null when none is.
    /// </summary>
    private PowerUpTimerBox GetTimeBox(TimeBasedPowerUp powerUp)
    {
        for (int i = 0; i < _timeBoxList.Count; i++)
        {
            if (_timeBoxList[i].IsProcessingPowerUp(powerUp))
            {
                return _timeBoxList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A null or empty text changes nothing. Otherwise a pending hide is cancelled, so the new text
    /// stays the full _infoTextDisplayTime before HideInfoText, invoked by name, plays the tween
    /// back.
    /// </summary>
    private void ShowInfoText(string infoText)
    {
        if (!String.IsNullOrEmpty(infoText))
        {
            CancelInvoke("HideInfoText");            
            _infoTextLabel.text = infoText;
            _infoTextTweenAnimation.Reset();
            
            _infoTextTweenAnimation.delay = 0;
            _infoTextTweenAnimation.Play(true);
            Invoke("HideInfoText", _infoTextDisplayTime);
        }
    }

    private void HideInfoText()
    {
        _infoTextTweenAnimation.Play(false);
    }

    /// <summary>
    /// Adds a copy of the timer box prefab under the icon transform and raises it one box height
    /// per position, so position 2 sits 2 * _timeBoxHeight above slot 0.
    /// </summary>
    private PowerUpTimerBox CreateTimeBox(int position)
    {
        GameObject timeBoxGO = 
            NGUITools.AddChild(_powerUpIconTransform.gameObject, _powerUpTimerBox.gameObject);
        timeBoxGO.transform.parent = _powerUpIconTransform;
        timeBoxGO.transform.localPosition = Vector3.zero;
        timeBoxGO.transform.Translate(new Vector3(0, _timeBoxHeight * position, 0));
        return timeBoxGO.GetComponent<PowerUpTimerBox>();
    }

    private void TimeBoxFallToPosition(PowerUpTimerBox timeBox, int pos)
    {
        Vector3 destination = new Vector3(timeBox.gameObject.transform.localPosition.x,
            timeBox.BoxHeight() * pos, timeBox.gameObject.transform.localPosition.z);
            
        // Coroutines need an active object, so while the HUD is inactive the move is skipped and
        // the box stays where it was.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FallToPositionCoroutine(timeBox.gameObject, destination));
        }
    }

    private void SetTimeBoxPosition(PowerUpTimerBox timeBox, int position)
    {
        timeBox.gameObject.transform.localPosition = Vector3.zero;
        timeBox.gameObject.transform.Translate(new Vector3(0, _timeBoxHeight * position, 0));
    }
    
    /// <summary>
    /// Moves the object down by GameTime.DeltaTime each frame until its local y is at or below the
    /// target, then snaps it to the exact position to remove any overshoot.
    /// </summary>
    private System.Collections.IEnumerator FallToPositionCoroutine(GameObject go, Vector3 pos)
    {
        while (go.transform.localPosition.y > pos.y)
        {
            go.transform.Translate(0, -GameTime.DeltaTime, 0);
            yield return null;
        }
        go.transform.localPosition = pos;
    }

    public void ShowPowerUpButtonFixed(PowerUp powerUp, int count)
    {
        // Showing or hiding the fixed button also ends any cooldown, so a newly shown button
        // starts enabled.
        _powerUpCoolDownActive = false;
        ShowPowerUpButton(powerUp, count, ref _powerUpHudButtonFixed);
    }

    public void ShowPowerUpButtonOne(PowerUp powerUp, int count)
    {
        ShowPowerUpButton(powerUp, count, ref _powerUpHudButtonOne);
    }

    public void ShowPowerUpButtonTwo(PowerUp powerUp, int count)
    {
        ShowPowerUpButton(powerUp, count, ref _powerUpHudButtonTwo);
    }

    public void HidePowerUpButtonFixed()
    {
        _powerUpCoolDownActive = false;
        HidePowerUpButton(ref _powerUpHudButtonFixed);
    }

    public void HidePowerUpButtonOne()
    {
        HidePowerUpButton(ref _powerUpHudButtonOne);
    }

    public void HidePowerUpButtonTwo()
    {
        HidePowerUpButton(ref _powerUpHudButtonTwo);
    }

    private void ShowPowerUpButton(PowerUp powerUp, int count, ref PowerUpHudButton powerUpHudButton)
    {
        powerUpHudButton.Setup(powerUp, count);
        powerUpHudButton.SetEnable(true);
        powerUpHudButton.gameObject.SetActive(true);
    }

    private void HidePowerUpButton(ref PowerUpHudButton powerUpHudButton)
    {
        powerUpHudButton.gameObject.SetActive(false);
    }

    public void ActivePowerUpButtonFixedCooldown(float time)
    {
        // Disables the fixed button for time seconds, after which Update re-enables it.
        _powerUpButtonCooldownTime = time;
        _powerUpCoolDownActive = true;
        _powerUpHudButtonFixed.SetEnable(false);
    }

    public void ActivePowerUpButtonOneDisableDelay(float time)
    {
        // Starts a timer after which Update hides button one. The countdown advances only while
        // the button is active.
        _powerUpButtonOneDelayTime = time;
        _powerUpButtonOneDelayActive = true;
    }

    public void ActivePowerUpButtonTwoDisableDelay(float time)
    {
        // Starts a timer after which Update hides button two. The countdown advances only while
        // the button is active.
        _powerUpButtonTwoDelayTime = time;
        _powerUpButtonTwoDelayActive = true;
    }

    private float _powerUpButtonCooldownTime;
    private bool _powerUpCoolDownActive = false;
    public bool isPowerUpButtonFixedEnabled()
    {
        // The fixed button counts as usable only while it is visible and not cooling down.
        return !_powerUpCoolDownActive && _powerUpHudButtonFixed.gameObject.activeInHierarchy;
    }

    private float _powerUpButtonOneDelayTime;
    private bool _powerUpButtonOneDelayActive = false;
    public bool isPowerUpButtonOneEnabled()
    {
        return _powerUpHudButtonOne.gameObject.activeInHierarchy; 
    }

    private float _powerUpButtonTwoDelayTime;
    private bool _powerUpButtonTwoDelayActive = false;
    public bool isPowerUpButtonTwoEnabled()
    {
        return _powerUpHudButtonTwo.gameObject.activeInHierarchy; 
    }

    /// <summary>
    /// Counts each timer down by GameTime.DeltaTime. For example, a 2-second cooldown re-enables
    /// the fixed button on the first frame where the summed deltas reach 2. The delay timers pause
    /// while their button is hidden and hide it when they expire.
    /// </summary>
    private void Update()
    {
        if (_powerUpCoolDownActive)
        {
            if ((_powerUpButtonCooldownTime -= GameTime.DeltaTime) <= 0)
            {
                _powerUpCoolDownActive = false;
                _powerUpHudButtonFixed.SetEnable(true);
            }
        }

        if (_powerUpButtonOneDelayActive && isPowerUpButtonOneEnabled())
        {
            if ((_powerUpButtonOneDelayTime -= GameTime.DeltaTime) <= 0)
            {
                _powerUpButtonOneDelayActive = false;
                HidePowerUpButtonOne();
            }
        }

        if (_powerUpButtonTwoDelayActive && isPowerUpButtonTwoEnabled())
        {
            if ((_powerUpButtonTwoDelayTime -= GameTime.DeltaTime) <= 0)
            {
                _powerUpButtonTwoDelayActive = false;
                HidePowerUpButtonTwo();
            }
        }
    }
}
