/*
 * Keeps the player's persistent progress and converts it to and from SaveObject trees. Characters,
 * pets, power-up counts and upgrade levels are stored under asset names with any clone suffix
 * removed. Name-to-asset dictionaries, filled from the constructor lists and from each setter
 * call, turn the equipped names back into assets. Mission sets are taken in order from the
 * constructor's list: an index picks the current MissionSet, and completing it can raise
 * ScoreMultiplier and builds the next one. Load overwrites only the entries present in the save,
 * then recreates the current mission set from the loaded index before applying its saved state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved state: coins, best score, power-ups, characters, pets, eggs and missions.
/// Assets are kept by name; the catalogues from RunnerApp turn saved names back into assets.
/// </summary>
public class PlayerProfile : ISaveable
{
    public const int MaxPowerUpUpgradeLevel = 5;
    private const int InitialPetSlots = 4;

    private static readonly string SaveTagSoftCurrency = "SoftCurrency";
    private static readonly string SaveTagScore = "Score";
    private static readonly string SaveTagDoubleCoins = "DoubleCoins";
    private static readonly string SaveTagExtraLifes = "ExtraLifes";
    private static readonly string SaveTagScoreMultiplier = "ScoreMultiplier";
    private static readonly string SaveTagSkippedMissions = "SkippedMissions";
    private static readonly string SaveTagTutorialDone = "TutorialDone";
    private static readonly string SaveTagSocialLoginPrize = "SocialLoginPrizeGiven";
    private static readonly string SaveTagPetSlots = "PetSlots";
    private static readonly string SaveTagPowerUps = "PowerUps";
    private static readonly string SaveTagUpgrades = "Upgrades";
    private static readonly string SaveTagCharacters = "Characters";
    private static readonly string SaveTagEquippedCharacter = "EquippedCharacter";
    private static readonly string SaveTagPets = "Pets";
    private static readonly string SaveTagUnlockedPets = "UnlockedPets";
    private static readonly string SaveTagEquippedPet = "EquippedPet";
    private static readonly string SaveTagPendingItems = "PendingItems";
    private static readonly string SaveTagMissionSetIndex = "MissionSetIndex";
    private static readonly string SaveTagMissionSet = "MissionSet";
    private static readonly string SaveTagName = "Name";
    private static readonly string SaveTagCount = "Count";

    /// <summary>
    /// These are filled by the constructor and by every setter, so lookups by saved name can find
    /// the asset. When two assets share a name, the last one wins.
    /// </summary>
    private readonly Dictionary<string, PetData> _petAssets = new Dictionary<string, PetData>();
    private readonly Dictionary<string, CharacterData> _characterAssets = new Dictionary<string, CharacterData>();
    private readonly List<MissionSetData> _missionSets;

    private int _softCurrency;
    private Dictionary<string, int> _powerUps = new Dictionary<string, int>();
    private Dictionary<string, int> _upgrades = new Dictionary<string, int>();
    private List<string> _characters = new List<string>();
    private string _equippedCharacter = string.Empty;
    private Dictionary<string, int> _pets = new Dictionary<string, int>();
    private List<string> _unlockedPets = new List<string>();
    private string _equippedPet = string.Empty;
    private int _missionSetIndex;

    public event Action<int, int> EventSoftCurrencyChanged;
    public event Action<PetData> EventPetEquiped;

    public PlayerProfile(List<PetData> pets, List<CharacterData> characters, List<MissionSetData> missionSets)
    {
        // _missionSets must be assigned before CreateMissionSet runs at the end of the
        // constructor.
        pets.ForEach(p => _petAssets[Key(p)] = p);
        characters.ForEach(c => _characterAssets[Key(c)] = c);
        _missionSets = missionSets;
        PendingItems = new List<PendingItem>();
        PetSlots = InitialPetSlots;
        ScoreMultiplier = 1;
        CreateMissionSet();
    }

    /// <summary>
    /// Every change raises EventSoftCurrencyChanged with the new total and the amount added
    /// (negative when spent).
    /// </summary>
    public int SoftCurrency
    {
        get { return _softCurrency; }
        set
        {
            // Setting 100 to 70 raises (70, -30). Setting the same value raises nothing.
            int added = value - _softCurrency;
            _softCurrency = value;
            if (added != 0 && EventSoftCurrencyChanged != null)
            {
                EventSoftCurrencyChanged(_softCurrency, added);
            }
        }
    }

    public int Score { get; set; }

    public bool DoubleCoins { get; set; }

    public int ExtralLifes { get; set; }

    /// <summary>
    /// The base score multiplier: 1, then the reward of the last mission set completed.
    /// </summary>
    public int ScoreMultiplier { get; private set; }

    public int SkippedMissions { get; set; }

    public bool TutorialDone { get; set; }

    public bool SocialLoginPrizeGiven { get; set; }

    public int PetSlots { get; set; }

    /// <summary>
    /// Eggs waiting to hatch; they do not take pet slots.
    /// </summary>
    public List<PendingItem> PendingItems { get; private set; }

    /// <summary>
    /// Null once every mission set is completed.
    /// </summary>
    public MissionSet CurrentMissionSet { get; private set; }

    public int GetPowerUpQuantity(PowerUp powerUp)
    {
        return Count(_powerUps, Key(powerUp));
    }

    public void SetPowerUpQuantity(PowerUp powerUp, int quantity)
    {
        _powerUps[Key(powerUp)] = quantity;
    }

    /// <summary>
    /// Power-ups never stored report a quantity and upgrade level of 0.
    /// </summary>
    public int GetPowerUpUpgradeLevel(PowerUp powerUp)
    {
        return Count(_upgrades, Key(powerUp));
    }

    public void SetPowerUpUpgradeLevel(PowerUp powerUp, int level)
    {
        // The level is clamped, so 7 is stored as 5 and -1 as 0.
        _upgrades[Key(powerUp)] = Mathf.Clamp(level, 0, MaxPowerUpUpgradeLevel);
    }

    public bool IsCharacterOwned(CharacterData character)
    {
        return _characters.Contains(Key(character));
    }

    public void SetCharacterOwned(CharacterData character, bool owned)
    {
        // Removing before adding keeps at most one entry per name, whatever the previous state.
        string key = Key(character);
        _characterAssets[key] = character;
        _characters.Remove(key);
        if (owned)
        {
            _characters.Add(key);
        }
    }

    public bool IsCharacterEquipped(CharacterData character)
    {
        return _equippedCharacter == Key(character);
    }

    public void SetCharacterEquipped(CharacterData character, bool equipped)
    {
        string key = Key(character);
        _characterAssets[key] = character;
        // Equipping replaces the current character. Unequipping only clears it when this character
        // is the equipped one.
        if (equipped || _equippedCharacter == key)
        {
            _equippedCharacter = equipped ? key : string.Empty;
        }
    }

    public CharacterData GetEquippedCharacter()
    {
        CharacterData character;
        // Returns null when nothing is equipped or the saved name has no known asset.
        return _characterAssets.TryGetValue(_equippedCharacter, out character) ? character : null;
    }

    public int PetCount(PetData pet)
    {
        return Count(_pets, Key(pet));
    }

    /// <summary>
    /// A negative amount takes copies away (sold or used in an evolution), never below zero; the
    /// equipped pet stays equipped.
    /// </summary>
    public void CollectPet(PetData pet, int amount)
    {
        string key = Key(pet);
        _petAssets[key] = pet;
        // Two copies minus five leaves 0. The entry stays at zero, so the pet still counts as
        // unlocked.
        _pets[key] = Mathf.Max(0, PetCount(pet) + amount);
        if (amount > 0 && !_unlockedPets.Contains(key))
        {
            _unlockedPets.Add(key);
        }
    }

    public bool IsPetEquipped(PetData pet)
    {
        return _equippedPet == Key(pet);
    }

    public void SetPetEquipped(PetData pet, bool equipped)
    {
        string key = Key(pet);
        _petAssets[key] = pet;
        // EventPetEquiped is raised on every equip, even when this pet was already equipped.
        if (equipped)
        {
            _equippedPet = key;
            if (EventPetEquiped != null)
            {
                EventPetEquiped(pet);
            }
        }
        else if (_equippedPet == key)
        {
            _equippedPet = string.Empty;
        }
    }

    public PetData GetEquippedPet()
    {
        PetData pet;
        return _petAssets.TryGetValue(_equippedPet, out pet) ? pet : null;
    }

    public int GetTotalPetsCount()
    {
        int total = 0;
        // This counts copies, not kinds, so two copies of one pet count as 2.
        foreach (int count in _pets.Values)
        {
            total += count;
        }
        return total;
    }

    /// <summary>
    /// Kinds of pet owned now.
    /// </summary>
    public int GetTotalUniquePets()
    {
        int total = 0;
        foreach (int count in _pets.Values)
        {
            total += count > 0 ? 1 : 0;
        }
        return total;
    }

    /// <summary>
    /// Kinds of pet ever collected, sold ones included.
    /// </summary>
    public int GetTotalUnlockedPets()
    {
        return _unlockedPets.Count;
    }

    /// <summary>
    /// Highest tier among the pets owned; Common when none is.
    /// </summary>
    public PetData.PetTier GetMaxTierPet()
    {
        PetData.PetTier tier = PetData.PetTier.Common;
        foreach (KeyValuePair<string, int> pet in _pets)
        {
            // Pets with no known asset are skipped. Tiers are compared by their enum order.
            if (pet.Value > 0 && _petAssets.ContainsKey(pet.Key) && _petAssets[pet.Key].Tier > tier)
            {
                tier = _petAssets[pet.Key].Tier;
            }
        }
        return tier;
    }

    public int EmptySlots()
    {
        // With 4 slots and 3 copies owned, this gives 1. Pending eggs are not counted.
        return PetSlots - GetTotalPetsCount();
    }

    /// <summary>
    /// Takes the set's reward as the new score multiplier and moves on to the next set.
    /// </summary>
    public void CompleteCurrentMissionSet()
    {
        if (CurrentMissionSet == null)
        {
            return;
        }
        // Taking the larger value means a smaller reward never lowers the multiplier: with 2 and a
        // reward of 3 the result is 3. After the last set, CurrentMissionSet is null and later
        // calls do nothing.
        ScoreMultiplier = Mathf.Max(ScoreMultiplier, CurrentMissionSet.Data.MultiplierReward);
        _missionSetIndex++;
        CreateMissionSet();
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject[SaveTagSoftCurrency] = _softCurrency;
        saveObject[SaveTagScore] = Score;
        saveObject[SaveTagDoubleCoins] = DoubleCoins;
        saveObject[SaveTagExtraLifes] = ExtralLifes;
        saveObject[SaveTagScoreMultiplier] = ScoreMultiplier;
        saveObject[SaveTagSkippedMissions] = SkippedMissions;
        saveObject[SaveTagTutorialDone] = TutorialDone;
        saveObject[SaveTagSocialLoginPrize] = SocialLoginPrizeGiven;
        saveObject[SaveTagPetSlots] = PetSlots;
        // Counts are saved as arrays of Name/Count objects, and name lists as arrays of strings.
        saveObject[SaveTagPowerUps] = SaveCounts(_powerUps);
        saveObject[SaveTagUpgrades] = SaveCounts(_upgrades);
        saveObject[SaveTagCharacters] = SaveNames(_characters);
        saveObject[SaveTagEquippedCharacter] = _equippedCharacter;
        saveObject[SaveTagPets] = SaveCounts(_pets);
        saveObject[SaveTagUnlockedPets] = SaveNames(_unlockedPets);
        saveObject[SaveTagEquippedPet] = _equippedPet;

        // Each pending item writes itself into its own SaveObject.
        SaveArray pendingItems = new SaveArray();
        foreach (PendingItem item in PendingItems)
        {
            SaveObject itemSave = new SaveObject();
            item.Save(itemSave, document);
            pendingItems.Add(itemSave);
        }
        saveObject[SaveTagPendingItems] = pendingItems;

        saveObject[SaveTagMissionSetIndex] = _missionSetIndex;
        // When every set is completed, only the index is saved.
        if (CurrentMissionSet != null)
        {
            SaveObject missionSetSave = new SaveObject();
            CurrentMissionSet.Save(missionSetSave, document);
            saveObject[SaveTagMissionSet] = missionSetSave;
        }
    }

    /// <summary>
    /// Absent entries keep the values of a new profile.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _softCurrency = ReadInt(saveObject, SaveTagSoftCurrency, _softCurrency);
        Score = ReadInt(saveObject, SaveTagScore, Score);
        DoubleCoins = ReadBool(saveObject, SaveTagDoubleCoins, DoubleCoins);
        ExtralLifes = ReadInt(saveObject, SaveTagExtraLifes, ExtralLifes);
        ScoreMultiplier = ReadInt(saveObject, SaveTagScoreMultiplier, ScoreMultiplier);
        SkippedMissions = ReadInt(saveObject, SaveTagSkippedMissions, SkippedMissions);
        TutorialDone = ReadBool(saveObject, SaveTagTutorialDone, TutorialDone);
        SocialLoginPrizeGiven = ReadBool(saveObject, SaveTagSocialLoginPrize, SocialLoginPrizeGiven);
        PetSlots = ReadInt(saveObject, SaveTagPetSlots, PetSlots);
        // Loaded counts overwrite the entries with the same name. Loaded names are appended to the
        // lists.
        LoadCounts(saveObject[SaveTagPowerUps] as SaveArray, _powerUps);
        LoadCounts(saveObject[SaveTagUpgrades] as SaveArray, _upgrades);
        LoadNames(saveObject[SaveTagCharacters] as SaveArray, _characters);
        _equippedCharacter = ReadString(saveObject, SaveTagEquippedCharacter, _equippedCharacter);
        LoadCounts(saveObject[SaveTagPets] as SaveArray, _pets);
        LoadNames(saveObject[SaveTagUnlockedPets] as SaveArray, _unlockedPets);
        _equippedPet = ReadString(saveObject, SaveTagEquippedPet, _equippedPet);

        // Entries that are not SaveObjects are skipped. Loaded items are appended to PendingItems.
        SaveArray pendingItems = saveObject[SaveTagPendingItems] as SaveArray;
        for (int i = 0; pendingItems != null && i < pendingItems.Count; i++)
        {
            SaveObject itemSave = pendingItems[i] as SaveObject;
            if (itemSave != null)
            {
                PendingItem item = new PendingItem();
                item.Load(itemSave, document);
                PendingItems.Add(item);
            }
        }

        _missionSetIndex = ReadInt(saveObject, SaveTagMissionSetIndex, _missionSetIndex);
        // The set is rebuilt from the loaded index before its saved progress is applied. If the
        // index is past the end, the saved set is ignored.
        CreateMissionSet();
        SaveObject missionSetSave = saveObject[SaveTagMissionSet] as SaveObject;
        if (CurrentMissionSet != null && missionSetSave != null)
        {
            CurrentMissionSet.Load(missionSetSave, document);
        }
    }

    private void CreateMissionSet()
    {
        // Each set is built fresh from its data asset, so nothing is kept from the previous set.
        CurrentMissionSet = _missionSetIndex < _missionSets.Count ? new MissionSet(_missionSets[_missionSetIndex]) : null;
    }

    /// <summary>
    /// Copies made by Instantiate count as their original.
    /// </summary>
    private static string Key(UnityEngine.Object asset)
    {
        // "Cat(Clone)" becomes "Cat", so a spawned copy and its asset share one key.
        return asset.name.Replace("(Clone)", string.Empty);
    }

    private static int Count(Dictionary<string, int> counts, string key)
    {
        int count;
        return counts.TryGetValue(key, out count) ? count : 0;
    }

    private static int ReadInt(SaveObject saveObject, string tag, int defaultValue)
    {
        // Missing tags keep the default passed in, which is the new-profile value during Load.
        return saveObject.ContainsKey(tag) ? (int)saveObject[tag] : defaultValue;
    }

    private static bool ReadBool(SaveObject saveObject, string tag, bool defaultValue)
    {
        return saveObject.ContainsKey(tag) ? (bool)saveObject[tag] : defaultValue;
    }

    private static string ReadString(SaveObject saveObject, string tag, string defaultValue)
    {
        return saveObject.ContainsKey(tag) ? (string)saveObject[tag] : defaultValue;
    }

    private static SaveArray SaveCounts(Dictionary<string, int> counts)
    {
        SaveArray array = new SaveArray();
        foreach (KeyValuePair<string, int> pair in counts)
        {
            SaveObject entry = new SaveObject();
            entry[SaveTagName] = pair.Key;
            entry[SaveTagCount] = pair.Value;
            array.Add(entry);
        }
        return array;
    }

    private static void LoadCounts(SaveArray array, Dictionary<string, int> counts)
    {
        for (int i = 0; array != null && i < array.Count; i++)
        {
            SaveObject entry = array[i] as SaveObject;
            if (entry != null)
            {
                // A duplicate name in the save overwrites the earlier count.
                counts[(string)entry[SaveTagName]] = (int)entry[SaveTagCount];
            }
        }
    }

    private static SaveArray SaveNames(List<string> names)
    {
        SaveArray array = new SaveArray();
        names.ForEach(name => array.Add(name));
        return array;
    }

    private static void LoadNames(SaveArray array, List<string> names)
    {
        for (int i = 0; array != null && i < array.Count; i++)
        {
            names.Add((string)array[i]);
        }
    }
}
