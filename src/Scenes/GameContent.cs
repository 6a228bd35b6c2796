/*
 * Load builds everything once: it returns early while EmptyChunk is set, and it clears the sound
 * cache before a real build so new blank clips are made rather than old ones handed back. Chunks
 * are assembled from small helpers: Chunk gives a prefab with a floor, Item gives a trigger box
 * with a Visual child, and Place, Coins, Obstacle and PowerUpObject put things at x = lane * 2
 * inside a chunk. Store items are made before the prizes, packs, revive lists and offers that
 * point at them, so those share the same instances. Sound hands out one SFXData per label, while
 * Model and Image register their assets in Resources under their own names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The Game scene's assets in their plainest form, made once and kept across scene loads (made
// again after Engine.Reset): characters, power-ups, level chunks and sequences, list items, the
// projectile, the store items of prizes and offers, and sounds as blank clips. Chunks are 30 units
// long on three lanes (x = -2, 0, 2); coins sit on layer 9.
public static class GameContent
{
    /// <summary>
    /// Length of a chunk on z. Floors and the land zone cover 0 to 30, and half of it, 15, is where
    /// several single items stand.
    /// </summary>
    private const float ChunkLength = 30f;

    /// <summary>
    /// Cache of sounds by label. Every coin in every chunk shares the one Coin sound, and
    /// FillSounds reuses the same entries when a field name matches a label.
    /// </summary>
    private static readonly Dictionary<string, SFXData> _sounds = new Dictionary<string, SFXData>();

    /// <summary>
    /// Index 0 is Ninja, which GameScene passes to RunnerController as the default character.
    /// </summary>
    public static List<CharacterData> Characters { get; private set; }
    /// <summary>
    /// These three power-ups are prefabs with no parent, unlike the pick-up copies that PickUpChunk
    /// builds inside chunks. GameScene hands them to RunnerController.
    /// </summary>
    public static PowerUp HeadStart { get; private set; }
    public static PowerUp ScoreMultiplier { get; private set; }
    public static PowerUp Invencible { get; private set; }
    /// <summary>
    /// FirstSequence has one block per basic chunk, each with a chance of 1 and exactly one
    /// repetition. Sequences holds the mixed blocks.
    /// </summary>
    public static LevelChunkSequence FirstSequence { get; private set; }
    public static LevelChunkSequence[] Sequences { get; private set; }
    /// <summary>
    /// Load tests this property to tell whether the content has already been built.
    /// </summary>
    public static LevelChunk EmptyChunk { get; private set; }
    public static LevelChunk LandZoneChunk { get; private set; }
    public static LevelChunk PlayAgainChunk { get; private set; }
    public static ProjectileController Projectile { get; private set; }
    public static GameObject MissionListItem { get; private set; }
    public static GameObject FriendListItem { get; private set; }
    /// <summary>
    /// Revive1 costs 500 soft currency and Revive5, with a quantity of 5, costs 2000. Both revive
    /// screens get a copy of this list.
    /// </summary>
    public static List<StoreItemRevive> RevivePacks { get; private set; }
    /// <summary>
    /// The chances add up to 1: 0.3 + 0.1 + 0.2 + 0.2 + 0.1 + 0.1.
    /// </summary>
    public static MisteryBoxUIController.MisteryBoxPrize[] MisteryBoxPrizes { get; private set; }
    /// <summary>
    /// Holds the same egg item as index 4 of MisteryBoxPrizes, but with a chance of 0.
    /// </summary>
    public static MisteryBoxUIController.MisteryBoxPrize EggPrize { get; private set; }
    /// <summary>
    /// GameScene gives this list to the daily bonus screen as its _prizePerDay: 250 coins, a head
    /// start, a revive and 1000 coins, in that order.
    /// </summary>
    public static List<StoreItemData> DailyBonusPrizes { get; private set; }
    public static OfferItemData SingleTimeHomeOffer { get; private set; }
    public static OfferItemData SpecialPackOffer { get; private set; }
    /// <summary>
    /// Holds the revive and head start offers. GameScene hands them to RunnerController together
    /// with a frequency table of 3 and 5.
    /// </summary>
    public static OfferItemData[] Offers { get; private set; }

    public static void Load()
    {
        // A second call returns here and keeps the objects made by the first, for example when
        // BonusRoundScene.Build and GameScene.Build both call Load.
        if (EmptyChunk != null)
        {
            return;
        }
        _sounds.Clear();

        // Ninja has no ability and NinjaGirl has DoubleJump. Each of them also gets UI and Preview
        // models.
        Characters = new List<CharacterData> { Character("Ninja", CharacterData.CharacterAbility.None), Character("NinjaGirl", CharacterData.CharacterAbility.DoubleJump) };

        // Only the head start sets an active time, 5. The other power-ups keep whatever their
        // components hold.
        HeadStart = PowerUpObject<UltraSpeedPowerUp>("PowerUpHeadStart", null);
        SceneBuilder.Set(HeadStart, "_activeTime", 5f);
        ScoreMultiplier = PowerUpObject<ScoreMultiplierPowerUp>("PowerUpScoreMultiplier", null);
        Invencible = PowerUpObject<InvenciblePowerUp>("PowerUpInvencible", null);

        // Eight coins on lane 0 from z 5 to 19 (5 + 7 * 2), then five on lane -1 (x = -2) from z
        // 10 to 18.
        LevelChunk coins = Chunk("ChunkCoins");
        Coins(coins, 0, 5f, 8);
        Coins(coins, -1, 10f, 5);

        LevelChunk barrels = Chunk("ChunkBarrels");
        // The barrel (1.2 wide, 1.5 high, at z 20 on lane 0) and the vase (at z 12 on lane -1) are
        // both breakable. Three more coins are then placed on lane 1.
        Obstacle(barrels, "Barrel", 0, 20f, new Vector3(1.2f, 1.5f, 1f), 0f, Destructable.Kind.Barrel);
        Obstacle(barrels, "Vase", -1, 12f, new Vector3(0.8f, 1.2f, 1f), 0f, Destructable.Kind.Vase);
        Coins(barrels, 1, 5f, 6);

        LevelChunk jump = Chunk("ChunkJump");
        // The fence is 7 wide, so it covers all three lanes, and it stands from the ground to a
        // height of 1. The bar is just as wide but runs from 1.2 to 3.2 high, which leaves a gap
        // below it.
        Obstacle(jump, "Fence", 0, 15f, new Vector3(7f, 1f, 1f), 0f, null);
        LevelChunk slide = Chunk("ChunkSlide");
        Obstacle(slide, "Bar", 0, 15f, new Vector3(7f, 2f, 1f), 1.2f, null);

        // Builds one chunk per pick-up kind, each with its power-up at z 15 and four coins from z
        // 20.
        List<LevelChunk> pickUps = new List<LevelChunk>
        {
            PickUpChunk<MagnetPowerUp>("PowerUpMagnet"),
            PickUpChunk<MultiJumpPowerUp>("PowerUpMultiJump"),
            PickUpChunk<UltraSpeedPowerUp>("PowerUpUltraSpeed"),
            PickUpChunk<ExtraJumpSpeedPowerUp>("PowerUpExtraJumpSpeed"),
            PickUpChunk<ScoreMultiplierPowerUp>("PowerUpScoreMultiplier"),
            PickUpChunk<InvenciblePowerUp>("PowerUpInvencible")
        };

        // The letter shows only in a collect-the-word event (DailyEventLetterEnabler), so it starts hidden.
        LevelChunk letter = Chunk("ChunkLetter");
        // The enabler stands at z 15 on lane 0, and the letter is its child at its origin.
        GameObject enabler = Place(letter, "LetterEnabler", 0, 15f, 0f);
        enabler.AddComponent<DailyEventLetterEnabler>();
        GameObject letterItem = Item(enabler.transform, "Letter", Vector3.zero, 1f);
        LetterItem item = letterItem.AddComponent<LetterItem>();
        // The letter gets a mesh renderer on itself, in addition to the separate Visual child that
        // Item gave it, which becomes _visual.
        SceneBuilder.Set(item, "_mesh", letterItem.AddComponent<MeshRenderer>());
        SceneBuilder.Set(item, "_collectSound", Sound("Letter"));
        SceneBuilder.Set(item, "_visual", letterItem.transform.Find("Visual").gameObject);
        letterItem.SetActive(false);

        LevelChunk box = Chunk("ChunkMysteryBox");
        // The box gets no component, only the MisteryBox tag. Four coins lead up to it on lane 0,
        // from z 3 to 9.
        Item(box.transform, "MisteryBox", new Vector3(0f, 0f, 15f), 1f).tag = "MisteryBox";
        Coins(box, 0, 3f, 4);

        // These three chunks hold only their floor, apart from the land zone trigger added below.
        EmptyChunk = Chunk("ChunkEmpty");
        PlayAgainChunk = Chunk("ChunkPlayAgain");
        LandZoneChunk = Chunk("ChunkLandZone");
        // The land zone starts as a 1-sized trigger at the middle of the chunk (z 15). Its box is
        // then stretched over the whole chunk: 7 wide, 30 long, and 20 high from the ground, since
        // its centre is at 10.
        Collider landZone = Item(LandZoneChunk.transform, "LandZone", new Vector3(0f, 0f, ChunkLength * 0.5f), 1f).GetComponent<Collider>();
        landZone.gameObject.AddComponent<LandZoneTrigger>();
        landZone.center = new Vector3(0f, 10f, 0f);
        landZone.size = new Vector3(7f, 20f, ChunkLength);

        // Every block has a chance of 1 and one to one repetitions, with its single chunk listed
        // in the order coins, jump, slide, barrels.
        FirstSequence = Sequence(Block("Coins", 1f, 1, 1, coins), Block("Jump", 1f, 1, 1, jump), Block("Slide", 1f, 1, 1, slide), Block("Barrels", 1f, 1, 1, barrels));
        // Road and Obstacles may repeat up to twice. Obstacles lists three chunks, PowerUps has a
        // chance of 0.5 over the six pick-up chunks, and Extras lists the letter and the mystery
        // box chunks.
        Sequences = new[]
        {
            Sequence(Block("Road", 1f, 1, 2, coins), Block("Obstacles", 1f, 1, 2, barrels, jump, slide), Block("PowerUps", 0.5f, 1, 1, pickUps.ToArray()),
                Block("Extras", 1f, 1, 1, letter, box))
        };

        GameObject projectile = SceneBuilder.Prefab("Shuriken");
        Projectile = projectile.AddComponent<ProjectileController>();
        // The shuriken gets a rigidbody beside its controller.
        projectile.AddComponent<Rigidbody>();
        // Long enough not to pass through a barrel within one frame of flight.
        projectile.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 3f);
        // The wall sound is set by hand; FillReferences is called after that.
        SceneBuilder.Set(Projectile, "_hitWallSound", Sound("HitWall"));
        SceneBuilder.FillReferences(Projectile);

        MissionListItem = SceneBuilder.Row<MissionListItem>("MissionListItem", 4f, 0.2f).gameObject;
        FriendListItem = SceneBuilder.Row<ProfileImageFrame>("FriendListItem", 4f, 0.2f).gameObject;

        // Cost 0 and no IAP id. The soft currency items carry a _quantity of coins, and the
        // power-up items carry the power-up prefab they give.
        StoreItemSoftCurrency coinsSmall = StoreItem<StoreItemSoftCurrency>("Coins250", 0, null, "_quantity", 250);
        StoreItemSoftCurrency coinsBig = StoreItem<StoreItemSoftCurrency>("Coins1000", 0, null, "_quantity", 1000);
        StoreItemPowerUp headStartItem = StoreItem<StoreItemPowerUp>("HeadStart1", 0, null, "_powerUp", HeadStart);
        StoreItemPowerUp multiplierItem = StoreItem<StoreItemPowerUp>("ScoreMultiplier1", 0, null, "_powerUp", ScoreMultiplier);
        // Revive1 sets no _quantity and keeps whatever the class holds, while Revive5 sets 5.
        StoreItemRevive reviveOne = StoreItem<StoreItemRevive>("Revive1", 500, null);
        StoreItemRevive reviveFive = StoreItem<StoreItemRevive>("Revive5", 2000, null, "_quantity", 5);
        StoreItemEgg egg = StoreItem<StoreItemEgg>("Egg1", 0, null);
        // Only these two items get IAP ids. The pack bundles 1000 coins, five revives and a head
        // start, so those three must be made before it.
        StoreItemDoubleCoins doubleCoins = StoreItem<StoreItemDoubleCoins>("DoubleCoins", 0, "double_coins");
        StoreItemPack pack = StoreItem<StoreItemPack>("SpecialPack", 0, "special_pack", "_items", new StoreItemData[] { coinsBig, reviveFive, headStartItem });
        RevivePacks = new List<StoreItemRevive> { reviveOne, reviveFive };

        // One prize visual is shared by every mystery box prize and by the egg prize.
        GameObject visual = SceneBuilder.Prefab("PrizeVisual");
        visual.AddComponent<MeshRenderer>();
        // Index 4 is the prize of a forced pet, index 5 stands for the egg while no pet is equipped.
        MisteryBoxPrizes = new[]
        {
            Prize(coinsSmall, visual, 0.3f), Prize(coinsBig, visual, 0.1f), Prize(headStartItem, visual, 0.2f),
            Prize(reviveOne, visual, 0.2f), Prize(egg, visual, 0.1f), Prize(multiplierItem, visual, 0.1f)
        };
        EggPrize = Prize(egg, visual, 0f);
        DailyBonusPrizes = new List<StoreItemData> { coinsSmall, headStartItem, reviveOne, coinsBig };

        // Each offer gets a blank texture registered under its description key. That key is also
        // the offer's asset name and its image name.
        SingleTimeHomeOffer = Offer("offerDoubleCoins", doubleCoins);
        SpecialPackOffer = Offer("offerSpecialPack", pack);
        Offers = new[] { Offer("offerRevives", reviveFive), Offer("offerHeadStart", headStartItem) };
    }

    public static SFXData Sound(string label)
    {
        SFXData sound;
        // On a miss, this makes an SFXData and a new AudioClip, both named after the label, and
        // caches them. Later calls with the same label return that same object.
        if (!_sounds.TryGetValue(label, out sound))
        {
            sound = ScriptableObject.CreateInstance<SFXData>();
            sound.name = label;
            sound._sfxLabel = label;
            sound._clip = new AudioClip();
            sound._clip.name = label;
            _sounds[label] = sound;
        }
        return sound;
    }

    // Every unset SFXData field of the component gets a blank sound named after the field.
    public static void FillSounds(Component component)
    {
        // Walks from the component's own type up to MonoBehaviour, because DeclaredOnly lists only
        // the fields each class declares itself. Only non-public instance fields are visited.
        for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // A field that already holds a sound keeps it.
                if (field.FieldType == typeof(SFXData) && field.GetValue(component) == null)
                {
                    // The leading underscores are trimmed, so a field _hit uses the label hit,
                    // shared with any Sound("hit") call.
                    field.SetValue(component, Sound(field.Name.TrimStart('_')));
                }
            }
        }
    }

    private static CharacterData Character(string name, CharacterData.CharacterAbility ability)
    {
        CharacterData data = ScriptableObject.CreateInstance<CharacterData>();
        data.name = name;
        SceneBuilder.Set(data, "_ability", ability);
        // Three prefab names per character, for example Ninja, NinjaUI and NinjaPreview. Model
        // registers a model under each of them.
        foreach (string suffix in new[] { "", "UI", "Preview" })
        {
            SceneBuilder.Set(data, "_character" + suffix + "PrefabName", name + suffix);
            Model(name + suffix);
        }
        return data;
    }

    // An animated model prefab registered under its name.
    public static GameObject Model(string name)
    {
        GameObject model = SceneBuilder.Prefab(name);
        model.AddComponent<Animator>();
        SceneBuilder.Create("Body", model.transform).AddComponent<MeshRenderer>();
        // Registered under the same name that Character writes into the prefab name fields.
        Resources.Add(name, model);
        return model;
    }

    // A power-up kind: a prefab (parent null) or a pick-up in a chunk, with its icon and visual.
    private static T PowerUpObject<T>(string name, Transform parent) where T : PowerUp
    {
        // Without a parent, the power-up becomes a bare prefab. With one, Item builds a 1-sized
        // trigger with a Visual child, which is only then stored as _visual.
        GameObject go = parent == null ? SceneBuilder.Prefab(name) : Item(parent, name, Vector3.zero, 1f);
        T powerUp = go.AddComponent<T>();
        UISprite icon = SceneBuilder.Create("Icon", go.transform).AddComponent<UISprite>();
        icon.spriteName = name;
        SceneBuilder.Set(powerUp, "_icon", icon);
        // The info text key is the name plus Info, for example PowerUpMagnetInfo.
        SceneBuilder.Set(powerUp, "_infoText", name + "Info");
        if (parent != null)
        {
            SceneBuilder.Set(powerUp, "_visual", go.transform.Find("Visual").gameObject);
        }
        SceneBuilder.FillReferences(powerUp);
        return powerUp;
    }

    private static LevelChunk PickUpChunk<T>(string name) where T : PowerUp
    {
        LevelChunk chunk = Chunk("Chunk" + name);
        // The power-up goes in the middle lane at z 15, with four coins after it at z 20, 22, 24
        // and 26.
        PowerUpObject<T>(name, chunk.transform).transform.localPosition = new Vector3(0f, 0f, 15f);
        Coins(chunk, 0, 20f, 4);
        return chunk;
    }

    // A chunk with its floor just below the hero's feet; the connector is added at its far end.
    private static LevelChunk Chunk(string name)
    {
        GameObject go = SceneBuilder.Prefab(name);
        Collider floor = SceneBuilder.Create("Floor", go.transform).AddComponent<Collider>();
        // A floor 1 high with its centre at -0.6 has its top at -0.1. It spans x -3.5 to 3.5 and z
        // 0 to 30.
        floor.center = new Vector3(0f, -0.6f, ChunkLength * 0.5f);
        floor.size = new Vector3(7f, 1f, ChunkLength);
        LevelChunk chunk = go.AddComponent<LevelChunk>();
        SceneBuilder.FillReferences(chunk);
        return chunk;
    }

    private static GameObject Place(LevelChunk chunk, string name, int lane, float z, float y)
    {
        GameObject go = SceneBuilder.Create(name, chunk.transform);
        // Lanes -1, 0 and 1 become x = -2, 0 and 2, and y lifts the object above the floor.
        go.transform.localPosition = new Vector3(lane * 2f, y, z);
        return go;
    }

    // A trigger box of the given size standing on the ground, with a visual child.
    private static GameObject Item(Transform parent, string name, Vector3 position, float size)
    {
        GameObject go = SceneBuilder.Create(name, parent);
        go.transform.localPosition = position;
        Collider collider = go.AddComponent<Collider>();
        collider.isTrigger = true;
        // The box centre is raised by 1, so a box of size 1 reaches from 0.5 to 1.5 above its
        // position.
        collider.center = new Vector3(0f, 1f, 0f);
        collider.size = Vector3.one * size;
        SceneBuilder.Create("Visual", go.transform).AddComponent<MeshRenderer>();
        return go;
    }

    private static void Coins(LevelChunk chunk, int lane, float fromZ, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Coins are 2 apart on z. For example, fromZ 5 with a count of 8 gives 5, 7, up to 19.
            GameObject go = Item(chunk.transform, "Coin", new Vector3(lane * 2f, 0f, fromZ + i * 2f), 1f);
            go.layer = 9;
            Coin coin = go.AddComponent<Coin>();
            SceneBuilder.Set(coin, "_collectSound", Sound("Coin"));
            SceneBuilder.Set(coin, "_usePitchVariation", true);
            SceneBuilder.Set(coin, "_rotationSpeed", 180f);
            SceneBuilder.Set(coin, "_visualTransform", go.transform.Find("Visual"));
        }
    }

    // A solid box from height y; a kind makes it breakable by projectiles.
    private static void Obstacle(LevelChunk chunk, string name, int lane, float z, Vector3 size, float y, Destructable.Kind? kind)
    {
        GameObject go = Place(chunk, name, lane, z, 0f);
        Collider collider = go.AddComponent<Collider>();
        // The bottom of the box sits at y, because the centre is y plus half the height. For the
        // bar (height 2, y 1.2) the centre is at 2.2.
        collider.center = new Vector3(0f, y + size.y * 0.5f, 0f);
        collider.size = size;
        go.AddComponent<MeshRenderer>();
        if (kind.HasValue)
        {
            Destructable destructable = go.AddComponent<Destructable>();
            SceneBuilder.Set(destructable, "_kind", kind.Value);
            // The break sound label comes from the name, for example BarrelBreak or VaseBreak.
            SceneBuilder.Set(destructable, "_destroySound", Sound(name + "Break"));
            SceneBuilder.FillReferences(destructable);
        }
    }

    /// <summary>
    /// Repetitions range from min to max. Each chunk passed in becomes one BlockChunk entry, in the
    /// same order.
    /// </summary>
    private static LevelChunkSequence.Block Block(string name, float chance, int min, int max, params LevelChunk[] chunks)
    {
        LevelChunkSequence.Block block = new LevelChunkSequence.Block();
        SceneBuilder.Set(block, "_name", name);
        SceneBuilder.Set(block, "_chance", chance);
        SceneBuilder.Set(block, "_minRepetitions", min);
        SceneBuilder.Set(block, "_maxRepetitions", max);
        List<LevelChunkSequence.BlockChunk> list = new List<LevelChunkSequence.BlockChunk>();
        foreach (LevelChunk chunk in chunks)
        {
            LevelChunkSequence.BlockChunk blockChunk = new LevelChunkSequence.BlockChunk();
            SceneBuilder.Set(blockChunk, "_prefab", chunk);
            list.Add(blockChunk);
        }
        SceneBuilder.Set(block, "_chunks", list);
        return block;
    }

    private static LevelChunkSequence Sequence(params LevelChunkSequence.Block[] blocks)
    {
        LevelChunkSequence sequence = ScriptableObject.CreateInstance<LevelChunkSequence>();
        SceneBuilder.Set(sequence, "_blocks", new List<LevelChunkSequence.Block>(blocks));
        return sequence;
    }

    // A store item: title and description keys from its name, fields from name/value pairs; an IAP id makes it a billed item.
    public static T StoreItem<T>(string name, int cost, string iapId, params object[] fields) where T : StoreItemData
    {
        T item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        SceneBuilder.Set(item, "_title", "item" + name);
        SceneBuilder.Set(item, "_description", "item" + name + "Desc");
        SceneBuilder.Set(item, "_softCurrencyCost", cost);
        // The id is stored in the item's nested IapId object, and a null id is written as
        // string.Empty.
        SceneBuilder.Set(SceneBuilder.Get<StoreItemData.IapId>(item, "_iapId"), "_defaultId", iapId ?? string.Empty);
        // The remaining fields come as name/value pairs, for example "_quantity", 250, and are
        // written after the fixed ones.
        SceneBuilder.SetFields(item, fields);
        return item;
    }

    private static MisteryBoxUIController.MisteryBoxPrize Prize(StoreItemData item, GameObject visual, float chance)
    {
        MisteryBoxUIController.MisteryBoxPrize prize = new MisteryBoxUIController.MisteryBoxPrize();
        SceneBuilder.Set(prize, "_item", item);
        SceneBuilder.Set(prize, "_itemVisual", visual);
        // Chance is set as a public field directly, while the item and the visual go through
        // SceneBuilder.Set.
        prize.Chance = chance;
        return prize;
    }

    private static OfferItemData Offer(string description, StoreItemData item)
    {
        OfferItemData offer = ScriptableObject.CreateInstance<OfferItemData>();
        offer.name = description;
        SceneBuilder.Set(offer, "_description", description);
        SceneBuilder.Set(offer, "_storeItem", item);
        // The offer keeps only the texture's name; the texture itself is held by Resources under
        // that name.
        SceneBuilder.Set(offer, "_imageName", Image(description).name);
        return offer;
    }

    // A texture registered under its name.
    public static Texture2D Image(string name)
    {
        // A blank 1-by-1 texture.
        Texture2D image = new Texture2D(1, 1);
        image.name = name;
        Resources.Add(name, image);
        return image;
    }
}
