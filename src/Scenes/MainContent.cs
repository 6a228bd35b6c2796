/*
 * Fills the managers under a Main scene root with content by finding each component and setting
 * its private serialized fields by name through SceneBuilder. Fill first loads GameContent, then
 * builds the pets, the evolve rules, the mission sets, the store catalogue, the daily event data
 * and the music. Catalogue also publishes the egg, slot, evolve and coin-pack store items as
 * static properties. Those properties stay null until Fill has run, so any builder that reads
 * them, such as the pets screen, has to run after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The Main scene managers' content in its plainest form: pets of each tier with their prefabs, egg
// and evolve chances, mission sets using every mission kind, the store catalogue, daily event icons,
// letters and special character, and the music. Characters, power-ups and prize items come from
// GameContent. The store and pet screens take the items they offer from here.
public static class MainContent
{
    /// <summary>
    /// Set only inside Catalogue; null until Fill has run.
    /// </summary>
    public static StoreItemEgg Egg { get; private set; }
    public static StoreItemEgg RareEgg { get; private set; }
    public static StoreItemPetSlot PetSlot { get; private set; }
    public static StoreItemEvolve Evolve { get; private set; }
    /// <summary>
    /// The same instances also lead the currency category, so the pets screen and the store offer
    /// identical objects.
    /// </summary>
    public static List<StoreItemSoftCurrency> CoinPacks { get; private set; }

    /// <summary>
    /// The root must hold a RunnerApp, PetManager, StoreManager with its StoreData,
    /// DefaultNotifications, DailyEventsManager and a SoundManager whose music list already exists.
    /// Find throws if any of them is absent.
    /// </summary>
    public static void Fill(GameObject main)
    {
        // Has to come first, because Pet, TimeSum and the catalogue read sounds, models, power-ups
        // and characters from GameContent.
        GameContent.Load();

        // After the tier, the arguments are field-name and value pairs applied to the pet's
        // ability object, so Fox gets _coinCollectChance = 0.3.
        PetData fox = Pet("Fox", PetData.PetTier.Common, "_coinCollectChance", 0.3f);
        PetData cat = Pet("Cat", PetData.PetTier.Common, "_freeRevives", 1);
        PetData owl = Pet("Owl", PetData.PetTier.Rare, "_doubleJump", true);
        PetData dragon = Pet("Dragon", PetData.PetTier.SuperRare, "_scoreMultiplierSum", 1f, "_headStart", true);
        // Phoenix receives the Invencible power-up for a _receivePowerUpTime of 20.
        PetData phoenix = Pet("Phoenix", PetData.PetTier.Legend, "_faster", true, "_receivePowerUp", GameContent.Invencible, "_receivePowerUpTime", 20f);
        // Runs after Dragon exists and appends one entry to its ability's _powerUpTimeSum list,
        // adding 3 to the HeadStart time.
        TimeSum(dragon, GameContent.HeadStart, 3f);

        RunnerApp app = Find<RunnerApp>(main);
        SceneBuilder.Set(app, "_pets", new List<PetData> { fox, cat, owl, dragon, phoenix });
        SceneBuilder.Set(app, "_characters", GameContent.Characters);

        PetManager pets = Find<PetManager>(main);
        // Weights are matched to tiers by position: a normal egg gives 0.6 Common, 0.3 Rare, 0.08
        // SuperRare and 0.02 Legend. The rare egg's 0 for Common means it never yields a Common
        // pet.
        SceneBuilder.Set(pets, "_eggChance", Chances(0.6f, 0.3f, 0.08f, 0.02f));
        SceneBuilder.Set(pets, "_rareEggChance", Chances(0f, 0.6f, 0.3f, 0.1f));
        // Fox with Cat gives Owl at chance 1. Both combine lists of the second and third rules
        // hold a single pet, giving Owl to Dragon at 0.5 and Dragon to Phoenix at 0.3.
        SceneBuilder.Set(pets, "_evolve", new List<PetManager.PetEvolve>
        {
            Fusion(1f, new[] { fox, cat }, owl), Fusion(0.5f, new[] { owl }, dragon), Fusion(0.3f, new[] { dragon }, phoenix)
        });

        // Four sets of three missions each, with reward multipliers from 2 to 5 and skip costs
        // from 300 to 1200. The store's Skip items point at these sets by list index.
        List<MissionSetData> missionSets = new List<MissionSetData>
        {
            MissionSet(2, 300, Mission<MissionCollectCoinsData>("missionCollectCoins", 30), Movement(MissionPerformMovementsData.MovementType.Jump, "missionJump", 5),
                Mission<MissionGetScoreData>("missionGetScore", 1000f)),
            MissionSet(3, 600, Movement(MissionPerformMovementsData.MovementType.Dodge, "missionDodge", 10), Mission<MissionCollectPowerUpsData>("missionCollectPowerUps", 2),
                Mission<MissionSpendCoinsData>("missionSpendCoins", 200)),
            MissionSet(4, 900, Mission<MissionUsePowerUpsData>("missionUsePowerUps", 1), Mission<MissionDestroyObstaclesData>("missionDestroyObstacles", 3),
                Mission<MissionBuyItemsData>("missionBuyItems", 1f, "_items", null)),
            MissionSet(5, 1200, Mission<MissionBeatFriendsData>("missionBeatFriends", 1), Movement(MissionPerformMovementsData.MovementType.Slide, "missionSlide", 5),
                Mission<MissionCollectCoinsData>("missionCollectCoins", 200))
        };
        SceneBuilder.Set(app, "_missionSets", missionSets);

        // Replaces the empty category list the scene builder put on StoreData, so StoreData must
        // already be non-null.
        SceneBuilder.Set(Find<StoreManager>(main).StoreData, "_categories", Catalogue());
        SceneBuilder.Set(Find<DefaultNotifications>(main), "_messageTextIds", new[] { "notificationComeBack" });

        DailyEventsManager events = Find<DailyEventsManager>(main);
        // Both pack multipliers are 1.4, so an event raises a 5000-coin pack to 7000.
        SceneBuilder.Set(events, "_coinsPackMultiplier", 1.4f);
        SceneBuilder.Set(events, "_revivePackMultiplier", 1.4f);
        // Every character, so one that is not equipped is always there to pick.
        List<DailyEventsManager.SpecialCharacter> specials = new List<DailyEventsManager.SpecialCharacter>();
        // The description key is "item" followed by the character's name, and the image is looked
        // up as "EventCharacterDay" followed by the same name.
        foreach (CharacterData character in GameContent.Characters)
        {
            DailyEventsManager.SpecialCharacter special = new DailyEventsManager.SpecialCharacter();
            SceneBuilder.Set(special, "_description", "item" + character.name);
            SceneBuilder.Set(special, "_character", character);
            // Only the texture's name is stored, not the texture itself.
            SceneBuilder.Set(special, "_imageName", GameContent.Image("EventCharacterDay" + character.name).name);
            specials.Add(special);
        }
        SceneBuilder.Set(events, "_specialCharacters", specials);
        List<DailyEventsManager.EventIcon> icons = new List<DailyEventsManager.EventIcon>();
        // One icon for each EventType value, found by the enum value's name prefixed with "Event".
        foreach (DailyEventsManager.EventType type in Enum.GetValues(typeof(DailyEventsManager.EventType)))
        {
            DailyEventsManager.EventIcon icon = new DailyEventsManager.EventIcon();
            SceneBuilder.Set(icon, "_event", type);
            SceneBuilder.Set(icon, "_imageName", GameContent.Image("Event" + type).name);
            icons.Add(icon);
        }
        SceneBuilder.Set(events, "_eventsIcon", icons);
        // A collect-the-word event finds each letter by the last character of a texture's name.
        List<Texture2D> letters = new List<Texture2D>();
        // Twenty-six textures, LetterA to LetterZ, in alphabetical order.
        for (char c = 'A'; c <= 'Z'; c++)
        {
            letters.Add(GameContent.Image("Letter" + c));
        }
        SceneBuilder.Set(events, "_letters", letters);

        SoundManager sound = Find<SoundManager>(main);
        // Replaces the empty music array; the SoundManager's _backgroundMusicList must already
        // exist.
        sound._backgroundMusicList._backgroundMusics = new[] { Music(RunnerController.IntroBG), Music(RunnerController.VillageBG) };
    }

    /// <summary>
    /// Includes inactive children, because the scene root is kept inactive while it is filled.
    /// Takes the first match and throws when none exists.
    /// </summary>
    private static T Find<T>(GameObject main) where T : Component
    {
        return main.GetComponentsInChildren<T>(true)[0];
    }

    // A pet with its game, UI and preview prefabs registered under the names PetData loads.
    private static PetData Pet(string name, PetData.PetTier tier, params object[] ability)
    {
        // For Fox, the asset is named PetFox and the text keys are petFox, petFoxDetails and
        // petFoxDesc.
        PetData pet = ScriptableObject.CreateInstance<PetData>();
        pet.name = "Pet" + name;
        SceneBuilder.Set(pet, "_tier", tier);
        SceneBuilder.Set(pet, "_name", "pet" + name);
        SceneBuilder.Set(pet, "_details", "pet" + name + "Details");
        SceneBuilder.Set(pet, "_description", "pet" + name + "Desc");
        SceneBuilder.Set(pet, "_sound", GameContent.Sound("Pet" + name));
        // Applies the name-value pairs from the caller to the ability object, not to the pet.
        SceneBuilder.SetFields(pet.Ability, ability);
        foreach (string suffix in new[] { "", "UI", "Preview" })
        {
            // For Fox this sets _petPrefabName, _petUIPrefabName and _petPreviewPrefabName to
            // PetFox, PetFoxUI and PetFoxPreview.
            SceneBuilder.Set(pet, "_pet" + suffix + "PrefabName", pet.name + suffix);
            GameObject model = GameContent.Model(pet.name + suffix);
            // Only the in-game model, with the empty suffix, gets PetFollow; the UI and preview
            // models stay without it.
            if (suffix.Length == 0)
            {
                model.AddComponent<PetFollow>();
            }
        }
        return pet;
    }

    private static void TimeSum(PetData pet, PowerUp powerUp, float extraTime)
    {
        // Reads the list as a plain IList and creates its element type through reflection, passing
        // true so a non-public parameterless constructor is allowed. The field must already hold a
        // generic list.
        IList sums = SceneBuilder.Get<IList>(pet.Ability, "_powerUpTimeSum");
        object sum = Activator.CreateInstance(sums.GetType().GetGenericArguments()[0], true);
        SceneBuilder.Set(sum, "_powerUp", powerUp);
        SceneBuilder.Set(sum, "_extraTime", extraTime);
        sums.Add(sum);
    }

    // Weights of Common, Rare, SuperRare and Legend.
    private static List<PetManager.PetTierChance> Chances(params float[] weights)
    {
        List<PetManager.PetTierChance> chances = new List<PetManager.PetTierChance>();
        // Index i becomes the tier value, so the weights must follow the PetTier order.
        for (int i = 0; i < weights.Length; i++)
        {
            PetManager.PetTierChance chance = new PetManager.PetTierChance();
            SceneBuilder.Set(chance, "_tier", (PetData.PetTier)i);
            SceneBuilder.Set(chance, "_chance", weights[i]);
            chances.Add(chance);
        }
        return chances;
    }

    // Any two of the pets give the result.
    private static PetManager.PetEvolve Fusion(float chance, PetData[] pets, PetData result)
    {
        // Each side gets its own copy of the pet list, so later edits to one side do not reach the
        // other.
        PetManager.PetEvolve evolve = new PetManager.PetEvolve();
        SceneBuilder.Set(evolve, "_chance", chance);
        SceneBuilder.Set(evolve, "_combineA", new List<PetData>(pets));
        SceneBuilder.Set(evolve, "_combineB", new List<PetData>(pets));
        SceneBuilder.Set(evolve, "_result", new List<PetData> { result });
        return evolve;
    }

    private static MissionSetData MissionSet(int multiplier, int skipCost, params MissionData[] missions)
    {
        MissionSetData set = new MissionSetData();
        // Copies the array, so the set does not share storage with the caller's params array.
        SceneBuilder.Set(set, "_missionsData", new List<MissionData>(missions));
        SceneBuilder.Set(set, "_multiplierReward", multiplier);
        SceneBuilder.Set(set, "_costToSkipMissions", skipCost);
        return set;
    }

    // The text key formats the total; a null item list counts every purchase.
    private static T Mission<T>(string text, object total, params object[] fields) where T : MissionData
    {
        // The total is passed as an object so each call can supply the type its mission's _total
        // uses, such as 1000f for score or 30 for coins. The text key doubles as the asset name,
        // so both coin missions are named missionCollectCoins.
        T mission = ScriptableObject.CreateInstance<T>();
        mission.name = text;
        SceneBuilder.Set(mission, "_textFormat", text);
        SceneBuilder.Set(mission, "_progressTextFormat", "missionProgress");
        SceneBuilder.Set(mission, "_total", total);
        SceneBuilder.SetFields(mission, fields);
        return mission;
    }

    private static MissionPerformMovementsData Movement(MissionPerformMovementsData.MovementType movement, string text, int total)
    {
        // Adds the movement kind as one more field pair on top of the common mission fields.
        return Mission<MissionPerformMovementsData>(text, total, "_movement", movement);
    }

    private static List<StoreCategory> Catalogue()
    {
        // The last arguments are field pairs, as in Pet. These three items are reused by the
        // Starter Pack, so the same instances appear twice in the catalogue.
        StoreItemPowerUp headStart = GameContent.StoreItem<StoreItemPowerUp>("HeadStart", 200, null, "_powerUp", GameContent.HeadStart);
        StoreItemPowerUp multiplier = GameContent.StoreItem<StoreItemPowerUp>("ScoreMultiplier", 200, null, "_powerUp", GameContent.ScoreMultiplier);
        StoreItemPowerUp invencible = GameContent.StoreItem<StoreItemPowerUp>("Invencible", 200, null, "_powerUp", GameContent.Invencible);
        StoreItemRevive revive = GameContent.RevivePacks[0];
        // Only these items pass a third argument, and their _quantity is 5000 and 20000.
        CoinPacks = new List<StoreItemSoftCurrency>
        {
            GameContent.StoreItem<StoreItemSoftCurrency>("Coins5000", 0, "coins_5000", "_quantity", 5000),
            GameContent.StoreItem<StoreItemSoftCurrency>("Coins20000", 0, "coins_20000", "_quantity", 20000)
        };
        // The normal egg sets hatch times of 30 and 60; the rare egg sets only _rare.
        Egg = GameContent.StoreItem<StoreItemEgg>("PetEgg", 500, null, "_fastHatchTime", 30, "_mediumHatchTime", 60);
        RareEgg = GameContent.StoreItem<StoreItemEgg>("RarePetEgg", 2000, null, "_rare", true);
        PetSlot = GameContent.StoreItem<StoreItemPetSlot>("PetSlot", 1000, null);
        Evolve = GameContent.StoreItem<StoreItemEvolve>("PetEvolve", 500, null);
        // Starts with the coin packs, then adds the free coins and the two offer items that
        // GameContent holds.
        List<StoreItemData> currency = new List<StoreItemData>(CoinPacks)
        {
            GameContent.StoreItem<StoreItemFreeCoins>("FreeCoins", 0, null), GameContent.SingleTimeHomeOffer.StoreItem, GameContent.SpecialPackOffer.StoreItem
        };
        // Six categories in display order; only the characters category passes true for list
        // preview. GameContent.Characters needs at least two entries.
        return new List<StoreCategory>
        {
            Category("storeItemCategoryCharacters", true,
                GameContent.StoreItem<StoreItemCharacter>("Ninja", 0, null, "_character", GameContent.Characters[0], "_preview", true),
                GameContent.StoreItem<StoreItemCharacter>("NinjaGirl", 2000, null, "_character", GameContent.Characters[1], "_preview", true)),
            Category("storeItemCategoryPowerUps", false, headStart, multiplier, invencible, revive, GameContent.RevivePacks[1],
                GameContent.StoreItem<StoreItemMysteryBox>("MysteryBox", 250, null),
                GameContent.StoreItem<StoreItemPack>("StarterPack", 800, null, "_items", new StoreItemData[] { headStart, multiplier, revive })),
            Category("storeItemCategoryMissions", false, Skip(0), Skip(1), Skip(2)),
            Category(StoreUIController.UgradesCategory, false, Upgrade(GameContent.HeadStart), Upgrade(GameContent.ScoreMultiplier), Upgrade(GameContent.Invencible)),
            Category("storeItemCategoryEggs", false, Egg, RareEgg, PetSlot),
            Category(StoreUIController.CurrencyCategory, false, currency.ToArray())
        };
    }

    private static StoreCategory Category(string name, bool listPreview, params StoreItemData[] items)
    {
        StoreCategory category = new StoreCategory();
        SceneBuilder.Set(category, "_name", name);
        SceneBuilder.Set(category, "_listPreview", listPreview);
        SceneBuilder.Set(category, "_items", new List<StoreItemData>(items));
        return category;
    }

    private static StoreItemSkipMission Skip(int index)
    {
        // Indexes 0 to 2 reach only the first three of the four mission sets.
        StoreItemSkipMission item = GameContent.StoreItem<StoreItemSkipMission>("SkipMission", 0, null, "_missionSetIndex", index);
        // Appends the index to the name given by StoreItem, so the three skip items can be told
        // apart.
        item.name += index;
        return item;
    }

    // One cost per level below the top; the entry for the top level is never charged.
    private static StoreItemPowerUpUpgrade Upgrade(PowerUp powerUp)
    {
        // A power-up named XPowerUp yields an item named UpgradeX. Level costs double each time:
        // 200, 400, 800, 1600 and 3200.
        return GameContent.StoreItem<StoreItemPowerUpUpgrade>("Upgrade" + powerUp.name.Replace("PowerUp", string.Empty), 0, null, "_powerUp", powerUp, "_costPerLevel", new List<int> { 200, 400, 800, 1600, 3200 });
    }

    private static BGMData Music(string label)
    {
        // The label serves as the asset name, the music label and the clip name.
        BGMData music = ScriptableObject.CreateInstance<BGMData>();
        music.name = label;
        music._backgroundMusicLabel = label;
        music._backgroundMusic = new AudioClip();
        music._backgroundMusic.name = label;
        return music;
    }
}
