/*
 * Runs one runner game scene. Start wires the movement, level, HUD, pet, camera and mission events
 * together, and a single CurrentScreen state then moves between Home, Game, Pause, Revive, Result,
 * shop, settings and mystery-box screens as taps, collisions and button handlers arrive. A run
 * begins with a tap once TapToStart allows it. It ends in EndGame when a collision leaves no
 * lives, goes through the revive window and the optional high-score and mystery-box screens, and
 * reaches the result screen, where the stored run counter is advanced. A JSON config is downloaded
 * at a non-restart start and on each resume, then copied into PlayerPrefs and fields; those stored
 * values gate ads, offers, the rate prompt, the daily bonus, the special pack, bonus rounds and
 * the A/B revive variant. Character and pet prefabs are spawned from the player profile, and their
 * abilities, plus any daily event, are pushed into the movement controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31;
using UnityEngine;

/// <summary>
/// Singleton of itself; Awake and OnDestroy both call the base versions before doing their own
/// work.
/// </summary>
public class RunnerController : Singleton<RunnerController>
{
    /// <summary>
    /// Keys into PlayerPrefs, whose values survive app restarts, so renaming one of these strings
    /// loses what existing installs have saved. The public ones let other classes read the same
    /// stored values.
    /// </summary>
    private static readonly string RunsCountSaveKey = "RunsCountSaveKey";
    private static readonly string RateMeSaveKey = "RateMeSaveKey";
    private static readonly string RateAppStartTimeSaveKey = "RateAppStartTimeSaveKey";
    private static readonly string RateMeRunsSaveKey = "RateMeRunsSaveKey";
    private static readonly string SocialLoginPrizeSaveKey = "SocialLoginPrizeSaveKey";
    public static readonly string BiggerCurrencyEnabledSaveKey = "BiggerCurrencyEnabledSaveKey";
    /// <summary>
    /// Run count at which the next end-of-run offer becomes due; SetupNextOffer writes it and
    /// CheckShowOffer compares the run count with it.
    /// </summary>
    private static readonly string NextOfferSaveKey = "NextOffer";
    /// <summary>
    /// Set to 1 once the single-time home offer has been shown, which stops ShowHomeOffer for good.
    /// </summary>
    private static readonly string HomeOfferSaveKey = "HomeOffer";
    /// <summary>
    /// Position in _offerFrequencyTable of the next gap between end-of-run offers.
    /// </summary>
    private static readonly string OfferFrequencyIndexSaveKey = "OfferFrequencyIndex1";
    /// <summary>
    /// Index of the next item in _offerItens; CheckShowOffer wraps it back to 0 after the last
    /// item.
    /// </summary>
    private static readonly string OfferItemIndexSaveKey = "OfferItemIndex";
    /// <summary>
    /// Location names handed to the Interstitial calls; each location is cached and shown under its
    /// own name.
    /// </summary>
    private static readonly string InterstitialEndgame = "endgameEnterForeground";
    private static readonly string InterstitialHome = "home";
    /// <summary>
    /// Local copy of the social-login prize flag, checked together with the profile's own flag in
    /// GiveUserLoginPrize.
    /// </summary>
    private static readonly string PrizeGivenLoginSaveKey = "PrizeGivenLoginSaveKey";
    private static readonly string AlternativeStoreFlowEnabledSaveKey = "AlternativeStoreFlowEnabledSaveKey";
    /// <summary>
    /// Ad gating settings copied from the server config and read back in Start, so the values of
    /// the last download apply before a new download finishes.
    /// </summary>
    private static readonly string DisableAdsFirstSessionSaveKey = "DisableAdsFirstSessionSaveKey";
    private static readonly string AdsMinimumIntervalSaveKey = "AdsMinimumIntervalSaveKey";
    private static readonly string AdsPerSessionSaveKey = "AdsPerSessionSaveKey";
    private static readonly string DisableAdsFirstRunSaveKey = "DisableAdsFirstRunSaveKey";
    private static readonly string ShowAdsAfterRunSaveKey = "ShowAdsAfterRunSaveKey";
    private static readonly string RateItTwoPopupsSaveKey = "RateItTwoPopupsSaveKey";
    private static readonly string CrossPromoEnabledSaveKey = "CrossPromoEnabledSaveKey";
    private static readonly string DailyBonusEnabledSaveKey = "DailyBonusEnabledSaveKey";
    public static readonly string RateItConfigIdSaveKey = "RateItConfigIdSaveKey";
    /// <summary>
    /// Holds an invariant-culture date string; CheckDailyBonus compares it with today's date in
    /// whole days.
    /// </summary>
    private static readonly string LastDateTimeStringSaveKey = "LastDateTimeStringSaveKey";
    private static readonly string DailyBonusDayCountSaveKey = "DailyBonusDayCountSaveKey";
    private static readonly string PetsServerEnabledSaveKey = "PetsServerEnabledSaveKey";
    public static readonly string FreeCoinsSaveKey = "FreeCoinsSaveKey";
    /// <summary>
    /// The A/B group letter and the chance it was drawn with; the presence of the chance key marks
    /// that a random draw has already happened.
    /// </summary>
    private static readonly string AbTestGroupSaveKey = "AbTestGroupSaveKey";
    private static readonly string AbTestChanceSaveKey = "AbTestChanceSaveKey";
    /// <summary>
    /// Comma-separated run counts at which CheckShowBonusRound sends the player to a bonus round.
    /// </summary>
    private static readonly string BonusRoundRunsSaveKey = "BonusRoundSaveKey";
    private static readonly string BonusRoundEnabledSaveKey = "BonusRoundEnabledSaveKey";

    /// <summary>
    /// Fetched by DownloadServerConfigFile; its JSON is handled in OnRateConfigFileLoaded.
    /// </summary>
    public static readonly string ServerConfigFile = "https://files.example/ninjakidrun/config_android.json";

    /// <summary>
    /// Background-music names passed to SoundManager; VillageBG plays on the home screen and again
    /// after a revive.
    /// </summary>
    public static readonly string IntroBG = "Intro";
    public static readonly string VillageBG = "Village";

    [SerializeField] private InputController _inputController;
    [SerializeField] private MovementController _movementController;
    [SerializeField] private BlobShadow _characterShadow;
    [SerializeField] private LevelController _levelController;
    [SerializeField] private GameHudUIController _hudUIController;
    [SerializeField] private GamePauseUIController _pauseUIController;
    [SerializeField] private GameEndUIController _endGameUIController;
    [SerializeField] private HighScoreUIController _highScoreUIController;
    [SerializeField] private SettingsUIController _settingsUIController;
    [SerializeField] private TutorialController _tutorialController;
    [SerializeField] private GameStartUIController _gameStartUIController;
    [SerializeField] private PowerUpController _powerUpController;
    [SerializeField] private PopupController _popupController;
    [SerializeField] private CharacterFollower _characterFollower;
    [SerializeField] private FollowerAnimationController _followerAnimationController;
    [SerializeField] private WaitMessagePopupController _waiMessageController;
    [SerializeField] private MisteryBoxUIController _misteryBoxUIController;
    [SerializeField] private EggUIController _eggUIController;
    /// <summary>
    /// Two revive windows for the A/B test; SetupReviveAbTest points _reviveUIController at one of
    /// them before each revive.
    /// </summary>
    [SerializeField] private ReviveUIController _reviveDefaultUIController;
    [SerializeField] private ReviveUIController _reviveTimedUIController;
    [SerializeField] private CurveChanceController _curveChanceController;
    [SerializeField] private ServerFileLoader _serverFileLoader;
    [SerializeField] private OfferItemUIController _offerItemUIController;
    [SerializeField] private OfferItemUIController _specialOfferItemUIController;
    [SerializeField] private AdController _AdController;
    [SerializeField] private LeaderboardUIController _leaderboardUIController;
    [SerializeField] private DailyBonusUIController _dailyBonusUIController;
    [SerializeField] private DailyEventsUIController _dailyEventsUIController;

    [SerializeField] private string _exitGameTitleTextId;
    [SerializeField] private string _exitGameMessageTextId;
    /// <summary>
    /// Localization ids for the score-conflict popup; the message id is used as a format string
    /// that receives the local score and the service score.
    /// </summary>
    [SerializeField] private string scoreAlertPopupTitleTextId = "scoreAlertPopupTitle";
    [SerializeField] private string scoreAlertPopupMessageTextId = "scoreAlertPopupMessage";
    [SerializeField] private string scoreAlertPopupLeftButtonTextId = "scoreAlertPopupLeftButton";
    [SerializeField] private string scoreAlertPopupRightButtonTextId = "scoreAlertPopupRightButton";
    /// <summary>
    /// Fallback text ids for the like and rate popups, used when the server has not supplied texts.
    /// </summary>
    [SerializeField] private string _likeAppTitle = "likeAppTitle";
    [SerializeField] private string _likeAppText = "likeAppText";
    [SerializeField] private string _ratemeTitle = "ratemeTitle";
    [SerializeField] private string _ratemeText = "ratemeText";
    [SerializeField] private string _gameId = "000000000";
    /// <summary>
    /// Default number of finished runs at which the rate prompt appears; a server value stored
    /// under RateMeRunsSaveKey overrides it.
    /// </summary>
    [SerializeField] private int _rateMeRunsCount = 3;
    [SerializeField] private string _storeRestorePurchaseSucessTitleTextId;
    [SerializeField] private string _storeRestorePurchaseSucessMessageTextId;
    [SerializeField] private string _storeRestorePurchaseFailTitleTextId;
    [SerializeField] private string _storeRestorePurchaseFailMessageTextId;
    [SerializeField] private MissionsPopupController _missionsPopupController;
    /// <summary>
    /// How long power-up buttons one and two stay usable at the start of a run before the HUD
    /// disables them.
    /// </summary>
    [SerializeField] private float _powerUpButtonEnableForSeconds = 5f;
    /// <summary>
    /// Default coin prize for the first social login; a server value stored under
    /// SocialLoginPrizeSaveKey overrides it.
    /// </summary>
    [SerializeField] private int _socialLoginPrize = 1000;

    /// <summary>
    /// The three power-ups offered on button one, button two and the fixed button when a run
    /// starts; the head-start one is also the placeholder ApplyPetAbility sets when there is no
    /// pet.
    /// </summary>
    [SerializeField] private PowerUp _powerUpHeadStart;
    [SerializeField] private PowerUp _powerUpScoreMultiplier;
    [SerializeField] private PowerUp _powerUpInvencible;

    /// <summary>
    /// Most handlers check CurrentScreen before acting, so a state that is set too early or never
    /// left blocks taps, pausing, ads and the end-of-run flow.
    /// </summary>
    public enum ScreenState
    {
        Game,
        Home,
        Pause,
        Settings,
        ShopHome,
        ShopResult,
        Result,
        MisteryBox,
        Revive
    }

    /// <summary>
    /// Desired pause state flipped by TogglePause; the actual freeze comes from PauseGameLogic, and
    /// when unpausing it comes only after the countdown.
    /// </summary>
    private bool _paused;

    /// <summary>
    /// Set by TapToStart after its delay and cleared by the first accepted tap, so one tap starts
    /// one run.
    /// </summary>
    private bool _canStart;

    /// <summary>
    /// Guards Home and Restart so that a second press does not ask RunnerApp to load a scene again.
    /// </summary>
    private bool _loadingScene;
    /// <summary>
    /// Totals of the current run only: _coins grows in OnCoinsChanged, and Update copies _score
    /// from the movement controller.
    /// </summary>
    private int _coins;
    private int _score;
    /// <summary>
    /// Set by any mission completion during the run, passed to the end screen, then cleared in
    /// ShowEndGameScreen.
    /// </summary>
    private bool _missionCompleted;

    /// <summary>
    /// The power-ups currently assigned to the HUD buttons; the pressed handlers use these and
    /// decrement their stored quantities.
    /// </summary>
    private PowerUp _currentPowerUpOne;
    private PowerUp _currentPowerUpTwo;
    private PowerUp _currentPowerUpFixed;

    private ScreenState CurrentScreen {
        get { return _currentScreen; }
        set { _currentScreen = value; }
    }

    public MovementController MovementController
    {
        get { return _movementController; }
    }

    /// <summary>
    /// Instances owned by SpawnCharacter, which destroys the old ones before creating new ones: the
    /// in-run character, three display copies for the pause, end and high-score screens, and the
    /// pet.
    /// </summary>
    private GameObject _character;
    private GameObject _characterUI1;
    private GameObject _characterUI2;
    private GameObject _characterUI3;
    private GameObject _pet;


    [SerializeField] private CharacterData _defaultCharacterData;

    /// <summary>
    /// Ad and store settings loaded from PlayerPrefs in Start and replaced by
    /// OnRateConfigFileLoaded; CanShowAd reads the ad ones.
    /// </summary>
    private bool _alternativeStoreFlowEnabled;
    private bool _disableAdsFirstSession;
    private float _adsMinimumInterval;
    private int _adsPerSession;
    private bool _disableAdsFirstRun;
    private int _showAdsAfterRun;

    private bool _crossPromoEnabled;

    // Daily bonus
    private bool _dailyBonusEnabled;

    // Pet ability
    private PowerUp _petAbilityPowerUp;
    /// <summary>
    /// Pet timer state. While it is enabled and a run is on, Update adds game time to the elapsed
    /// value and offers _petAbilityPowerUp on button one each time the period is passed.
    /// </summary>
    private bool _petAbilityPowerUpEnabled;
    private float _petAbilityPowerUpElapsedTime;
    private float _petAbilityPowerUpTime;
    private bool _processingIAP;
    /// <summary>
    /// Revives granted by the equipped pet, set per spawn; a positive count enables the free option
    /// in the revive window, and OnRevive decrements it.
    /// </summary>
    private int _freeRevivesAmount;
    /// <summary>
    /// A pet head start adds one to the head-start count in OnRun and to the refund calculation in
    /// PowerUpButtonOnePressed.
    /// </summary>
    private bool _petAbilityHeadStart;
    /// <summary>
    /// True when button one's power-up came from the pet timer, so that PowerUpButtonOnePressed
    /// counts that free unit before subtracting.
    /// </summary>
    private bool _powerUpOneFromPetTimer;
    /// <summary>
    /// The revive window chosen for the current A/B group.
    /// </summary>
    private ReviveUIController _reviveUIController;
    private string _abTestGroup;

    /// <summary>
    /// Offer data: the one-time home offer, the special pack, the items cycled at the end of runs,
    /// and the run gaps between those end-of-run offers.
    /// </summary>
    [SerializeField] private OfferItemData _singleTimeHomeOfferItem;
    [SerializeField] private OfferItemData _specialPackHomeOfferItem;
    [SerializeField] private OfferItemData[] _offerItens;
    [SerializeField] private int[] _offerFrequencyTable;
    /// <summary>
    /// True when an offer was shown on this result screen; CanShowAd then refuses interstitials.
    /// </summary>
    private bool _offerDisplayed;
    /// <summary>
    /// The special pack may show only when it is enabled, not yet bought and a first-session end
    /// time exists; the two times bound the window in which its countdown is shown.
    /// </summary>
    private bool _canDisplaySpecialPack;
    private DateTime _specialPackInitialTime;
    private DateTime _specialPackEndTime;
    /// <summary>
    /// Set by the HUD's new-high-score event; when it is true, ContinueEndGame shows the high-score
    /// screen before the result flow.
    /// </summary>
    private bool _showNewHighScore;
    private ScreenState _currentScreen;

    /// <summary>
    /// Calls the singleton base first, warms up shaders, makes sure a first offer schedule exists,
    /// and starts caching the end-of-run interstitial so one can be ready when the first run ends.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Shader.WarmupAllShaders();

        InitOfferCounter();

        PreCacheInterstitial(InterstitialEndgame);
    }

    /// <summary>
    /// Removes the handler before adding it, because this runs at start and on every resume;
    /// without the removal, each resume would add one more OnRateConfigFileLoaded call to every
    /// later load.
    /// </summary>
    private void DownloadServerConfigFile()
    {
        if (_serverFileLoader.EventFileLoaded != null)
        {
            _serverFileLoader.EventFileLoaded -= OnRateConfigFileLoaded;
        }
        _serverFileLoader.EventFileLoaded += OnRateConfigFileLoaded;
        _serverFileLoader.LoadNetworkFile(ServerConfigFile);
    }

    /// <summary>
    /// Wires every event this scene relies on, loads the stored settings, then chooses between an
    /// immediate restart run and the home flow, and spawns the character last.
    /// </summary>
    private void Start()
    {
        // Resumes GameTime so that a run starts with game time flowing even if it was paused when
        // this scene loaded.
        GameTime.Resume();

        _inputController.EventHandleTap += HandleTap;

        // Settings start from what the last downloaded config stored. Before any download, the
        // defaults are: ads off in the first session, a 3600-second gap between ads and one ad per
        // session.
        _alternativeStoreFlowEnabled = PlayerPrefs.GetInt(AlternativeStoreFlowEnabledSaveKey, 0) == 1;
        _disableAdsFirstSession = PlayerPrefs.GetInt(DisableAdsFirstSessionSaveKey, 1) == 1;
        _adsMinimumInterval = PlayerPrefs.GetFloat(AdsMinimumIntervalSaveKey, 3600);
        _adsPerSession = PlayerPrefs.GetInt(AdsPerSessionSaveKey, 1);
        _disableAdsFirstRun = PlayerPrefs.GetInt(DisableAdsFirstRunSaveKey, 0) == 1;
        _showAdsAfterRun = PlayerPrefs.GetInt(ShowAdsAfterRunSaveKey, 0);

        _crossPromoEnabled = PlayerPrefs.GetInt(CrossPromoEnabledSaveKey, 0) == 1;
        _dailyBonusEnabled = PlayerPrefs.GetInt(DailyBonusEnabledSaveKey, 0) == 1;
        // Group "a" until a config, or a failed download, assigns one through GetAbTestGroup.
        _abTestGroup = PlayerPrefs.GetString(AbTestGroupSaveKey, "a");

        _specialOfferItemUIController.EventOfferItemBought += OnSpecialPackBought;

        // The other-game button shows only on iPhone and only when cross promotion is on; the
        // special pack stays hidden until Update finds its window open.
        _gameStartUIController.EnableOtherGameButton(Application.platform == RuntimePlatform.IPhonePlayer && _crossPromoEnabled);
        _gameStartUIController.ShowSpecialPack(false);

        _movementController.EventLookBehind += OnLookBehind;
        _movementController.EventRunStart += OnRun;
        _movementController.EventIgnoreSideColision += OnIgnoreSideColision;
        _movementController.EventBackTolane += OnBackTolane;
        _movementController.EventIgnoreFrontColision += OnIgnoreFrontColision;
        _movementController.EventFrontCollision += OnFrontCollision;
        _movementController.EventCollectCoin += OnCollectCoin;
        _dailyEventsUIController.GotoStoreEvent += ShowStoreEvent;

        _highScoreUIController.TapContinueEvent += ContinueEndGameFromHighScore;

        // Camera reactions are wired only when the main camera carries a CharacterCamera.
        CharacterCamera characterCamera = Camera.main.GetComponent<CharacterCamera>();
        if (characterCamera != null)
        {
            _movementController.EventIgnoreSideColision += characterCamera.OnIgnoreSideColision;
            _movementController.EventBackTolane += characterCamera.OnBackTolane;
            _movementController.EventIgnoreFrontColision += characterCamera.OnIgnoreFrontColision;
            _movementController.EventFrontCollision += characterCamera.OnFrontCollision;
            _movementController.EventLookBehind += characterCamera.OnRunStart;
            _movementController.EventJump += characterCamera.OnJump;
            _movementController.EventLand += characterCamera.OnLand;
            _movementController.EventFalling += characterCamera.OnFalling;
            _movementController.EventLifeChanged += characterCamera.OnLifeChanged;
            _movementController.EventFlyStart += characterCamera.OnFlyStart;
            _movementController.EventFlyEnd += characterCamera.OnFlyEnd;
        }

        CharacterLight characterLight = FindObjectOfType(typeof(CharacterLight)) as CharacterLight;
        _movementController.EventRunStart += characterLight.OnRunStart;

        // Assigned, not added: the movement controller calls this single delegate to get the
        // position of a newly inserted empty chunk.
        _movementController.EventRetriveEmptyChunkPosition = OnRetriveEmptyChunk;

        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged += OnCoinsChanged;
            RunnerApp.Instance.PetsServerEnabled = PlayerPrefs.GetInt(PetsServerEnabledSaveKey, 1) == 1;
        }

        // Input stays off until the run-start event reaches OnRun.
        _movementController.DisableInput(true);

        _hudUIController.Init(_movementController.Lifes, _movementController.MaxLifes);
        _movementController.EventLifeChanged += _hudUIController.OnLifeChanged;
        _powerUpController.EventPowerUpTimeChange += _hudUIController.OnPowerUpTimeChange;
        _powerUpController.EventSingleUsePowerUpUsed += _hudUIController.OnSingleUsePowerUpUsed;
        _powerUpController.EventTimeBasedPowerUpEnded += _hudUIController.OnTimeBasedPowerUpEnded;
        _powerUpController.EventTimeBasedPowerUpUsed += _hudUIController.OnTimeBasedPowerUpUsed;
        _powerUpController.EventTimeBasedPowerUpUsed += MissionsController.Instance.OnUsedPowerUp;
        _hudUIController.NewhighScoreEvent += OnNewHighScore;

        _movementController.EventLifeChanged += _characterFollower.OnLifeChanged;
        _movementController.EventRunStart += _characterFollower.OnRunStart;
        _movementController.EventRevive += _characterFollower.OnRevive;
        _movementController.EventFlyStart += _characterFollower.OnFlyStart;
        _movementController.EventFlyEnd += _characterFollower.OnFlyEnd;

        _movementController.EventStrafeStart += _followerAnimationController.OnStrafeStart;
        _movementController.EventStrafeFinish += _followerAnimationController.OnStrafeFinish;
        _movementController.EventJump += _followerAnimationController.OnJump;
        _movementController.EventLand += _followerAnimationController.OnLand;
        _movementController.EventRunStart += _followerAnimationController.OnRunStart;
        _movementController.EventFalling += _followerAnimationController.OnFalling;
        _movementController.EventLifeChanged += _followerAnimationController.OnLifeChanged;
        _movementController.EventRevive += _followerAnimationController.OnRevive;

        _movementController.EventJump += MissionsController.Instance.OnPlayerJump;
        _movementController.EventStrafeStart += MissionsController.Instance.OnPlayerDodge;
        _movementController.EventThrowing += MissionsController.Instance.OnPlayerShoot;
        _movementController.EventSlideStart += MissionsController.Instance.OnPlayerSlide;
        _movementController.EventCollectCoin += MissionsController.Instance.OnCollectedCoin;
        _movementController.EventScore += MissionsController.Instance.OnScoreAdded;
        _movementController.EventPlayAgainChunkStart += OnPlayAgainChunkStart;

        _eggUIController.EventAllCollected += RespawnPet;

        _dailyBonusUIController.CollectedEvent += CollectedDailyBonus;

        DailyEventsManager.Instance.AllLettersCollected += AllLettersCollected;

        MissionsController.Instance.MissionCompleted += OnMissionComplete;
        MissionsController.Instance.MissionCompleted += _hudUIController.OnMissionComplete;
        MissionsController.Instance.MissionSetCompleted += _hudUIController.OnMissionSetComplete;
        if (NinjaAnalyticsManager.Instance != null)
        {
            MissionsController.Instance.MissionSetCompleted += NinjaAnalyticsManager.Instance.MissionSetCompleted;
        }
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.BoughtItem += OnStoreManagerBoughtItem;
        }

        _movementController.ScoreMultiplierChanged += _hudUIController.OnScoreMultiplierChanged;

        // Flying turns the level's flying mode on; landing turns it off and runs the three landing
        // steps below.
        _movementController.EventFlyStart += delegate
        {
            _levelController.FlyingMode = true;
        };
        _movementController.EventFlyEnd += delegate
        {
            _levelController.FlyingMode = false;
            
            // Inserting land zone to ease landing.
            _levelController.InsertLandZoneChunk();

            _hudUIController.FlashScreen(0.5f);

            // Clearing already collected coins. There is no coins that can be collected during this time.
            ClearCoins(_levelController.NextVisibleChunks());
        };

        // Shows the profile's score multiplier, or 1 when there is no RunnerApp.
        if (RunnerApp.Instance != null)
        {
            _hudUIController.OnScoreMultiplierChanged(RunnerApp.Instance.PlayerProfile.ScoreMultiplier, 1);
        }
        else
        {
            _hudUIController.OnScoreMultiplierChanged(1, 1);
        }

        _score = (int)_movementController.Score;

        // Home is the starting state; the restart branch below moves straight to Game.
        CurrentScreen = ScreenState.Home;

        if (SoundManager.Instance != null)
        {
            // Music starts quiet at 0.1 and is restored when the run starts, in OnLookBehind, or
            // at once on a restart.
            SoundManager.Instance.PlayBGM(VillageBG, 0.0f, true);
            SoundManager.Instance.SetBGMVolume(0.1f);
        }


        if (RunnerApp.Instance != null)
        {
            // A restart skips the home screen: the run begins at once, and the config download,
            // daily bonus, home offer and home interstitial are not triggered.
            if (RunnerApp.Instance.IsRestart())
            {
                SoundManager.Instance.RestoreBGMVolume();
                if (NinjaAnalyticsManager.Instance != null)
                {
                    NinjaAnalyticsManager.Instance.RunStart(true);
                }
                _movementController.StartMovement();
                CurrentScreen = ScreenState.Game;
            }
            else
            {
                DownloadServerConfigFile();
                // The daily bonus is checked now with the stored enabled flag, and again once the
                // config arrives; a second check on the same day changes nothing.
                CheckDailyBonus(DateToString(DateTime.Now));

                StartCoroutine(TapToStart());
                ShowHomeOffer();
                // Home interstitial after 1.6 s, still subject to CanShowAd.
                StartCoroutine(ShowInterstitial(InterstitialHome, 1.6f));
            }
        }
        else
        {
            // Without a RunnerApp, only tap-to-start is set up.
            StartCoroutine(TapToStart());
        }

        if (RunnerSocialManager.Instance != null)
        {
            RunnerSocialManager.Instance.EventAuthenticated += OnAuthenticated;
            RunnerSocialManager.Instance.EventScoreLoaded += OnEventScoreLoaded;
            // Authenticates when no attempt has been made yet or the user is already signed in;
            // otherwise the earlier failure is replayed through OnAuthenticated(false), which
            // shows the login button.
            if (!RunnerSocialManager.Instance.AuthenticationTried || RunnerSocialManager.Instance.IsAuthenticated())
            {
                RunnerSocialManager.Instance.Authenticate();
            }
            else
            {
                OnAuthenticated(false);
            }

        }

        // Spawns the character and pet and applies their abilities to the movement controller.
        SpawnCharacter();

        _offerDisplayed = false;
    }

    /// <summary>
    /// Hides the login button, starts authentication 0.1 s later, and schedules the login check at
    /// 5 s, which brings the button back if the user is still not signed in. Both calls go through
    /// Invoke by method name, so renaming AuthenticateSocial or the check method breaks them
    /// without a compile error.
    /// </summary>
    private void FacebookLogIn()
    {
        if (RunnerSocialManager.Instance != null)
        {
            _gameStartUIController.HideFBLoginButton();
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.UserSocialTryAuthenticate("Home");
            }
            Invoke("AuthenticateSocial", 0.1f);
            Invoke("CheckFacebookLoggedIn", 5.0f);   
        }
    }

    private void AuthenticateSocial()
    {
        Debug.Log("AuthenticateSocial");
        RunnerSocialManager.Instance.Authenticate();
    }

    /// <summary>
    /// Acts only when signed in; it restarts the pending login check at 2 s so that the settings
    /// and login button refresh after sign-out.
    /// </summary>
    private void FacebookLogOut()
    {
        if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated())
        {
            RunnerSocialManager.Instance.DeAuthenticate();
            _gameStartUIController.ShowFBLoginButton();
            _gameStartUIController.ShowProfileImage(false);
            CancelInvoke("CheckFacebookLoggedIn");
            Invoke("CheckFacebookLoggedIn", 2.0f);
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.UserSocialLogout();
            }
        }
    }

    /// <summary>
    /// Logs the attempt first, then opens the invite dialog only when signed in; in the callback, a
    /// count of 0 is logged as a cancel and any other count as that many invites.
    /// </summary>
    private void FacebookInvite()
    {
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.UserSocialTryInviteFriends("Home");
        }
        if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.IsAuthenticated())
        {
            RunnerSocialManager.Instance.ShowInviteFriends(invited => {
                if (invited == 0)
                {
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.UserSocialFriendsInviteCanceled("Home");
                    }
                }
                else
                {
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.UserSocialFriendsInvited(invited, "Home");
                    }
                }
            });
        }
    }

    private IEnumerator ShowOfferItem(OfferItemData offerItem, float delay)
    {
        yield return new WaitForSeconds(delay);
        _offerItemUIController.Show(offerItem);
    }

    /// <summary>
    /// Waits first, then shows the cached interstitial only if CanShowAd agrees, recording the time
    /// and the per-session count that CanShowAd checks next time. Caching runs after every attempt,
    /// shown or not, so the location is refilled. Without a RunnerApp nothing happens.
    /// </summary>
    private IEnumerator ShowInterstitial(string location, float delay)
    {
        if (RunnerApp.Instance != null)
        {
            yield return new WaitForSeconds(delay);
            if (CanShowAd())
            {
                if (Interstitial.HasCachedInterstitial(location))
                {
                    RunnerApp.Instance.LastAdDisplayedTime = DateTime.Now;
                    RunnerApp.Instance.DisplayedAdsThisSession += 1;
                    Interstitial.ShowInterstitial(location);
                }
            }
            Interstitial.CacheInterstitial(location);
        }
    }

    private void PreCacheInterstitial(string location)
    {
        Interstitial.CacheInterstitial(location);
    }

    /// <summary>
    /// Compares today with the stored last date in whole days. Example: stored day D, today D+1
    /// gives Days 1, so a count of 2 is raised to 3, today is stored, and the bonus opens for day
    /// 2, the value read before the raise. Two or more days later, the count resets to 0 and today
    /// is stored without a bonus. The same day, or an earlier clock, changes nothing, so repeated
    /// calls on one day are harmless.
    /// </summary>
    private void CheckDailyBonus(string date)
    {
        if (!_dailyBonusEnabled)
        {
            return;
        }

        // Parsing and re-formatting with "d" drops the time part that DateToString added, so both
        // dates below are midnight values and Days counts calendar days.
        date = StringToDate(date).ToString("d", CultureInfo.InvariantCulture);

        // The very first check only stores today, so no bonus is given on the first day.
        if (!PlayerPrefs.HasKey(LastDateTimeStringSaveKey))
        {
            PlayerPrefs.SetString(LastDateTimeStringSaveKey, date);
            PlayerPrefs.Save();
        }

        DateTime currentDate = StringToDate(date);
        DateTime lastDate = StringToDate(PlayerPrefs.GetString(LastDateTimeStringSaveKey));
        TimeSpan timeSpan = currentDate - lastDate;

        if (timeSpan.Days == 1)
        {
            // Daily bonus, dude!
            int dayCount = PlayerPrefs.GetInt(DailyBonusDayCountSaveKey, 0);

            PlayerPrefs.SetInt(DailyBonusDayCountSaveKey, dayCount + 1);
            PlayerPrefs.SetString(LastDateTimeStringSaveKey, date);
            PlayerPrefs.Save();

            StartCoroutine(OpenDailyBonus(dayCount));
        }
        else if (timeSpan.Days > 0)
        {
            // Reset bonus cycle
            PlayerPrefs.SetString(LastDateTimeStringSaveKey, date);
            PlayerPrefs.SetInt(DailyBonusDayCountSaveKey, 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Refreshes the coin indicators on the end and pause screens after the bonus is collected.
    /// </summary>
    private void CollectedDailyBonus(StoreItemData itemData)
    {
        _endGameUIController.UpdateCurrencyIndicator();
        _pauseUIController.UpdateCurrencyIndicator();
    }

    /// <summary>
    /// Stores the bought flag for later sessions and hides the pack for this session at once.
    /// </summary>
    private void OnSpecialPackBought(StoreItemData itemData)
    {
        PlayerPrefs.SetInt(DefaultNotifications.SpecialPackBoughtSaveKey, 1);
        _canDisplaySpecialPack = false;
    }

    /// <summary>
    /// Computes the pack window from the first session's end time: it opens specialPackStartAfter ×
    /// Hour2seg seconds later and lasts specialPackDuration × Hour2seg seconds more. With the
    /// defaults 24 and 48, start = end time + 24 × Hour2seg and end = start + 48 × Hour2seg.
    /// </summary>
    private void InitSpecialPackSettings()
    {
        bool specialPackEnabled = PlayerPrefs.GetInt(DefaultNotifications.SpecialPackEnabledSaveKey, 0) == 1;
        bool specialPackWasNotBoughtBefore = PlayerPrefs.GetInt(DefaultNotifications.SpecialPackBoughtSaveKey, 0) == 0;
        _canDisplaySpecialPack = specialPackEnabled && specialPackWasNotBoughtBefore;
        _canDisplaySpecialPack = _canDisplaySpecialPack && PlayerPrefs.HasKey(DefaultNotifications.SpecialPackFirstSessionEndTimeSaveKey);
        if (_canDisplaySpecialPack)
        {
            int specialPackStartAfter = PlayerPrefs.GetInt(DefaultNotifications.SpecialPackStartAfterSaveKey, 24);
            int specialPackDuration = PlayerPrefs.GetInt(DefaultNotifications.SpecialPackDurationSaveKey, 48);
            DateTime firstEndTime = StringToDate(PlayerPrefs.GetString(DefaultNotifications.SpecialPackFirstSessionEndTimeSaveKey));
            DateTime initial = firstEndTime.AddSeconds(specialPackStartAfter * DefaultNotifications.Hour2seg);
            _specialPackInitialTime = initial;
            _specialPackEndTime = initial.AddSeconds(specialPackDuration * DefaultNotifications.Hour2seg);
        }
    }

    /// <summary>
    /// Returns true with the time left only inside the window, both ends included; otherwise it
    /// returns false with zero.
    /// </summary>
    private bool SpecialPackRemainingTime(out TimeSpan timeSpan)
    {
        timeSpan = TimeSpan.Zero;
        if (_canDisplaySpecialPack)
        {
            if (DateTime.Now >= _specialPackInitialTime && DateTime.Now <= _specialPackEndTime)
            {
                timeSpan = _specialPackEndTime - DateTime.Now;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes the "d" and "T" parts joined by a space; StringToDate reads that form back.
    /// </summary>
    private string DateToString(DateTime date)
    {
        // Both directions use the invariant culture, so a change of the device culture reads a
        // stored string the same.
        string str = date.ToString("d", CultureInfo.InvariantCulture);
        str += " " + date.ToString("T", CultureInfo.InvariantCulture);
        return str;
    }

    /// <summary>
    /// Parses with the invariant culture; a string it cannot read throws.
    /// </summary>
    private DateTime StringToDate(string date)
    {
        return DateTime.Parse(date, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Opens after 2 s. PauseGame has an effect only during a run, so on the home screen the popup
    /// opens without pausing.
    /// </summary>
    private IEnumerator OpenDailyBonus(int day)
    {
        yield return new WaitForSeconds(2.0f);

        PauseGame();
        _dailyBonusUIController.Show(day);
    }

    /// <summary>
    /// Copies the downloaded JSON into fields and PlayerPrefs. Every setting below sits inside the
    /// branch that needs rateItMessageMaxBuild in the config and build info in RunnerApp, so a
    /// config without that key changes nothing and the stored values stay. The final Save writes
    /// them together.
    /// </summary>
    private void OnRateConfigFileLoaded(bool sucess, string result, string date)
    {
        if (!sucess)
        {
            // A failed download still settles the A/B group, with no forced group and a 0.5
            // chance; a draw happens only if none was made before.
            _abTestGroup = GetAbTestGroup(_abTestGroup, "?", "0.5");
            PlayerPrefs.SetString(AbTestGroupSaveKey, _abTestGroup);
            PlayerPrefs.Save();

            // The special pack window is computed from whatever settings were stored earlier.
            InitSpecialPackSettings();


            // Even if the server file is not loaded we want to keep the ab test group again if we don't have configured in the prefs yet
            return;
        }

        // Try getting the correct language to display the rate it message
        string language = Localization.instance.currentLanguage;


        // Parsed into nested dictionaries; the casts below expect nested tables for the text and
        // URL entries.
        Dictionary<string, object> serverRateItConfig = result.dictionaryFromJson();

        // Get RateIt message. Even if this config is not available, the ordinary rateme message is still available
        object rateItMaxBuild;
        if (serverRateItConfig != null && serverRateItConfig.TryGetValue("rateItMessageMaxBuild", out rateItMaxBuild) &&
            RunnerApp.Instance != null && RunnerApp.HasBuildInfo)
        {
            // See if current build is old enough to use the custom rateit message for it
            int build = Int32.Parse(RunnerApp.BuildNumber);
            int maxBuildForRateItMessage = Int32.Parse(rateItMaxBuild.ToString());
            if (build <= maxBuildForRateItMessage)
            {
                if (serverRateItConfig.ContainsKey("rateItMessage"))
                {
                    // Language fallback for the message: the current language, then "English",
                    // then "en".
                    if (!((Dictionary<string, object>)(serverRateItConfig["rateItMessage"])).ContainsKey(language))
                    {
                        language = "English";
                        if (!((Dictionary<string, object>)(serverRateItConfig["rateItMessage"])).ContainsKey(language))
                        {
                            language = "en";
                        }
                    }
                    string rateItMessage = (string)((Dictionary<string, object>)(serverRateItConfig["rateItMessage"]))[language];
                    PlayerPrefs.SetString("rateAppServerMessage", rateItMessage);
                }
            }
            bool rateItTwoPopups = ExtractDictionaryBool(serverRateItConfig, "rateItTwoPopups", false);
            PlayerPrefs.SetInt(RateItTwoPopupsSaveKey, rateItTwoPopups ? 1 : 0);

            string rateItConfigId = ExtractDictionaryString(serverRateItConfig, "rateItConfigId", "000");
            PlayerPrefs.SetString(RateItConfigIdSaveKey, rateItConfigId);

            if (serverRateItConfig.ContainsKey("rateItTitle"))
            {
                // The title and button texts below fall back from the language as the message
                // does, also when rateItMessage was absent or the build too new.
                string rateItTitle = ServerText(serverRateItConfig, "rateItTitle", language);
                PlayerPrefs.SetString("rateAppServerTitle", rateItTitle);
            }

            if (serverRateItConfig.ContainsKey("rateItButtonYes"))
            {
                string rateItButtonYes = ServerText(serverRateItConfig, "rateItButtonYes", language);
                PlayerPrefs.SetString("rateAppServerButtonYes", rateItButtonYes);
            }

            if (serverRateItConfig.ContainsKey("rateItButtonNo"))
            {
                string rateItButtonNo = ServerText(serverRateItConfig, "rateItButtonNo", language);
                PlayerPrefs.SetString("rateAppServerButtonNo", rateItButtonNo);
            }

            if (serverRateItConfig.ContainsKey("likeGameTitle"))
            {
                string likeGameTitle = ServerText(serverRateItConfig, "likeGameTitle", language);
                PlayerPrefs.SetString("likeAppServerTitle", likeGameTitle);
            }

            if (serverRateItConfig.ContainsKey("likeGameMessage"))
            {
                string likeGameMessage = ServerText(serverRateItConfig, "likeGameMessage", language);
                PlayerPrefs.SetString("likeAppServerMessage", likeGameMessage);
            }

            if (serverRateItConfig.ContainsKey("likeGameButtonYes"))
            {
                string likeGameButtonYes = ServerText(serverRateItConfig, "likeGameButtonYes", language);
                PlayerPrefs.SetString("likeAppServerButtonYes", likeGameButtonYes);
            }

            if (serverRateItConfig.ContainsKey("likeGameButtonNo"))
            {
                string likeGameButtonNo = ServerText(serverRateItConfig, "likeGameButtonNo", language);
                PlayerPrefs.SetString("likeAppServerButtonNo", likeGameButtonNo);
            }

            // Picks the first table key, in the dictionary's enumeration order, that occurs in the
            // operating-system string; if none matches, the "default" entry is stored.
            if (serverRateItConfig.ContainsKey("rateItUrl") && !string.IsNullOrEmpty(SystemInfo.operatingSystem))
            {
                string os = SystemInfo.operatingSystem;
                bool urlFound = false;
                foreach (KeyValuePair<string, object> kvp in ((Dictionary<string, object>)(serverRateItConfig["rateItUrl"])))
                {
                    if (os.Contains(kvp.Key))
                    {
                        PlayerPrefs.SetString("rateAppServerUrl", (string)kvp.Value);
                        urlFound = true;
                        break;
                    }
                }
                if (!urlFound)
                {
                    string defaultUrl = (string)((Dictionary<string, object>)(serverRateItConfig["rateItUrl"]))["default"];
                    PlayerPrefs.SetString("rateAppServerUrl", defaultUrl);
                }
            }

            // Same matching as the rate URL, for the other-game link that MultiplayerMode opens.
            if (serverRateItConfig.ContainsKey("otherGameModeAppUrl") && !string.IsNullOrEmpty(SystemInfo.operatingSystem))
            {
                string os = SystemInfo.operatingSystem;
                bool urlFound = false;
                foreach (KeyValuePair<string, object> kvp in ((Dictionary<string, object>)(serverRateItConfig["otherGameModeAppUrl"])))
                {
                    if (os.Contains(kvp.Key))
                    {
                        PlayerPrefs.SetString("otherGameModeAppUrl", (string)kvp.Value);
                        urlFound = true;
                        break;
                    }
                }
                if (!urlFound)
                {
                    string defaultUrl = (string)((Dictionary<string, object>)(serverRateItConfig["otherGameModeAppUrl"]))["default"];
                    PlayerPrefs.SetString("otherGameModeAppUrl", defaultUrl);
                }
            }



            // From here on, each value replaces both the field and its stored copy; an absent key
            // writes the default back, so a key removed from the config resets that setting.
            _crossPromoEnabled = ExtractDictionaryBool(serverRateItConfig, "crossPromoEnabled", false);
            PlayerPrefs.SetInt(CrossPromoEnabledSaveKey, _crossPromoEnabled ? 1 : 0);

            _dailyBonusEnabled = ExtractDictionaryBool(serverRateItConfig, "dailyBonusEnabled", false);
            PlayerPrefs.SetInt(DailyBonusEnabledSaveKey, _dailyBonusEnabled ? 1 : 0);

            _alternativeStoreFlowEnabled = ExtractDictionaryBool(serverRateItConfig, "alternativeStoreFlow", false);
            PlayerPrefs.SetInt(AlternativeStoreFlowEnabledSaveKey, _alternativeStoreFlowEnabled ? 1 : 0);

            // Ads default to off in the first session and in the first run when the config omits
            // these keys.
            _disableAdsFirstSession = ExtractDictionaryBool(serverRateItConfig, "disableAdsFirstSession", true);
            PlayerPrefs.SetInt(DisableAdsFirstSessionSaveKey, _disableAdsFirstSession ? 1 : 0);

            // Interval in seconds; CanShowAd adds 30 to it.
            _adsMinimumInterval = ExtractDictionaryFloat(serverRateItConfig, "adsMinimumInterval", 3600);
            PlayerPrefs.SetFloat(AdsMinimumIntervalSaveKey, _adsMinimumInterval);

            _adsPerSession = ExtractDictionaryInt(serverRateItConfig, "adsPerSession", 1);
            PlayerPrefs.SetInt(AdsPerSessionSaveKey, _adsPerSession);

            _disableAdsFirstRun = ExtractDictionaryBool(serverRateItConfig, "disableAdsFirstRun", true);
            PlayerPrefs.SetInt(DisableAdsFirstRunSaveKey, _disableAdsFirstRun ? 1 : 0);

            _showAdsAfterRun = ExtractDictionaryInt(serverRateItConfig, "showAdsAfterRun", 0);
            PlayerPrefs.SetInt(ShowAdsAfterRunSaveKey, _showAdsAfterRun);

            float iAdTimeOutSeconds = ExtractDictionaryFloat(serverRateItConfig, "iadsTimeOutSeconds", 6);
            PlayerPrefs.SetFloat(AdController.IAdTimeOutSecondsSaveKey, iAdTimeOutSeconds);

            string adMobAppId = ExtractDictionaryString(serverRateItConfig, "adMobAppId", string.Empty);
            PlayerPrefs.SetString(AdController.AdMobAppIdSaveKey, adMobAppId);

            int adMobBannerCount = ExtractDictionaryInt(serverRateItConfig, "adMobBannerCount", 1);
            PlayerPrefs.SetInt(AdController.AdMobBannerCountSaveKey, adMobBannerCount);

            int rateItRunsCount = ExtractDictionaryInt(serverRateItConfig, "rateItRunsCount", _rateMeRunsCount);
            PlayerPrefs.SetInt(RateMeRunsSaveKey, rateItRunsCount);

            int socialLoginPrizeCount = ExtractDictionaryInt(serverRateItConfig, "socialLoginPrize", _socialLoginPrize);
            PlayerPrefs.SetInt(SocialLoginPrizeSaveKey, socialLoginPrizeCount);

            string inMobiAppId = ExtractDictionaryString(serverRateItConfig, "inMobiAppId", string.Empty);
            PlayerPrefs.SetString(RunnerApp.InMobiAppIdSaveKey, inMobiAppId);

            // Comma-separated provider order, split and handed to Interstitial.SetPriority.
            string interstitialPriority = ExtractDictionaryString(serverRateItConfig, "interstitialPriority", "Heyzap,InMobi,ChartBoost");
            PlayerPrefs.SetString(RunnerApp.InterstitialPrioritySaveKey, interstitialPriority);
            Interstitial.SetPriority(interstitialPriority.Split(','));

            bool biggerCurrencyEnabled = ExtractDictionaryBool(serverRateItConfig, "biggerCurrencyPackEnabled", false);
            PlayerPrefs.SetInt(BiggerCurrencyEnabledSaveKey, biggerCurrencyEnabled ? 1 : 0);

            bool petsEnabled = ExtractDictionaryBool(serverRateItConfig, "petsEnabled", true);
            RunnerApp.Instance.PetsServerEnabled = petsEnabled;
            PlayerPrefs.SetInt(PetsServerEnabledSaveKey, petsEnabled ? 1 : 0);

            bool freeCoinsEnabled = ExtractDictionaryBool(serverRateItConfig, "freeCoinsEnabled", false);
            RunnerApp.Instance.FreeCoinsServerEnabled = freeCoinsEnabled;
            PlayerPrefs.SetInt(FreeCoinsSaveKey, freeCoinsEnabled ? 1 : 0);

            // Ab Test
            string forcedGroup = ExtractDictionaryString(serverRateItConfig, "abTestGroup", "?");
            // A forced group of "a" or "b" in the config overrides the stored one; any other value
            // keeps the stored group or draws one.
            string groupChance = ExtractDictionaryString(serverRateItConfig, "abTestGroupChance", "0.5");
            _abTestGroup = GetAbTestGroup(_abTestGroup, forcedGroup, groupChance);
            PlayerPrefs.SetString(AbTestGroupSaveKey, _abTestGroup);

            // Special pack bought
            bool specialPackEnabled = ExtractDictionaryBool(serverRateItConfig, "specialPackEnabled", false);
            PlayerPrefs.SetInt(DefaultNotifications.SpecialPackEnabledSaveKey, specialPackEnabled ? 1 : 0);

            // Start delay and length of the special pack, multiplied by Hour2seg in
            // InitSpecialPackSettings.
            int specialPackStartAfter = ExtractDictionaryInt(serverRateItConfig, "specialPackStartAfter", 24);
            PlayerPrefs.SetInt(DefaultNotifications.SpecialPackStartAfterSaveKey, specialPackStartAfter);

            int specialPackDuration = ExtractDictionaryInt(serverRateItConfig, "specialPackDuration", 48);
            PlayerPrefs.SetInt(DefaultNotifications.SpecialPackDurationSaveKey, specialPackDuration);

            // Bonus round
            bool bonusRoundEnabled = ExtractDictionaryBool(serverRateItConfig, "bonusRoundEnabled", false);
            PlayerPrefs.SetInt(BonusRoundEnabledSaveKey, bonusRoundEnabled ? 1 : 0);

            // Kept as text; CheckShowBonusRound splits it at commas.
            string bonusRoundRuns = ExtractDictionaryString(serverRateItConfig, "bonusRoundRuns", "5,20,50");
            PlayerPrefs.SetString(BonusRoundRunsSaveKey, bonusRoundRuns);

            // Local notifications
            string localNotificationDays =
                ExtractDictionaryString(serverRateItConfig, "localNotificationsDays", DefaultNotifications.LocalNotificationsDays);
            PlayerPrefs.SetString(DefaultNotifications.LocalNotificationsDaysSaveKey, localNotificationDays);

            // Recomputed and rechecked here because the flags just changed; a daily bonus that has
            // just been enabled opens on this call.
            InitSpecialPackSettings();

            CheckDailyBonus(DateToString(DateTime.Now));

            // This chance is stored only on RunnerApp, not in PlayerPrefs.
            float mysteryBoxChance = ExtractDictionaryFloat(serverRateItConfig, "mysteryBoxChance", 0.15f);
            RunnerApp.Instance.MysteryBoxChance = mysteryBoxChance;


            // Daily events are handed to the manager and applied at once; ApplyDailyEventsAbility
            // has its own conditions for showing them.
            object dailyEventObject;
            if (serverRateItConfig != null && serverRateItConfig.TryGetValue("dailyEvents", out dailyEventObject))
            {
                DailyEventsManager.Instance.DailyEventDictionary = dailyEventObject as Dictionary<string, object>;
                ApplyDailyEventsAbility(DailyEventsManager.Instance.DailyEventDictionary);
            }

            PlayerPrefs.Save();
        }
    }

    // The text of the table in the language, else in "English", else in "en".
    private string ServerText(Dictionary<string, object> config, string key, string language)
    {
        Dictionary<string, object> texts = (Dictionary<string, object>)config[key];
        if (!texts.ContainsKey(language))
        {
            language = texts.ContainsKey("English") ? "English" : "en";
        }
        return (string)texts[language];
    }

    /// <summary>
    /// A forced "a" or "b" always wins. Otherwise a draw happens only once per install: with no
    /// stored chance, the chance is saved and Random.value decides; for example, with a chance of
    /// 0.5 a value of 0.7 gives "b" and 0.3 gives "a", and analytics is told the group. Once the
    /// chance key exists, the current group is returned unchanged.
    /// </summary>
    private string GetAbTestGroup(string currentGroup, string forcedGroup, string groupChance)
    {
        string newGroup = currentGroup;
        if (forcedGroup == "a")
        {
            newGroup = "a";
        }
        else if (forcedGroup == "b")
        {
            newGroup = "b";
        }
        else if (!PlayerPrefs.HasKey(AbTestChanceSaveKey))
        {
            PlayerPrefs.SetString(AbTestChanceSaveKey, groupChance);

            if (UnityEngine.Random.value > float.Parse(groupChance, CultureInfo.InvariantCulture))
            {
                newGroup = "b";
            }
            else
            {
                newGroup = "a";
            }

            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.ABTestGroup(newGroup);
            }
        }

        return newGroup;
    }

    /// <summary>
    /// Each Extract helper returns the default when the table is null or lacks the key; a present
    /// value is parsed from its ToString form and throws if it does not parse. JSON true becomes
    /// "True", which bool.Parse accepts.
    /// </summary>
    private bool ExtractDictionaryBool(Dictionary<string, object> dictionary, string key, bool defaulValue)
    {
        var result = defaulValue;
        object value;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            result = bool.Parse(value.ToString());
        }
        return result;
    }

    private float ExtractDictionaryFloat(Dictionary<string, object> dictionary, string key, float defaulValue)
    {
        var result = defaulValue;
        object value;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            result = float.Parse(value.ToString());
        }
        return result;
    }

    private int ExtractDictionaryInt(Dictionary<string, object> dictionary, string key, int defaulValue)
    {
        var result = defaulValue;
        object value;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            result = int.Parse(value.ToString());
        }
        return result;
    }

    /// <summary>
    /// Strings go through Convert.ToString with the invariant culture, so a number in the config
    /// also comes back as text.
    /// </summary>
    private string ExtractDictionaryString(Dictionary<string, object> dictionary, string key, string defaulValue)
    {
        var result = defaulValue;
        object value;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            result = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        return result;
    }

    private void OnStoreManagerBoughtItem(StoreItemData itemData)
    {
        MissionsController.Instance.OnBoughtItem(itemData);
    }

    private void AllLettersCollected()
    {
        _hudUIController.ShowAllLettersCollected();
    }

    /// <summary>
    /// Taps are ignored for 1.5 s; then the start UI appears with the current login prize, and
    /// HandleTap may start the run.
    /// </summary>
    private IEnumerator TapToStart()
    {
        yield return new WaitForSeconds(1.5f);
        _canStart = true;
        _gameStartUIController.Init(GetSocialLoginPrize());
        _gameStartUIController.gameObject.SetActive(true);
    }

    /// <summary>
    /// The server-supplied prize if one is stored, else _socialLoginPrize.
    /// </summary>
    private int GetSocialLoginPrize()
    {
        return PlayerPrefs.GetInt(SocialLoginPrizeSaveKey, _socialLoginPrize);
    }

    /// <summary>
    /// Acts once per run: the Game check drops later collision events after ShowReviveWindow has
    /// moved the state to Revive. It stores and reports a better score, saves, fades the music out,
    /// stops this object's coroutines, hides the HUD and pause screens, sends the results to
    /// analytics and hands over to the revive window.
    /// </summary>
    private void EndGame(int remaningLifes)
    {
        if (CurrentScreen != ScreenState.Game)
        {
            return;
        }

        if (RunnerApp.Instance != null)
        {
            // The best score only grows; the social report is sent only on a new best.
            if (_score > RunnerApp.Instance.PlayerProfile.Score)
            {
                RunnerApp.Instance.PlayerProfile.Score = Mathf.Max(RunnerApp.Instance.PlayerProfile.Score, _score);

                if (RunnerSocialManager.Instance != null)
                {
                    RunnerSocialManager.Instance.ReportScore();
                }
            }

            RunnerApp.Instance.SaveGame();
        }
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.StopBGM(2);
        }

        // Also cancels any pending interstitial, offer, daily-bonus, SetActiveDelay and unpause
        // coroutines started by this object.
        StopAllCoroutines();

        _hudUIController.gameObject.SetActive(false);
        _pauseUIController.gameObject.SetActive(false);

        if (NinjaAnalyticsManager.Instance != null)
        {
            if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() != null)
            {
                NinjaAnalyticsManager.Instance.GameResults(remaningLifes, _coins, _score, _levelController.CurrentChunkId, RunnerApp.Instance.PlayerProfile.GetEquippedPet().Name, RunnerApp.Instance.PlayerProfile.GetTotalUniquePets(), RunnerApp.Instance.PlayerProfile.GetMaxTierPet());

            }
            else
            {
                NinjaAnalyticsManager.Instance.GameResults(remaningLifes, _coins, _score, _levelController.CurrentChunkId);
            }
        }

        ShowReviveWindow();
    }

    /// <summary>
    /// Switches to Revive at once, so that EndGame cannot run twice, and opens the window 2 s
    /// later.
    /// </summary>
    private void ShowReviveWindow()
    {
        if (CurrentScreen == ScreenState.Game)
        {
            CurrentScreen = ScreenState.Revive;
            StartCoroutine(ShowReviveWindowCoroutine(2.0f));
        }
    }

    private void ContinueEndGameFromHighScore()
    {
        ShowEndGameLogic();
    }

    /// <summary>
    /// Reached when the revive is declined. A new best score routes through the high-score screen,
    /// whose continue event calls ContinueEndGameFromHighScore; otherwise the result flow starts
    /// directly.
    /// </summary>
    private void ContinueEndGame()
    {
        if (_showNewHighScore)
        {
            _highScoreUIController.Show();
        }
        else
        {
            ShowEndGameLogic();
        }
    }

    /// <summary>
    /// When mystery boxes were collected, ads wait until OnAllCollected; otherwise the banner comes
    /// at 0.4 s and the interstitial at 0.6 s. The result-screen coroutine fires at 0.3 s, before
    /// both, so the run counter and _offerDisplayed that CanShowAd reads are already updated when
    /// the interstitial is checked.
    /// </summary>
    private void ShowEndGameLogic()
    {
        if (_movementController.CollectedMisteryBoxes > 0)
        {
            StartCoroutine(ShowEndGameMisteryBoxScreen(0.2f));
        }
        else
        {
            StartCoroutine(ShowAdsCoroutine(0.4f));
            StartCoroutine(ShowInterstitial(InterstitialEndgame, 0.6f));
        }
        CurrentScreen = ScreenState.Result;
        StartCoroutine(ShowEndGameScreen(0.3f));
    }

    /// <summary>
    /// The banner is shown only to users without an in-app purchase.
    /// </summary>
    private IEnumerator ShowAdsCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!RunnerApp.Instance.UserPurchasedIAP())
        {
            _AdController.ShowBanner();
        }
    }

    private void OnNewHighScore()
    {
        _showNewHighScore = true;
    }

    private void OnPlayAgainChunkStart()
    {
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.TutorialRetry(_score, _levelController.CurrentChunkId);
        }
        _tutorialController.ShowTryAgainMessage();
    }

    /// <summary>
    /// Applies SetActive after 0.1 s; Pause uses it for the HUD and pause screens.
    /// </summary>
    private void SetActiveDelay(GameObject gameObject, bool active)
    {
        StartCoroutine(SetActiveDelayCoroutine(gameObject, active));
    }

    private IEnumerator SetActiveDelayCoroutine(GameObject gameObject, bool active)
    {
        yield return new WaitForSeconds(0.1f);
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Subscribes the one-shot OnAllCollected before showing the boxes, and passes on RunnerApp's
    /// force-pet flag.
    /// </summary>
    private IEnumerator ShowEndGameMisteryBoxScreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        _misteryBoxUIController.EventAllCollected += OnAllCollected;
        _misteryBoxUIController.Show(_movementController.CollectedMisteryBoxes, RunnerApp.Instance.ForceCollectPetInMysteryBox);
    }

    /// <summary>
    /// Removes itself from the egg event so it runs once, then reopens the box screen and hides the
    /// banner.
    /// </summary>
    private void ResumeMysteryBox()
    {
        _eggUIController.EventAllCollected -= ResumeMysteryBox;
        _misteryBoxUIController.Show();
        _AdController.HideBanner();

    }

    /// <summary>
    /// One-shot: it unsubscribes, refreshes the coin indicator for the box rewards, then runs the
    /// ads that ShowEndGameLogic held back.
    /// </summary>
    private void OnAllCollected()
    {
        _misteryBoxUIController.EventAllCollected -= OnAllCollected;
        _endGameUIController.UpdateCurrencyIndicator();
        StartCoroutine(ShowInterstitial(InterstitialEndgame, 0.6f));
        StartCoroutine(ShowAdsCoroutine(0.4f));

    }

    /// <summary>
    /// Detaches OnRevive and OnReviveContinue from both windows before attaching them to the chosen
    /// one, so the handlers never fire twice, or from the unused window, even though this runs on
    /// every revive. Group "b" gets the timed window; "a" and any other value get the default one.
    /// </summary>
    private void SetupReviveAbTest(string group)
    {
        _reviveDefaultUIController.EventRevive -= OnRevive;
        _reviveDefaultUIController.EventReviveContinue -= OnReviveContinue;
        _reviveTimedUIController.EventRevive -= OnRevive;
        _reviveTimedUIController.EventReviveContinue -= OnReviveContinue;

        switch (group)
        {
            case "a":
                _reviveUIController = _reviveDefaultUIController;
                break;
            case "b":
                _reviveUIController = _reviveTimedUIController;
                break;
            default:
                _reviveUIController = _reviveDefaultUIController;
                break;
        }

        _reviveUIController.EventRevive += OnRevive;
        _reviveUIController.EventReviveContinue += OnReviveContinue;
    }

    /// <summary>
    /// Free revives from the pet enable the window's free option.
    /// </summary>
    private IEnumerator ShowReviveWindowCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        SetupReviveAbTest(_abTestGroup);
        _reviveUIController.Show(_freeRevivesAmount > 0);
    }

    /// <summary>
    /// Only the first launch builds a schedule; later launches keep the stored due run.
    /// </summary>
    private void InitOfferCounter()
    {
        if (!PlayerPrefs.HasKey(NextOfferSaveKey))
        {
            SetupNextOffer();
        }
    }

    /// <summary>
    /// The due run is the current run count plus the next gap. Example: table {3, 5}, 10 runs and
    /// index 0 give the next offer at run 13 and index 1; the following gap is 5, and once past the
    /// table end every gap is 20.
    /// </summary>
    private void SetupNextOffer()
    {
        int runsCount = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        int offerFrequencyIndex = PlayerPrefs.GetInt(OfferFrequencyIndexSaveKey, 0);
        if (offerFrequencyIndex < _offerFrequencyTable.Length)
        {
            PlayerPrefs.SetInt(NextOfferSaveKey, runsCount + _offerFrequencyTable[offerFrequencyIndex]);
            PlayerPrefs.SetInt(OfferFrequencyIndexSaveKey, offerFrequencyIndex + 1);
        }
        else
        {
            PlayerPrefs.SetInt(NextOfferSaveKey, runsCount + 20);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the next offer item when the run count has reached the due run, else null. When an
    /// offer is due, it reschedules first, then takes items in turn: stored index i gives item i
    /// and stores i + 1, and an index past the last item wraps to 0.
    /// </summary>
    private OfferItemData CheckShowOffer()
    {
        int runsCount = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        int nextOfferRun = PlayerPrefs.GetInt(NextOfferSaveKey, 0);
        bool itsTime = runsCount >= nextOfferRun;
        if (itsTime)
        {
            SetupNextOffer();
            int offerItemIndex = PlayerPrefs.GetInt(OfferItemIndexSaveKey, 0);
            if (offerItemIndex > _offerItens.Length - 1)
            {
                offerItemIndex = 0;
            }
            PlayerPrefs.SetInt(OfferItemIndexSaveKey, offerItemIndex + 1);
            PlayerPrefs.Save();
            return _offerItens[offerItemIndex];
        }
        return null;
    }

    /// <summary>
    /// Shows the single-time home offer once per install, 1 s after start; the flag is saved before
    /// the coroutine starts.
    /// </summary>
    private void ShowHomeOffer()
    {
        bool alreadyDisplayedOffer = PlayerPrefs.GetInt(HomeOfferSaveKey, 0) == 1;
        if (!alreadyDisplayedOffer)
        {
            PlayerPrefs.SetInt(HomeOfferSaveKey, 1);
            PlayerPrefs.Save();
            StartCoroutine(ShowOfferItem(_singleTimeHomeOfferItem, 1.0f));
        }
    }
    /// <summary>
    /// Passed as the continue-button flag to the end screen and to the store; it returns true.
    /// </summary>
    private bool ShowEndgameContinueButton()
    {
        return true;
    }
    /// <summary>
    /// Counts the finished run, then chooses what overlays the result screen. The rate prompt
    /// appears only when the new count equals the threshold exactly and the user has not answered
    /// it: with a threshold of 3, going from 2 to 3 runs prompts, going from 3 to 4 does not.
    /// Otherwise a due offer shows 0.6 s later. Init gets a 0.6 delay when something overlays the
    /// screen, 0 otherwise.
    /// </summary>
    private IEnumerator ShowEndGameScreen(float delay)
    {
        yield return new WaitForSeconds(delay);

        int runs = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        bool rated = PlayerPrefs.GetInt(RateMeSaveKey, 0) == 1;
        int rateMeRunsCount = PlayerPrefs.GetInt(RateMeRunsSaveKey, _rateMeRunsCount);
        // The pre-increment means the new count is both stored and compared.
        PlayerPrefs.SetInt(RunsCountSaveKey, ++runs);
        PlayerPrefs.Save();
        bool showRate = !rated && runs == rateMeRunsCount;
        _offerDisplayed = false;
        if (showRate)
        {
            _endGameUIController.Init(_score, _coins, 0.6f, _missionCompleted, ShowEndgameContinueButton());
        }
        else
        {
            OfferItemData offerItem = CheckShowOffer();
            if (offerItem != null)
            {
                _offerDisplayed = true;
                _endGameUIController.Init(_score, _coins, 0.6f, _missionCompleted, ShowEndgameContinueButton());
                StartCoroutine(ShowOfferItem(offerItem, 0.6f));
            }
            else
            {
                _endGameUIController.Init(_score, _coins, 0f, _missionCompleted, ShowEndgameContinueButton());
            }
        }

        _endGameUIController.gameObject.SetActive(true);
        // Cleared after being handed to the end screen, so the next run starts without a
        // completed-mission flag.
        _missionCompleted = false;
        if (showRate)
        {
            yield return new WaitForSeconds(0.4f);

            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.ShowReviewPopup();
            }

            // With two popups configured, a like question comes first, and only a yes leads on to
            // the review popup.
            bool rateItTwoPopups = PlayerPrefs.GetInt(RateItTwoPopupsSaveKey) == 1;
            if (rateItTwoPopups)
            {
                DisplayLikeMessage();
            }
            else
            {
                DisplayReviewMessage();
            }
        }
    }

    /// <summary>
    /// Server texts override the local ids. No is the left button and Yes the right; both handlers
    /// are attached here and each removes both, so a later popup on the shared controller does not
    /// trigger them.
    /// </summary>
    private void DisplayReviewMessage()
    {
        string rateitTitle = PlayerPrefs.GetString("rateAppServerTitle", _ratemeTitle);
        string rateitText = PlayerPrefs.GetString("rateAppServerMessage", _ratemeText);
        string rateitYes = PlayerPrefs.GetString("rateAppServerButtonYes", _popupController.PopupYesTextId);
        string rateitNo = PlayerPrefs.GetString("rateAppServerButtonNo", _popupController.PopupNoTextId);

        _popupController.ShowPopup(rateitTitle, rateitText, rateitNo, rateitYes);

        _popupController.EventLeftButtonClick += OnAppReviewNoSelected;
        _popupController.EventRightButtonClick += OnAppReviewYesSelected;
    }

    private void DisplayLikeMessage()
    {
        string likeGameTitle = PlayerPrefs.GetString("likeAppServerTitle", _likeAppTitle);
        string likeGameText = PlayerPrefs.GetString("likeAppServerMessage", _likeAppText);
        string likeGameYes = PlayerPrefs.GetString("likeAppServerButtonYes", _popupController.PopupYesTextId);
        string likeGameNo = PlayerPrefs.GetString("likeAppServerButtonNo", _popupController.PopupNoTextId);

        _popupController.ShowPopup(likeGameTitle, likeGameText, likeGameNo, likeGameYes);

        _popupController.EventLeftButtonClick += OnAppLikeNoSelected;
        _popupController.EventRightButtonClick += OnAppLikeYesSelected;
    }

    /// <summary>
    /// A no marks the prompt answered, so ShowEndGameScreen never shows it again.
    /// </summary>
    private void OnAppLikeNoSelected()
    {
        _popupController.EventLeftButtonClick -= OnAppLikeNoSelected;
        _popupController.EventRightButtonClick -= OnAppLikeYesSelected;
        PlayerPrefs.SetInt(RateMeSaveKey, 1);
        PlayerPrefs.Save();
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.DontLikeAppSelected();
        }
    }

    /// <summary>
    /// A yes leaves the prompt unanswered and opens the review popup 0.2 s later through Invoke by
    /// method name.
    /// </summary>
    private void OnAppLikeYesSelected()
    {
        _popupController.EventLeftButtonClick -= OnAppLikeNoSelected;
        _popupController.EventRightButtonClick -= OnAppLikeYesSelected;
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.LikeAppSelected();
        }
        Invoke("DisplayReviewMessage", 0.2f);

    }

    /// <summary>
    /// Handler for AppRater's like choice; it removes itself first. "like" opens the review popup;
    /// any other answer marks the prompt answered.
    /// </summary>
    private void OnAppLikeOptionSelected(string option)
    {
        AppRater.EventAppLikeOptionSelected -= OnAppLikeOptionSelected;

        if (option == "like")
        {
            Invoke("DisplayReviewMessage", .2f);
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.LikeAppSelected();
            }
        }
        else
        {
            PlayerPrefs.SetInt(RateMeSaveKey, 1);
            PlayerPrefs.Save();
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.DontLikeAppSelected();
            }
        }
    }

    /// <summary>
    /// Declining the review also marks the prompt answered.
    /// </summary>
    private void OnAppReviewNoSelected()
    {
        _popupController.EventLeftButtonClick -= OnAppReviewNoSelected;
        _popupController.EventRightButtonClick -= OnAppReviewYesSelected;
        PlayerPrefs.SetInt(RateMeSaveKey, 1);
        PlayerPrefs.Save();
        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.CancelReviewSelected();
        }
    }

    /// <summary>
    /// Records Time.time so that OnApplicationPause can log a return from the store. The URL comes
    /// from the config, with a built-in store link used when it is empty.
    /// </summary>
    private void OnAppReviewYesSelected()
    {
        _popupController.EventLeftButtonClick -= OnAppReviewNoSelected;
        _popupController.EventRightButtonClick -= OnAppReviewYesSelected;

        PlayerPrefs.SetFloat(RateAppStartTimeSaveKey, Time.time);
        PlayerPrefs.SetInt(RateMeSaveKey, 1);
        PlayerPrefs.Save();

        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.ReviewAppSelected();
        }

        string url = PlayerPrefs.GetString("rateAppServerUrl");
        if (string.IsNullOrEmpty(url))
        {
            url = "market://details?id=com.example.ninjarun";
        }
        Application.OpenURL(url);
    }

    /// <summary>
    /// Handler for AppRater's review choice. "review" is recorded like the yes button but opens no
    /// URL, "later" only logs and leaves the prompt unanswered, and anything else marks it
    /// answered; the handler removes itself at the end.
    /// </summary>
    private void OnAppReviewOptionSelected(string option)
    {

        if (option == "review")
        {
            PlayerPrefs.SetFloat(RateAppStartTimeSaveKey, Time.time);
            PlayerPrefs.SetInt(RateMeSaveKey, 1);
            PlayerPrefs.Save();
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.ReviewAppSelected();
            }
        }
        else if (option == "later")
        {
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.ReviewLaterSelected();
            }
        }
        else
        {
            PlayerPrefs.SetInt(RateMeSaveKey, 1);
            PlayerPrefs.Save();
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.CancelReviewSelected();
            }
        }
        AppRater.EventAppReviewOptionSelected -= OnAppReviewOptionSelected;
    }

    private void OnMissionComplete(IMission mission)
    {
        _missionCompleted = true;
    }

    /// <summary>
    /// Removes handlers only from the other singletons, each checked for null, because their events
    /// would otherwise keep calling into this destroyed object; handlers on this scene's serialized
    /// controllers are not removed here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (MissionsController.Instance != null)
        {
            MissionsController.Instance.MissionCompleted -= OnMissionComplete;
            MissionsController.Instance.MissionCompleted -= _hudUIController.OnMissionComplete;
            MissionsController.Instance.MissionSetCompleted -= _hudUIController.OnMissionSetComplete;
            if (NinjaAnalyticsManager.Instance != null)
            {
                MissionsController.Instance.MissionSetCompleted -= NinjaAnalyticsManager.Instance.MissionSetCompleted;
            }
        }

        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.PlayerProfile.EventSoftCurrencyChanged -= OnCoinsChanged;
        }

        if (RunnerSocialManager.Instance != null)
        {
            RunnerSocialManager.Instance.EventAuthenticated -= OnAuthenticated;
            RunnerSocialManager.Instance.EventScoreLoaded -= OnEventScoreLoaded;
        }

        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.BoughtItem -= OnStoreManagerBoughtItem;
        }

        if (DailyEventsManager.Instance != null)
        {
            DailyEventsManager.Instance.AllLettersCollected -= AllLettersCollected;
        }
    }

    /// <summary>
    /// Spending, a negative change, counts toward missions at any time. Gains add to the run tally
    /// only during a run and only when the change differs from the login prize, so the credit from
    /// GiveUserLoginPrize is left out: with a prize of 1000, a +1000 change is skipped.
    /// </summary>
    private void OnCoinsChanged(int totalCoins, int added)
    {
        if (added < 0)
        {
            MissionsController.Instance.OnSpentCoins(-added);
        }
        if (CurrentScreen == ScreenState.Game && added != GetSocialLoginPrize())
        {
            _coins += added;
            _hudUIController.OnCoinsChanged(_coins);
        }
    }

    /// <summary>
    /// Enables input and, when the level's SkipFirstSequence is set, offers each owned power-up on
    /// its button. The pet head start adds one, so 0 owned plus the pet bonus still shows button
    /// one with a count of 1. The pet then moves to the upper anchor for the run.
    /// </summary>
    private void OnRun()
    {
        if (CurrentScreen == ScreenState.Game)
        {
            _hudUIController.gameObject.SetActive(true);
        }
        _movementController.DisableInput(false);

        // PowerUps
        if (RunnerApp.Instance != null && _levelController.SkipFirstSequence)
        {
            int headStartQty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_powerUpHeadStart) + (_petAbilityHeadStart ? 1 : 0);
            int scoreMultiplierQty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_powerUpScoreMultiplier);
            int invencibleQty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_powerUpInvencible);

            if (headStartQty > 0)
            {
                EnablePowerUpButtonOne(_powerUpHeadStart, headStartQty);
            }
            if (scoreMultiplierQty > 0)
            {
                EnablePowerUpButtonTwo(_powerUpScoreMultiplier, scoreMultiplierQty);
            }
            if (invencibleQty > 0)
            {
                EnablePowerUpButtonFixed(_powerUpInvencible, invencibleQty);
            }
        }

        if (_pet != null)
        {
            _pet.GetComponent<PetFollow>().StartFollow(_movementController.PetAnchorRightUp, 1.0f);
        }
    }

    /// <summary>
    /// Run-start cue: hides the start UI, starts the curve chance controller and brings the music
    /// back up from the home volume.
    /// </summary>
    private void OnLookBehind()
    {
        _gameStartUIController.gameObject.SetActive(false);
        _curveChanceController.OnRunStart();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.RestoreBGMVolume();
        }
    }

    /// <summary>
    /// Side hits end the run only when no lives are left; OnBackTolane and OnIgnoreFrontColision
    /// follow the same rule.
    /// </summary>
    private void OnIgnoreSideColision(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            EndGame(remaningLifes);
        }
    }

    private void OnBackTolane(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            EndGame(remaningLifes);
        }
    }

    private void OnIgnoreFrontColision(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            EndGame(remaningLifes);
        }
    }

    /// <summary>
    /// A front collision ends the run whatever lives remain.
    /// </summary>
    private void OnFrontCollision(int remaningLifes, GameObject gameObject, RunnerEnums.BodyPart bodyPart)
    {
        EndGame(remaningLifes);
    }

    private void OnCollectCoin(int amount)
    {
    }

    /// <summary>
    /// Starts a run only on the home screen after TapToStart; clearing _canStart keeps later taps
    /// from calling StartMovement again.
    /// </summary>
    private void HandleTap(Vector2 position)
    {
        if (_canStart && CurrentScreen == ScreenState.Home)
        {
            _canStart = false;
            _movementController.StartMovement();

            CurrentScreen = ScreenState.Game;

            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.RunStart(false);
            }
        }
    }

    /// <summary>
    /// Each frame this mirrors the score into the HUD when it changes, runs the pet power-up timer
    /// during a run, forwards the Android back key and updates the special pack countdown on the
    /// home and result screens.
    /// </summary>
    private void Update()
    {
        if (CurrentScreen == ScreenState.Game && _score != (int)_movementController.Score)
        {
            _score = (int)_movementController.Score;
            _hudUIController.OnScoreChanged(_score);
        }

        // Pet ability power up. Enables the power up every _petAbilityPowerUpTime seconds.
        if (CurrentScreen == ScreenState.Game)
        {
            if (_petAbilityPowerUpEnabled)
            {
                // Counts game time; with a 120 s period, the button appears on the first frame
                // past 120 s and the count restarts from 0.
                _petAbilityPowerUpElapsedTime += GameTime.DeltaTime;
                if (_petAbilityPowerUpElapsedTime > _petAbilityPowerUpTime)
                {
                    _petAbilityPowerUpElapsedTime = 0;
                    _powerUpOneFromPetTimer = true;
                    EnablePowerUpButtonOneNoDelay(_petAbilityPowerUp, 1);
                }
            }
        }

        // Android back button is forwarded to the interstitial.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Interstitial.OnBackPressed();
            }
        }

        // Enable especial purchase after X times.
        if (CurrentScreen == ScreenState.Home)
        {
            TimeSpan span;
            bool displaySpecial = SpecialPackRemainingTime(out span);

            // Called every frame, so the pack button disappears as soon as the window closes.
            _gameStartUIController.ShowSpecialPack(displaySpecial);
            if (displaySpecial)
            {
                _gameStartUIController.SetSpecialPackRemaningTime(span);
                _specialOfferItemUIController.UpdateTime(span);
            }
        }
        else if (CurrentScreen == ScreenState.Result)
        {
            TimeSpan span;
            bool displaySpecial = SpecialPackRemainingTime(out span);

            _endGameUIController.ShowSpecialPack(displaySpecial);
            if (displaySpecial)
            {
                _endGameUIController.SetSpecialPackRemaningTime(span);
                _specialOfferItemUIController.UpdateTime(span);
            }
        }
    }

    /// <summary>
    /// Going to the background pauses a run and lets the score-conflict popup show again. Returning
    /// rechecks the login on the home screen after 5 s, reloads the config, rechecks the daily
    /// bonus, logs a return from the review page and may show the end-of-run interstitial. The
    /// per-session ad count is reset on both transitions, so each resume starts a new ad budget.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (CurrentScreen == ScreenState.Game)
            {
                PauseGame();
            }

            if (RunnerSocialManager.Instance != null)
            {
                RunnerSocialManager.Instance.ScoreMismatchPopupDisplayed = false;
            }
        }
        if (!pause)
        {
            if (CurrentScreen == ScreenState.Home)
            {
                CancelInvoke("CheckFacebookLoggedIn");
                Invoke("CheckFacebookLoggedIn", 5.0f);
            }
        }

        if (RunnerApp.Instance != null)
        {
            RunnerApp.Instance.DisplayedAdsThisSession = 0;
        }

        if (!pause)
        {
            DownloadServerConfigFile();
            CheckDailyBonus(DateToString(DateTime.Now));

            if (PlayerPrefs.HasKey(RateAppStartTimeSaveKey))
            {
                float startTime = PlayerPrefs.GetFloat(RateAppStartTimeSaveKey);
                // Logs the return when the stored Time.time is not later than now; the key is
                // deleted either way, so the return is logged at most once.
                if (startTime <= Time.time)
                {
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.BackToAppAfterReview();
                    }
                }
                PlayerPrefs.DeleteKey(RateAppStartTimeSaveKey);
            }
        }

        if (!pause)
        {
            // No interstitial is attempted while StoreManager reports that it is processing.
            if (CurrentScreen == ScreenState.Result && StoreManager.Instance != null && !StoreManager.Instance.IsProcessing())
            {
                StartCoroutine(ShowInterstitial(InterstitialEndgame, 0.5f));
            }
        }
    }

    /// <summary>
    /// Every check must pass: RunnerApp present, no purchase, no forced pet box, no offer on this
    /// result screen, no rate prompt due now, more than interval + 30 s since the last ad, fewer
    /// ads this session than allowed, not blocked as first session or first run, and a run count
    /// above showAdsAfterRun. With the defaults 3600 and 1, the last ad must be more than 3630 s
    /// ago and none shown since the last pause or resume.
    /// </summary>
    private bool CanShowAd()
    {
        if (RunnerApp.Instance == null)
        {
            return false;
        }

        if (RunnerApp.Instance.UserPurchasedIAP())
        {
            return false;
        }

        if (RunnerApp.Instance.ForceCollectPetInMysteryBox)
        {
            return false;
        }

        if (_offerDisplayed)
        {
            return false;
        }

        // Same rate-prompt test as in ShowEndGameScreen, so an interstitial never covers that
        // prompt.
        int runsCount = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        bool rated = PlayerPrefs.GetInt(RateMeSaveKey, 0) == 1;
        int rateMeRunsCount = PlayerPrefs.GetInt(RateMeRunsSaveKey, _rateMeRunsCount);
        bool showRate = !rated && runsCount == rateMeRunsCount;
        if (showRate)
        {
            return false;
        }

        TimeSpan timeSpanSincePreviousAd = DateTime.Now - RunnerApp.Instance.LastAdDisplayedTime;
        bool minimumIntervalPassed = timeSpanSincePreviousAd.TotalSeconds > (_adsMinimumInterval + 30);
        bool didNotExceedNumberOfAdsPerSession = RunnerApp.Instance.DisplayedAdsThisSession < _adsPerSession;

        bool conditionForFirstSession = true;
        if (RunnerApp.Instance != null && RunnerApp.Instance.GetSessionCount() == 1 && _disableAdsFirstSession)
        {
            conditionForFirstSession = false;
        }

        bool conditionForFirstRun = true;
        if (runsCount == 1 && _disableAdsFirstRun)
        {
            conditionForFirstRun = false;
        }

        bool conditionShowAdsAfterXRuns = true;
        // Example: with showAdsAfterRun at 2, run counts 0 to 2 are blocked and ads are allowed
        // from run 3 on.
        if (runsCount <= _showAdsAfterRun)
        {
            conditionShowAdsAfterXRuns = false;
        }

        return conditionForFirstSession && minimumIntervalPassed && conditionForFirstRun && didNotExceedNumberOfAdsPerSession && conditionShowAdsAfterXRuns;
    }

    /// <summary>
    /// Restores the login button and hides the profile image when the user is not signed in; the
    /// settings are refreshed in every case.
    /// </summary>
    private void CheckFacebookLoggedIn()
    {
        if (RunnerSocialManager.Instance != null && !RunnerSocialManager.Instance.IsAuthenticated())
        {
            _gameStartUIController.ShowFBLoginButton();
            _gameStartUIController.ShowProfileImage(false);
        }

        _settingsUIController.UpdateSettings();
    }

    // Buttons

    public void PauseGame()
    {
        // Pauses only during a run; other screens ignore it.
        if (CurrentScreen == ScreenState.Game)
        {
            Pause(_paused = true);
        }
    }

    /// <summary>
    /// Works in Game and Pause. During the 3 s resume countdown the screen is still Pause while
    /// _paused is already false, so another toggle pauses again, and its StopAllCoroutines cancels
    /// the pending resume.
    /// </summary>
    public void TogglePause()
    {
        if (CurrentScreen == ScreenState.Game || CurrentScreen == ScreenState.Pause)
        {
            Pause(_paused = !_paused);
        }
    }

    /// <summary>
    /// Pausing stops all coroutines and freezes at once; unpausing runs the delayed countdown. In
    /// both cases tutorials end, the pause screen gets the run totals, and the pause and HUD
    /// objects switch 0.1 s later; those SetActiveDelay coroutines start after StopAllCoroutines,
    /// so they survive it.
    /// </summary>
    private void Pause(bool pause)
    {
        if (!pause)
        {
            StartCoroutine(UnpauseLogicDelayCoroutine());

        }
        else
        {
            StopAllCoroutines();
            PauseGameLogic(pause);
        }

        _tutorialController.EndAll();

        _pauseUIController.Init(_score, _coins);

        SetActiveDelay(_pauseUIController.gameObject, pause);
        SetActiveDelay(_hudUIController.gameObject, !pause);

    }

    /// <summary>
    /// _loadingScene blocks repeated presses; the banner is hidden before RunnerApp loads home.
    /// </summary>
    private void Home()
    {
        if (RunnerApp.Instance != null)
        {
            if (!_loadingScene)
            {
                _AdController.HideBanner();
                _loadingScene = true;
                RunnerApp.Instance.Home();
            }
        }
        else
        {
            Debug.LogWarning("run the game using Main Scene");

        }
    }

    private void ExitGame()
    {
        // Do not display Exit popup if there is any other popup being displayed
        if (_leaderboardUIController.gameObject.activeInHierarchy ||
            _missionsPopupController.gameObject.activeInHierarchy ||
            _settingsUIController.gameObject.activeInHierarchy)
        {
            return;
        }

        // Only one popup at a time; each handler removes both handlers.
        if (!_popupController.IsPopupActive())
        {
            _popupController.ShowPopup(_exitGameTitleTextId, _exitGameMessageTextId, _popupController.PopupNoTextId, _popupController.PopupYesTextId);
            _popupController.EventLeftButtonClick += CancelExit;
            _popupController.EventRightButtonClick += ConfirmExit;
        }
    }

    private void CancelExit()
    {
        _popupController.EventLeftButtonClick -= CancelExit;
        _popupController.EventRightButtonClick -= ConfirmExit;
    }

    private void ConfirmExit()
    {
        _popupController.EventLeftButtonClick -= CancelExit;
        _popupController.EventRightButtonClick -= ConfirmExit;
        Application.Quit();
    }

    /// <summary>
    /// Same guard as Home: one scene load per press sequence, with the banner hidden first.
    /// </summary>
    private void Restart()
    {
        if (RunnerApp.Instance != null)
        {
            if (!_loadingScene)
            {
                _AdController.HideBanner();
                _loadingScene = true;
                RunnerApp.Instance.RestartLevel();
            }
        }
        else
        {
            Debug.LogWarning("run the game using Main Scene");

        }
    }

    /// <summary>
    /// Settings open only from home, and closing them always returns to Home.
    /// </summary>
    private void ShowSettings()
    {
        if (CurrentScreen == ScreenState.Home)
        {
            _settingsUIController.Show();
            CurrentScreen = ScreenState.Settings;
        }
    }

    private void HideSettings()
    {
        _settingsUIController.Hide();
        CurrentScreen = ScreenState.Home;
    }

    /// <summary>
    /// Called from the daily events UI. From the result screen the state becomes ShopResult,
    /// otherwise ShopHome; the requested category opens either way.
    /// </summary>
    private void ShowStoreEvent(string category)
    {
        _AdController.HideBanner();
        if (CurrentScreen == ScreenState.Result)
        {
            CurrentScreen = ScreenState.ShopResult;
            RunnerApp.Instance.Store(false, category);
        }
        else
        {
            CurrentScreen = ScreenState.ShopHome;
            RunnerApp.Instance.Store(false, category);
        }
    }

    /// <summary>
    /// From the result screen, the store opens on the currency category with the banner hidden;
    /// from home, on the default category; other states do nothing.
    /// </summary>
    private void ShowStore()
    {
        if (CurrentScreen == ScreenState.Result)
        {
            CurrentScreen = ScreenState.ShopResult;
            _AdController.HideBanner();
            RunnerApp.Instance.Store(false, StoreUIController.CurrencyCategory);
        }
        else if (CurrentScreen == ScreenState.Home)
        {
            CurrentScreen = ScreenState.ShopHome;
            RunnerApp.Instance.Store(false, string.Empty);
        }
    }

    private void ShowStoreUpgrades()
    {
        if (CurrentScreen == ScreenState.Result)
        {
            CurrentScreen = ScreenState.ShopResult;
            RunnerApp.Instance.Store(false, StoreUIController.CurrencyCategory);
        }
    }

    /// <summary>
    /// Continue from the result screen: without an equipped pet the pets screen opens first;
    /// otherwise a bonus round opens when this run count is listed, else the store with its
    /// continue button.
    /// </summary>
    private void ShowStoreResultContinue()
    {
        if (CurrentScreen == ScreenState.Result)
        {
            _AdController.HideBanner();
            if (RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
            {
                RunnerApp.Instance.PetsScreen(false, true);
            }
            else
            {
                CurrentScreen = ScreenState.ShopResult;
                if (CheckShowBonusRound())
                {
                    RunnerApp.Instance.BonusRound();
                }
                else
                {
                    RunnerApp.Instance.Store(ShowEndgameContinueButton(), string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// True when bonus rounds are enabled and the run count equals one of the listed numbers. With
    /// "5,20,50", 20 runs gives true and 21 gives false; entries that are not integers are skipped.
    /// </summary>
    private bool CheckShowBonusRound()
    {
        bool enabled = PlayerPrefs.GetInt(BonusRoundEnabledSaveKey, 0) == 1;

        if (!enabled)
        {
            return false;
        }

        int runsCount = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        string runsString = PlayerPrefs.GetString(BonusRoundRunsSaveKey, "5,20,50");
        string[] runsArray = runsString.Split(',');
        for (int i = 0; i < runsArray.Length; i++)
        {
            int numRuns = 20;
            if (int.TryParse(runsArray[i], out numRuns))
            {
                if (numRuns == runsCount)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void ShowRanking()
    {
        if (CurrentScreen == ScreenState.Home && RunnerSocialManager.Instance != null)
        {
            _leaderboardUIController.Show();
        }
    }

    private void ShowMissionsPopup()
    {
        if (CurrentScreen == ScreenState.Home || CurrentScreen == ScreenState.Result)
        {
            _missionsPopupController.gameObject.SetActive(true);
        }
    }

    private void HideMissionsPopup()
    {
        _missionsPopupController.gameObject.SetActive(false);
    }

    /// <summary>
    /// Has no effect on the two highest quality levels; otherwise it finds the MainCamera-tagged
    /// object on every call.
    /// </summary>
    private void SetMainCameraActive(bool active)
    {
        if (GfxQualitySettings.Quality == GfxQualitySettings.GfxQuality.Fantastic || GfxQualitySettings.Quality == GfxQualitySettings.GfxQuality.Beautiful)
        {
            return;
        }
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = active;
    }

    /// <summary>
    /// Shows the HUD if it is hidden and runs its countdown; only after 3 more seconds do time,
    /// input and animation restart.
    /// </summary>
    private IEnumerator UnpauseLogicDelayCoroutine()
    {
        yield return new WaitForSeconds(0.15f);

        if (!_hudUIController.gameObject.activeInHierarchy)
        {
            _hudUIController.gameObject.SetActive(true);
        }

        _hudUIController.StartCountDown();

        yield return new WaitForSeconds(3f);

        PauseGameLogic(false);
    }

    /// <summary>
    /// Freezes or resumes GameTime, the screen state, the music and input, then every object tagged
    /// Animated: animations and animators are switched off, and rigidbodies are frozen fully.
    /// Resuming sets FreezeRotation, replacing whatever constraints those bodies had before the
    /// pause.
    /// </summary>
    private void PauseGameLogic(bool pause)
    {
        if (pause)
        {
            GameTime.Pause();
            CurrentScreen = ScreenState.Pause;
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.StopBGM();
            }
        }
        else
        {
            GameTime.Resume();
            CurrentScreen = ScreenState.Game;
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.ResumeBGM(0.5f);
            }
        }

        _movementController.DisableInput(pause);

        GameObject[] animatedObjects = GameObject.FindGameObjectsWithTag("Animated");
        foreach (GameObject animatedObject in animatedObjects)
        {
            Animation[] animations = animatedObject.GetComponentsInChildren<Animation>();
            foreach (Animation animation in animations)
            {
                if (animations != null)
                {
                    animation.enabled = !pause;
                }
            }
            Animator[] animators = animatedObject.GetComponentsInChildren<Animator>();
            foreach (Animator animator in animators)
            {
                if (animator != null)
                {
                    animator.enabled = !pause;
                }
            }
            Rigidbody[] rigidBodies = animatedObject.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rigidBody in rigidBodies)
            {
                if (rigidBody != null)
                {
                    if (pause)
                    {
                        rigidBody.constraints = RigidbodyConstraints.FreezeAll;
                    }
                    else
                    {
                        rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// Success hides the login button and tries to grant the one-time prize; failure shows the
    /// button. A failure during a run still refreshes the friend score display with the current
    /// score.
    /// </summary>
    private void OnAuthenticated(bool sucess)
    {
        _gameStartUIController.ShowProfileImage(sucess);
        if (sucess)
        {
            _gameStartUIController.HideFBLoginButton();
            GiveUserLoginPrize();
        }
        else
        {
            _gameStartUIController.ShowFBLoginButton();
        }

        if (!sucess && CurrentScreen == ScreenState.Game)
        {
            _hudUIController.ShowNextFriendScore(_score);
        }

        if (NinjaAnalyticsManager.Instance != null)
        {
            NinjaAnalyticsManager.Instance.UserSocialAuthenticated(sucess, "Home");
        }
    }

    
    // Provide a prize for user authentication is neccesary
    private void GiveUserLoginPrize()
    {
        // Both flags are set before the coins are added. The amount added equals
        // GetSocialLoginPrize, the same value OnCoinsChanged uses to keep it out of the run tally.
        if (RunnerApp.Instance != null)
        {
            // first check in the prefernces then the player profile field cause it is lost if the user re-install de app
            bool givenInPrefs = PlayerPrefs.GetInt(PrizeGivenLoginSaveKey, 0) == 1;

            bool givenPlayerProfile = RunnerApp.Instance.PlayerProfile.SocialLoginPrizeGiven;
            
            bool alreadyGiven = givenInPrefs || givenPlayerProfile;
            if (!alreadyGiven)
            {
                PlayerPrefs.SetInt(PrizeGivenLoginSaveKey, 1);
                RunnerApp.Instance.PlayerProfile.SocialLoginPrizeGiven = true;
                RunnerApp.Instance.PlayerProfile.SoftCurrency += GetSocialLoginPrize();
                RunnerApp.Instance.SaveGame();
            }
        }
    }

    /// <summary>
    /// On a failed load, the local score is reported when a service profile exists. On success, a
    /// conflict not yet handled since the last pause either reports the local score when the
    /// service score is 0, or pauses and asks the player which score to keep: left keeps the
    /// service score, right keeps the local one. Without a conflict, the friend score views
    /// refresh.
    /// </summary>
    private void OnEventScoreLoaded(bool sucess)
    {
        if (!sucess && RunnerSocialManager.Instance != null)
        {
            if (RunnerSocialManager.Instance.PlayerProfile != null)
            {
                RunnerSocialManager.Instance.ReportScore();
            }
        }
        
        if (sucess && RunnerSocialManager.Instance != null)
        {
            if (RunnerSocialManager.Instance.PlayerProfile != null)
            {
                // score conflict
                if (!RunnerSocialManager.Instance.ScoreMismatchPopupDisplayed && RunnerSocialManager.Instance.ScoreConflict())
                {
                    // Score 0 on service
                    if (RunnerSocialManager.Instance.PlayerProfile.Score.value == 0)
                    {
                        ReportScore();
                    }
                    else
                    {
                        RunnerSocialManager.Instance.ScoreMismatchPopupDisplayed = true;
                        PauseGame();


                        if (NinjaAnalyticsManager.Instance != null)
                        {
                            NinjaAnalyticsManager.Instance.ShowScoreConflictPopup();
                        }

                        // The localized message is a format string filled with the local score and
                        // then the service score.
                        string message = string.Format(Localization.Localize(scoreAlertPopupMessageTextId), RunnerApp.Instance.PlayerProfile.Score, RunnerSocialManager.Instance.PlayerProfile.Score.value);
                        _popupController.ShowPopup(scoreAlertPopupTitleTextId, message, scoreAlertPopupLeftButtonTextId, scoreAlertPopupRightButtonTextId);

                        _popupController.EventLeftButtonClick += OnKeepOnline;
                        _popupController.EventRightButtonClick += OnKeepLocal;
                    }
                }
                else
                {
                    _hudUIController.ShowNextFriendScore(_score);
                    UpdateScoreDependentUI();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the friends list of the screen now shown; other states are left alone.
    /// </summary>
    private void UpdateScoreDependentUI()
    {
        if (CurrentScreen == ScreenState.Result)
        {
            _endGameUIController.ShowFriendsList();
        }
        else if (CurrentScreen == ScreenState.Home)
        {
            _leaderboardUIController.ShowFriendsList();
        }
    }

    /// <summary>
    /// Reports only when the local best beats the service score, for example a local 900 over a
    /// service 600; the score views are refreshed in either case.
    /// </summary>
    private void ReportScore()
    {
        if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.PlayerProfile != null &&
            RunnerSocialManager.Instance.PlayerProfile.Score != null && RunnerApp.Instance.PlayerProfile.Score > (int)RunnerSocialManager.Instance.PlayerProfile.Score.value)
        {
            RunnerSocialManager.Instance.ReportScore();
        }

        _hudUIController.ShowNextFriendScore(_score);
        UpdateScoreDependentUI();
    }

    /// <summary>
    /// Keeps the local score; both popup handlers are removed after reporting.
    /// </summary>
    private void OnKeepLocal()
    {
        ReportScore();

        _popupController.EventLeftButtonClick -= OnKeepOnline;
        _popupController.EventRightButtonClick -= OnKeepLocal;
    }

    /// <summary>
    /// Replaces the local best with the service score, saves, and refreshes the score labels.
    /// </summary>
    private void OnKeepOnline()
    {
        if (RunnerSocialManager.Instance != null && RunnerSocialManager.Instance.PlayerProfile != null &&
            RunnerSocialManager.Instance.PlayerProfile.Score != null)
        {
            RunnerApp.Instance.PlayerProfile.Score = (int)RunnerSocialManager.Instance.PlayerProfile.Score.value;
            RunnerApp.Instance.SaveGame();

            _gameStartUIController.ShowScore();
            _pauseUIController.ShowScore();
        }

        _hudUIController.ShowNextFriendScore(_score);
        UpdateScoreDependentUI();

        _popupController.EventLeftButtonClick -= OnKeepOnline;
        _popupController.EventRightButtonClick -= OnKeepLocal;
    }

    /// <summary>
    /// Movement controller callback for a collision that needs an empty chunk. It re-offers the
    /// fixed power-up while any remain, flashes the screen, tells the power-up controller and
    /// returns the position of the inserted chunk.
    /// </summary>
    private Vector3 OnRetriveEmptyChunk()
    {
        if (RunnerApp.Instance != null && _currentPowerUpFixed != null)
        {
            int qty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_currentPowerUpFixed);
            if (qty > 0)
            {
                _hudUIController.ShowPowerUpButtonFixed(_currentPowerUpFixed, qty);
            }
        }
        _hudUIController.FlashScreen(0.5f);

        _powerUpController.CollisionOccurred();
        return _levelController.InsertEmptyChunk();
    }

    /// <summary>
    /// Assigns button one with the usual auto-disable delay and clears the pet-timer flag, because
    /// this unit comes from the profile.
    /// </summary>
    private void EnablePowerUpButtonOne(PowerUp powerUp, int count)
    {
        if (powerUp != null)
        {
            _currentPowerUpOne = powerUp;
            _powerUpOneFromPetTimer = false;
            _hudUIController.ShowPowerUpButtonOne(powerUp, count);
            _hudUIController.ActivePowerUpButtonOneDisableDelay(_powerUpButtonEnableForSeconds);
        }
    }

    /// <summary>
    /// Pet-timer variant: no auto-disable, and the flag Update has just set is kept.
    /// </summary>
    private void EnablePowerUpButtonOneNoDelay(PowerUp powerUp, int count)
    {
        if (powerUp != null)
        {
            _currentPowerUpOne = powerUp;
            _hudUIController.ShowPowerUpButtonOne(powerUp, count);
        }
    }

    private void EnablePowerUpButtonTwo(PowerUp powerUp, int count)
    {
        if (powerUp != null)
        {
            _currentPowerUpTwo = powerUp;
            _hudUIController.ShowPowerUpButtonTwo(powerUp, count);
            _hudUIController.ActivePowerUpButtonTwoDisableDelay(_powerUpButtonEnableForSeconds);
        }
    }

    /// <summary>
    /// The fixed button has no disable delay; OnRetriveEmptyChunk and PowerUpButtonFixedPressed
    /// keep its count current.
    /// </summary>
    private void EnablePowerUpButtonFixed(PowerUp powerUp, int count)
    {
        if (powerUp != null)
        {
            _currentPowerUpFixed = powerUp;
            _hudUIController.ShowPowerUpButtonFixed(powerUp, count);
        }
    }

    private void PowerUpButtonOnePressed()
    {
        // Acts only while the HUD reports the button enabled, so presses after the auto-disable
        // are ignored.
        if (_hudUIController.isPowerUpButtonOneEnabled())
        {
            _powerUpController.Use(_currentPowerUpOne);
            _hudUIController.HidePowerUpButtonOne();
            
            // The pet head start unit, or the unit the pet timer gave, is included before
            // subtracting the used one. Example: 2 owned with the pet bonus stores 2 + 1 - 1 = 2; 0
            // owned stores 0.
            int qty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_currentPowerUpOne) + (_petAbilityHeadStart || _powerUpOneFromPetTimer ? 1 : 0) - 1;
            
            RunnerApp.Instance.PlayerProfile.SetPowerUpQuantity(_currentPowerUpOne, qty);
            RunnerApp.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Uses the power-up, hides its button and saves one fewer.
    /// </summary>
    private void PowerUpButtonTwoPressed()
    {
        if (_hudUIController.isPowerUpButtonTwoEnabled())
        {
            _powerUpController.Use(_currentPowerUpTwo);
            _hudUIController.HidePowerUpButtonTwo();
            
            int qty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_currentPowerUpTwo) - 1;

            RunnerApp.Instance.PlayerProfile.SetPowerUpQuantity(_currentPowerUpTwo, qty);
            RunnerApp.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Each use saves one fewer. At zero the button hides; otherwise it reappears with a cooldown:
    /// the power-up's active time plus 1 s for time-based power-ups, so 10 s active gives 11 s, or
    /// 1 s for others.
    /// </summary>
    private void PowerUpButtonFixedPressed()
    {
        if (_hudUIController.isPowerUpButtonFixedEnabled())
        {
            _powerUpController.Use(_currentPowerUpFixed);

            int qty = RunnerApp.Instance.PlayerProfile.GetPowerUpQuantity(_currentPowerUpFixed) - 1;

            RunnerApp.Instance.PlayerProfile.SetPowerUpQuantity(_currentPowerUpFixed, qty);
            if (qty == 0)
            {
                _hudUIController.HidePowerUpButtonFixed();
            }
            else
            {
                _hudUIController.ShowPowerUpButtonFixed(_currentPowerUpFixed, qty);
                PlayerProfile playerProfile = RunnerApp.Instance != null ? RunnerApp.Instance.PlayerProfile : null;
                if (_currentPowerUpFixed is TimeBasedPowerUp)
                {
                    TimeBasedPowerUp timeBasedPowerUp = _currentPowerUpFixed as TimeBasedPowerUp;
                    _hudUIController.ActivePowerUpButtonFixedCooldown(timeBasedPowerUp.GetActiveTime(playerProfile) + 1.0f);
                }
                else
                {
                    _hudUIController.ActivePowerUpButtonFixedCooldown(1.0f);
                }
            }

            RunnerApp.Instance.SaveGame();
        }
    }

    /// <summary>
    /// RestorePurchases returns whether a restore started, and only then is the wait message shown;
    /// the callback hides it and shows a success or failure popup.
    /// </summary>
    private void RestorePastPurchases()
    {
        if (StoreManager.Instance != null)
        {
            bool isPastPurchases = StoreManager.Instance.RestorePurchases(success =>
            {
                _waiMessageController.gameObject.SetActive(false);

                if (success)
                {
                    _popupController.ShowPopup(_storeRestorePurchaseSucessTitleTextId, _storeRestorePurchaseSucessMessageTextId, _popupController.PopupOkTextId);
                    if (NinjaAnalyticsManager.Instance != null)
                    {
                        NinjaAnalyticsManager.Instance.PurchaseRestored();
                    }
                }
                else
                {
                    _popupController.ShowPopup(_storeRestorePurchaseFailTitleTextId, _storeRestorePurchaseFailMessageTextId, _popupController.PopupOkTextId);
                }
            });

            if (isPastPurchases)
            {
                _waiMessageController.gameObject.SetActive(true);
            }
        }
    }

    private void ShowSpecialPackOffer()
    {
        _specialOfferItemUIController.Show(_specialPackHomeOfferItem);
    }

    /// <summary>
    /// Asks AppRater whether the other app answers to its URL scheme. If it does, the scheme opens
    /// it; otherwise the config's store link, or the built-in default, opens. Analytics logs
    /// whether the app was installed.
    /// </summary>
    private void MultiplayerMode()
    {
        string ninjaUrlScheme = "funraceninjakids://";
        string url = PlayerPrefs.GetString("otherGameModeAppUrl", "http://itunes.apple.com/app/id000000000");
        AppRater.IsAppInstalled(ninjaUrlScheme, installed =>
        {
            if (NinjaAnalyticsManager.Instance != null)
            {
                NinjaAnalyticsManager.Instance.OtherGameModeSelected(installed);
            }

            if (installed)
            {
                Application.OpenURL(ninjaUrlScheme);
            }
            else if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        });
    }

    /// <summary>
    /// Returns to Game so the run handlers act again; the free revive count drops by one on every
    /// revive.
    /// </summary>
    private void OnRevive()
    {
        CurrentScreen = ScreenState.Game;

        _freeRevivesAmount--;
        _reviveUIController.Hide();
        _hudUIController.gameObject.SetActive(true);
        _movementController.Revive();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayBGM(VillageBG, 0.1f, true);
        }
    }

    /// <summary>
    /// Declining the revive continues into the high-score or result flow.
    /// </summary>
    private void OnReviveContinue()
    {
        _reviveUIController.Hide();
        ContinueEndGame();
    }

    /// <summary>
    /// Hides the coin visuals in each given chunk rather than removing the coins.
    /// </summary>
    private void ClearCoins(List<LevelChunk> chunks)
    {
        foreach (LevelChunk chunk in chunks)
        {
            Coin[] coins = chunk.gameObject.GetComponentsInChildren<Coin>();
            foreach (Coin coin in coins)
            {
                coin.EnableVisual(false);
            }
        }
    }

    /// <summary>
    /// After all eggs are collected, only the pet is rebuilt; the character and its display copies
    /// stay.
    /// </summary>
    private void RespawnPet()
    {
        SpawnCharacter(true);
    }

    /// <summary>
    /// Takes the equipped character, falling back to _defaultCharacterData, which is also made
    /// owned, equipped and saved when nothing is equipped. Old instances are destroyed before new
    /// ones are made. Abilities then apply in a fixed order: character, pet, daily events, special
    /// character. The pet replaces ScoreMultiplierSum, so the +5 for the special character must
    /// come after it.
    /// </summary>
    private void SpawnCharacter(bool petOnly = false)
    {
        CharacterData character = null;
        if (RunnerApp.Instance != null)
        {
            character = RunnerApp.Instance.PlayerProfile.GetEquippedCharacter();
            if (character == null)
            {
                RunnerApp.Instance.PlayerProfile.SetCharacterOwned(_defaultCharacterData, true);
                RunnerApp.Instance.PlayerProfile.SetCharacterEquipped(_defaultCharacterData, true);
                RunnerApp.Instance.SaveGame();
            }
        }
        if (character == null)
        {
            character = _defaultCharacterData;
        }

        if (!petOnly)
        {
            Destroy(_character);
            Destroy(_characterUI1);
            Destroy(_characterUI2);
            Destroy(_characterUI3);

            // The in-run model is parented to the movement controller at its origin, and its
            // Animator is handed to the AnimationController.
            _character = Instantiate(character.CharacterPrefab) as GameObject;
            _character.name = character.CharacterPrefab.name;
            _character.transform.parent = _movementController.gameObject.transform;
            _character.transform.localPosition = Vector3.zero;
            _movementController.GetComponent<AnimationController>().SetAnimator(_character.GetComponent<Animator>());

            // Display copies are parented to the pause, end and high-score screens and given the
            // prefab's own local position, rotation and scale relative to each screen.
            _characterUI1 = Instantiate(character.CharacterUIPrefab) as GameObject;
            _characterUI1.transform.parent = _pauseUIController.gameObject.transform;
            _characterUI1.transform.localPosition = character.CharacterUIPrefab.transform.localPosition;
            _characterUI1.transform.localRotation = character.CharacterUIPrefab.transform.localRotation;
            _characterUI1.transform.localScale = character.CharacterUIPrefab.transform.localScale;

            _characterUI2 = Instantiate(character.CharacterUIPrefab) as GameObject;
            _characterUI2.transform.parent = _endGameUIController.gameObject.transform;
            _characterUI2.transform.localPosition = character.CharacterUIPrefab.transform.localPosition;
            _characterUI2.transform.localRotation = character.CharacterUIPrefab.transform.localRotation;
            _characterUI2.transform.localScale = character.CharacterUIPrefab.transform.localScale;

            _characterUI3 = Instantiate(character.CharacterUIPrefab) as GameObject;
            _characterUI3.transform.parent = _highScoreUIController.gameObject.transform;
            _characterUI3.transform.localPosition = character.CharacterUIPrefab.transform.localPosition;
            _characterUI3.transform.localRotation = character.CharacterUIPrefab.transform.localRotation;
            _characterUI3.transform.localScale = character.CharacterUIPrefab.transform.localScale;
        }

        // pet
        PetData pet = RunnerApp.Instance != null ? RunnerApp.Instance.PlayerProfile.GetEquippedPet() : null;
        // The pet starts 2 units to the right of the right anchor and follows it; OnRun later
        // moves it to the upper anchor.
        if (pet != null)
        {
            Destroy(_pet);
            _pet = Instantiate(pet.PetPrefab) as GameObject;
            _pet.name = pet.PetPrefab.name;
            _pet.transform.localPosition = Vector3.zero;
            _pet.transform.position = _movementController.PetAnchorRight.position + Vector3.right * 2;
            _pet.GetComponent<PetFollow>().StartFollow(_movementController.PetAnchorRight, 1.0f);
        }

        ApplyCharacterAbility(character.Ability);
        ApplyPetAbility(pet);

        if (DailyEventsManager.Instance.DailyEventDictionary != null)
        {
            ApplyDailyEventsAbility(DailyEventsManager.Instance.DailyEventDictionary);
        }

        if (DailyEventsManager.Instance.SpecialCharacterEnabled && character == DailyEventsManager.Instance.GetSelectedSpecialCharacter())
        {
            _movementController.ScoreMultiplierSum += 5;
        }
    }

    /// <summary>
    /// With a pet, DoubleJump raises jumps to 2 and Faster raises speed to 1.2, otherwise leaving
    /// the character's values; the other abilities are set outright. Without a pet, every pet bonus
    /// is turned off, and the timer is disabled with a 120 s period and no head start.
    /// </summary>
    private void ApplyPetAbility(PetData pd)
    {
        if (pd != null)
        {
            _movementController.MaxJumps = pd.Ability.DoubleJump ? 2 : _movementController.MaxJumps;
            _movementController.MaxSpeedMultiplier = pd.Ability.Faster ? 1.2f : _movementController.MaxSpeedMultiplier;
            _movementController.ScoreMultiplierSum = pd.Ability.ScoreMultiplierSum;
            // The coin collector runs only for chances above 0.001.
            _movementController.GetComponent<CoinCollectorController>().enabled = pd.Ability.CoinCollectChance > 0.001f;
            _movementController.GetComponent<CoinCollectorController>().SetCollectChance(pd.Ability.CoinCollectChance);
            _freeRevivesAmount = pd.Ability.FreeRevives;
            _petAbilityPowerUp = pd.Ability.ReceivePowerUp;
            _petAbilityPowerUpTime = pd.Ability.ReceivePowerUpTime;
            _petAbilityPowerUpEnabled = pd.Ability.ReceivePowerUp != null;
            _petAbilityPowerUpElapsedTime = 0.0f;
            _petAbilityHeadStart = pd.Ability.HeadStart;
        }
        else
        {
            _movementController.MaxJumps = _movementController.MaxJumps;
            _movementController.MaxSpeedMultiplier = _movementController.MaxSpeedMultiplier;
            _movementController.ScoreMultiplierSum = 0;
            _movementController.GetComponent<CoinCollectorController>().enabled = false;
            _freeRevivesAmount = 0;
            _petAbilityPowerUp = _powerUpHeadStart;
            _petAbilityPowerUpEnabled = false;
            _petAbilityPowerUpTime = 120;
            _petAbilityPowerUpElapsedTime = 0.0f;
            _petAbilityHeadStart = false;
        }
    }

    /// <summary>
    /// Sets jumps and speed per ability: the double-jump kinds get 2 jumps, the faster kinds 1.2
    /// speed, Slower 0.8; Resistent matches None here. A value not listed leaves both unchanged.
    /// </summary>
    private void ApplyCharacterAbility(CharacterData.CharacterAbility ability)
    {
        switch (ability)
        {
            case CharacterData.CharacterAbility.None:
                _movementController.MaxJumps = 1;
                _movementController.MaxSpeedMultiplier = 1;
                break;
            case CharacterData.CharacterAbility.DoubleJump:
                _movementController.MaxJumps = 2;
                _movementController.MaxSpeedMultiplier = 1;
                break;
            case CharacterData.CharacterAbility.Faster:
                _movementController.MaxJumps = 1;
                _movementController.MaxSpeedMultiplier = 1.2f;
                break;
            case CharacterData.CharacterAbility.Slower:
                _movementController.MaxJumps = 1;
                _movementController.MaxSpeedMultiplier = 0.8f;
                break;
            case CharacterData.CharacterAbility.Resistent:
                _movementController.MaxJumps = 1;
                _movementController.MaxSpeedMultiplier = 1;
                break;
            case CharacterData.CharacterAbility.FasterAndDoubleJump:
                _movementController.MaxJumps = 2;
                _movementController.MaxSpeedMultiplier = 1.2f;
                break;
            case CharacterData.CharacterAbility.FasterDoubleCoinsDoubleJump:
                _movementController.MaxJumps = 2;
                _movementController.MaxSpeedMultiplier = 1.2f;
                break;
        }
    }

    /// <summary>
    /// Skipped when there is no table, before the tutorial is done, in the first session or before
    /// 3 finished runs. Otherwise the manager applies the event to the movement controller, and the
    /// event UI is shown when the manager allows it, pausing a run and telling the manager it was
    /// shown.
    /// </summary>
    private void ApplyDailyEventsAbility(Dictionary<string, object> dic)
    {
        int runsCount = PlayerPrefs.GetInt(RunsCountSaveKey, 0);
        if (dic == null || !RunnerApp.Instance.PlayerProfile.TutorialDone || RunnerApp.Instance.GetSessionCount() <= 1 || runsCount < 3)
        {
            return;
        }
        DailyEventsManager.Instance.Apply(dic, _movementController);

        DailyEventsManager.EventData eventData = DailyEventsManager.Instance.CurrentEvent;
        if (eventData != null)
        {
            if (DailyEventsManager.Instance.CanShowUI())
            {
                _dailyEventsUIController.Setup(eventData);
                _dailyEventsUIController.Show();
                if (CurrentScreen == ScreenState.Game)
                {
                    PauseGame();
                }
                DailyEventsManager.Instance.UiDisplayed();
            }
            
        }
    }

    /// <summary>
    /// Shows the current event's UI without the checks, pause or UiDisplayed notice that
    /// ApplyDailyEventsAbility uses.
    /// </summary>
    private void ShowDailyEvent()
    {
        DailyEventsManager.EventData eventData = DailyEventsManager.Instance.CurrentEvent;
        if (eventData != null)
        {
            _dailyEventsUIController.Setup(eventData);
            _dailyEventsUIController.Show();
        }
    }
}
