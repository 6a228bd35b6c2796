/*
 * Keeps one app object alive across scene loads that owns the PlayerProfile, read at Awake from a
 * JSON save file through SaveDocument and written back whole by SaveGame. Small settings (session
 * count, music and sound flags, the purchase flag) live in PlayerPrefs as ints where 1 means on,
 * and each is saved as soon as it changes. The scene methods first set the values the next scene
 * reads, then load that scene by name. Start applies the stored sound settings and then opens the
 * Game scene through Home.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The app object of the Main scene, kept across scene loads: it holds the player profile and
/// the settings of the session, and switches between the scenes.
/// </summary>
public class RunnerApp : AppBase<RunnerApp>
{
    public static readonly string InMobiAppIdSaveKey = "InMobiAppIdSaveKey";
    public static readonly string InterstitialPrioritySaveKey = "InterstitialPrioritySaveKey";
    public static readonly string AdColonyZoneId = "vz0000000000000000000";

    /// <summary>
    /// PlayerPrefs keys for values stored as ints; for the flags, 1 means true and any other value
    /// false.
    /// </summary>
    private static readonly string SessionCountSaveKey = "SessionCountSaveKey";
    private static readonly string MusicEnabledSaveKey = "MusicEnabledSaveKey";
    private static readonly string SfxEnabledSaveKey = "SfxEnabledSaveKey";
    private static readonly string UserPurchasedIAPSaveKey = "UserPurchasedIAPSaveKey";
    private static readonly string SaveGameFileName = "profile.json";

    /// <summary>
    /// Game data set in the inspector and passed to the PlayerProfile constructor in Awake.
    /// </summary>
    [SerializeField]
    private List<PetData> _pets;

    [SerializeField]
    private List<CharacterData> _characters;

    [SerializeField]
    private List<MissionSetData> _missionSets;

    [SerializeField]
    private bool _forceMysteryBoxInGame;

    [SerializeField]
    private bool _forceCollectPetInMysteryBox;

    private int _sessionCount;
    /// <summary>
    /// Set by Home or RestartLevel just before the Game scene loads, and read back through
    /// IsRestart.
    /// </summary>
    private bool _restart;

    public PlayerProfile PlayerProfile { get; private set; }

    /// <summary>
    /// Every pet of the game, in display order.
    /// </summary>
    public List<PetData> Pets
    {
        get { return _pets; }
    }

    public bool PetsServerEnabled { get; set; }

    public bool FreeCoinsServerEnabled { get; set; }

    public float MysteryBoxChance { get; set; }

    public bool ForceMysteryBoxInGame
    {
        get { return _forceMysteryBoxInGame; }
    }

    public bool ForceCollectPetInMysteryBox
    {
        get { return _forceCollectPetInMysteryBox; }
    }

    public int DisplayedAdsThisSession { get; set; }

    public DateTime LastAdDisplayedTime { get; set; }

    public bool ShowContinueButton { get; private set; }

    public string StoreCategory { get; private set; }

    public bool BackToHome { get; private set; }

    private static string SaveGamePath
    {
        // Awake and SaveGame both use this path, so the file that is read is the one that was last
        // written.
        get { return Path.Combine(Engine.DataDir, SaveGameFileName); }
    }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);

        // A fresh profile built from the game data; with no save file it is used as is, so a first
        // launch starts from its defaults.
        PlayerProfile = new PlayerProfile(_pets, _characters, _missionSets);
        if (File.Exists(SaveGamePath))
        {
            SaveDocument document = SaveDocument.FromText(File.ReadAllText(SaveGamePath));
            PlayerProfile.Load(document.Root, document);
        }

        // Counts this launch before anything reads it: with nothing stored, the default 0 gives 1,
        // and the next launch reads 1 and stores 2. Saving at once keeps the count even if the app
        // closes before any other save.
        _sessionCount = PlayerPrefs.GetInt(SessionCountSaveKey, 0) + 1;
        PlayerPrefs.SetInt(SessionCountSaveKey, _sessionCount);
        PlayerPrefs.Save();

        // The stored server value until the config is fetched again; RunnerController sets the pets flag.
        PetsServerEnabled = true;
        FreeCoinsServerEnabled = PlayerPrefs.GetInt(RunnerController.FreeCoinsSaveKey, 0) == 1;
        MysteryBoxChance = 0.15f;
    }

    private void Start()
    {
        if (SoundManager.Instance != null)
        {
            // Applied before Home so the first scene already plays with the stored choices.
            SoundManager.Instance.EnableBGM = IsMusicEnabled();
            SoundManager.Instance.EnableSFX = IsSfxEnabled();
        }
        Home();
    }

    public void SaveGame()
    {
        // A new document is built from the profile and replaces the whole file; nothing is merged
        // with what was stored before.
        SaveDocument document = new SaveDocument();
        PlayerProfile.Save(document.Root, document);
        File.WriteAllText(SaveGamePath, document.ToText());
    }

    /// <summary>
    /// 1 in the first session after install, counting each start of the app.
    /// </summary>
    public int GetSessionCount()
    {
        return _sessionCount;
    }

    public bool IsMusicEnabled()
    {
        // With no stored value, the default 1 turns music on for a new install; SetMusicSettings
        // later writes 1 or 0.
        return PlayerPrefs.GetInt(MusicEnabledSaveKey, 1) == 1;
    }

    public bool IsSfxEnabled()
    {
        return PlayerPrefs.GetInt(SfxEnabledSaveKey, 1) == 1;
    }

    public void SetMusicSettings(bool enabled)
    {
        // Stored and saved right away, then passed to the SoundManager if there is one, so the
        // change is heard at once and kept for the next launch.
        PlayerPrefs.SetInt(MusicEnabledSaveKey, enabled ? 1 : 0);
        PlayerPrefs.Save();
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.EnableBGM = enabled;
        }
    }

    public void SetSfxSettings(bool enabled)
    {
        PlayerPrefs.SetInt(SfxEnabledSaveKey, enabled ? 1 : 0);
        PlayerPrefs.Save();
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.EnableSFX = enabled;
        }
    }

    public bool UserPurchasedIAP()
    {
        return PlayerPrefs.GetInt(UserPurchasedIAPSaveKey, 0) == 1;
    }

    public void IAPItemPurchased()
    {
        PlayerPrefs.SetInt(UserPurchasedIAPSaveKey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True when the Game scene was loaded by RestartLevel, which goes straight into a run.
    /// </summary>
    public bool IsRestart()
    {
        return _restart;
    }

    public void Home()
    {
        _restart = false;
        Application.LoadLevel("Game");
    }

    public void RestartLevel()
    {
        _restart = true;
        Application.LoadLevel("Game");
    }

    public void Store(bool showContinueButton, string category)
    {
        // Set before the load so the Store scene can read them; they keep these values until a
        // later call changes them, and PetsScreen leaves StoreCategory as it is.
        ShowContinueButton = showContinueButton;
        StoreCategory = category;
        Application.LoadLevel("Store");
    }

    public void PetsScreen(bool showContinueButton, bool backToHome)
    {
        ShowContinueButton = showContinueButton;
        BackToHome = backToHome;
        Application.LoadLevel("Pets");
    }

    public void BonusRound()
    {
        Application.LoadLevel("BonusRound");
    }
}
