/*
 * Build makes sure GameContent exists, then creates the roots and controllers in the order their
 * Start messages need. It fills each controller's fields by name through SceneBuilder and finally
 * hands RunnerController its references and text keys in one SetFields call. Most screens are
 * added inactive under ui, then labelled and wired so that their buttons send messages to the game
 * object or to the screen itself. Objects made before the screen that needs them are moved under
 * it with Adopt, and placeholders a screen must not keep are removed with Drop. StoreScene.Finish
 * then completes the scene, and every tween under the main roots is switched off.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds the Game scene: RunnerController with the controllers it drives, the hero on its level,
// the chaser, camera and light, and the UI screens (inactive until shown). Assets come from
// GameContent. Start messages run in the order the scripts are added, so RunnerController (which
// spawns the character model) comes before the hero's AnimationController.
public static class GameScene
{
    public static void Build()
    {
        GameContent.Load();

        GameObject game = SceneBuilder.Create("Game");
        RunnerController runner = game.AddComponent<RunnerController>();
        // Unlike the bonus round's back key, this one sets only the function name and the Escape
        // trigger, with no target.
        UIKeyButtonMessage exitKey = game.AddComponent<UIKeyButtonMessage>();
        exitKey.functionName = "ExitGame";
        exitKey.trigger = UIKeyButtonMessage.Trigger.OnKeyEscape;

        GameObject input = SceneBuilder.Create("Input");
        InputController inputController = input.AddComponent<InputController>();
        input.AddComponent<GestureController>();

        // The level takes the sequences and special chunks that GameContent.Load has just built.
        LevelController level = SceneBuilder.Add<LevelController>(null, "Level", true,
            "_firstSequence", GameContent.FirstSequence, "_sequences", GameContent.Sequences, "_emptyChunk", GameContent.EmptyChunk,
            "_landZoneChunk", GameContent.LandZoneChunk, "_playAgainChunk", GameContent.PlayAgainChunk);

        // The hero: a trigger box with a body, so the engine sends it the trigger messages.
        GameObject hero = SceneBuilder.Create("Hero");
        Collider heroCollider = hero.AddComponent<Collider>();
        heroCollider.isTrigger = true;
        heroCollider.center = new Vector3(0f, 1f, 0f);
        heroCollider.size = new Vector3(0.8f, 2f, 0.8f);
        // The rigidbody is kinematic, so physics does not push the hero around, but its trigger
        // contacts still count.
        hero.AddComponent<Rigidbody>().isKinematic = true;
        MovementController movement = hero.AddComponent<MovementController>();
        // Two pet anchors, 1.5 to the side of the hero, at heights 1 and 2.5.
        SceneBuilder.Set(movement, "_petAnchorRight", Child(hero.transform, "PetAnchorRight", new Vector3(1.5f, 1f, 0f)));
        SceneBuilder.Set(movement, "_petAnchorRightUp", Child(hero.transform, "PetAnchorRightUp", new Vector3(1.5f, 2.5f, 0f)));
        hero.AddComponent<AnimationController>();
        hero.AddComponent<CharacterSoundListener>();
        hero.AddComponent<CoinCollectorController>().enabled = false;
        ProjectileThrower thrower = hero.AddComponent<ProjectileThrower>();
        SceneBuilder.Set(thrower, "_projectileController", GameContent.Projectile);
        // The projectile leaves from 1 above the hero's feet, the same height as the centre of the
        // hero's collider.
        SceneBuilder.Set(thrower, "_origin", Child(hero.transform, "ProjectileOrigin", new Vector3(0f, 1f, 0f)));
        PowerUpController powerUps = hero.AddComponent<PowerUpController>();
        MagicBoxTimer boxTimer = hero.AddComponent<MagicBoxTimer>();
        // The magic box timer spawns between 0.3 and 4.5.
        SceneBuilder.Set(boxTimer, "_minTimeToSpawn", 0.3f);
        SceneBuilder.Set(boxTimer, "_maxTimeToSpawn", 4.5f);
        // Fill runs once all of the hero's own scripts are added. The magnet and the shadow are
        // added after it on child objects, so it does not visit them.
        Fill(hero);
        // The magnet pulls coins to the hero while the magnet power-up has it enabled.
        SceneBuilder.Add<MagnetController>(hero.transform, "Magnet", true).enabled = false;
        // The shadow is a child of the hero and also takes the hero as its _target.
        BlobShadow shadow = SceneBuilder.Add<BlobShadow>(hero.transform, "Shadow", true, "_target", hero.transform);

        GameObject follower = SceneBuilder.Create("Follower");
        follower.AddComponent<Animator>();
        FollowerAnimationController followerAnimation = follower.AddComponent<FollowerAnimationController>();
        CharacterFollower characterFollower = follower.AddComponent<CharacterFollower>();
        SceneBuilder.Set(characterFollower, "_target", hero.transform);
        // The chaser's approach times are all 1, and its curve is a straight line from (0, 0) to
        // (1, 1).
        SceneBuilder.Set(characterFollower, "_approachAnimCurveForwardTime", 1f);
        SceneBuilder.Set(characterFollower, "_approachAnimCurveReverseTime", 1f);
        SceneBuilder.Set(characterFollower, "_approachDeathAnimCurveForwardTime", 1f);
        SceneBuilder.Set(characterFollower, "_approachAnimCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
        SceneBuilder.Create("Body", follower.transform).AddComponent<MeshRenderer>();
        Fill(follower);

        GameObject cameraObject = SceneBuilder.Create("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CharacterCamera>();

        SceneBuilder.Add<CharacterLight>(null, "Light", true,
            "_interpolationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));

        // Game-wide helpers beside RunnerController. A chance of 1, so every letter chunk, new or reused, shows its
        // letter (DailyEventLetterEnabler).
        CurveChanceController curveChance = SceneBuilder.Add<CurveChanceController>(game.transform, "CurveChance", true,
            "_chanceCurve", new AnimationCurve(new Keyframe(0f, 1f)));
        ServerFileLoader serverFileLoader = SceneBuilder.Add<ServerFileLoader>(game.transform, "ServerFileLoader", true);
        AdController ads = SceneBuilder.Add<AdController>(game.transform, "Ads", true);

        Transform ui = SceneBuilder.Create("UI").transform;
        // The popup and wait windows are shared by the revive and offer screens built below.
        PopupController popup = StoreScene.Popup(ui);
        WaitMessagePopupController wait = StoreScene.Wait(ui);

        // The same mission and friend row objects go to the end screen, the pause screen, both
        // missions popups and the leaderboard.
        GameObject missionItem = GameContent.MissionListItem;
        GameObject friendItem = GameContent.FriendListItem;

        GameHudUIController hud = Hud(ui, game);

        // The high-score and login prize groups are made as roots, given to the start screen and
        // then moved under it by Adopt.
        GameObject highScoreGroup = SceneBuilder.Create("HighScore");
        SceneBuilder.Label(highScoreGroup.transform, "Title", "highScore");
        UILabel highScoreLabel = SceneBuilder.Create("Score", highScoreGroup.transform).AddComponent<UILabel>();
        GameObject loginPrizeGroup = SceneBuilder.Create("LoginPrize");
        UILabelLocalize loginPrize = SceneBuilder.Create("Prize", loginPrizeGroup.transform).AddComponent<UILabelLocalize>();
        SceneBuilder.Set(loginPrize, "_key", "loginPrize");
        GameStartUIController start = SceneBuilder.Add<GameStartUIController>(ui, "Start", false, "_highScoreGroup", highScoreGroup,
            "_highScoreLabel", highScoreLabel, "_loginPrizeGroup", loginPrizeGroup, "_loginPrize", loginPrize);
        Adopt(start, "_highScoreGroup", "_loginPrizeGroup");
        SceneBuilder.Label(start.transform, "TapToStart", "tapToStart");
        // The login text goes on the object held in the start screen's _loginButton field.
        SceneBuilder.Label(SceneBuilder.Get<GameObject>(start, "_loginButton").transform, "Text", "login");
        SceneBuilder.Under(start, "_specialPackTimeLabel", "_specialPackGroup");
        // The buttons of each screen send their messages to RunnerController (on game) or to the screen itself.
        SceneBuilder.WireNew(start.transform, "StoreButton", game, "ShowStore");
        SceneBuilder.WireNew(start.transform, "SettingsButton", game, "ShowSettings");
        SceneBuilder.WireNew(start.transform, "RankingButton", game, "ShowRanking");
        SceneBuilder.WireField(start, "_missionsButton", game, "ShowMissionsPopup");
        SceneBuilder.WireField(start, "_morePetsButton", start, "OnMorePets");
        SceneBuilder.WireField(start, "_loginButton", game, "FacebookLogIn");
        SceneBuilder.WireField(start, "_inviteGroupAnim", game, "FacebookInvite");
        SceneBuilder.WireField(start, "_dailyEventButton", game, "ShowDailyEvent");
        SceneBuilder.WireField(start, "_otherGameModeButton", game, "MultiplayerMode");
        SceneBuilder.WireField(start, "_specialPackGroup", game, "ShowSpecialPackOffer");

        // This missions popup is made as a root and adopted by the end screen. It is separate from
        // the stand-alone Missions screen built later, and its header sends Toggle to itself.
        MissionsPopupController endMissions = SceneBuilder.Add<MissionsPopupController>(null, "Missions", false, "_missionListItem", missionItem);
        GameEndUIController end = SceneBuilder.Add<GameEndUIController>(ui, "End", false, "_missionsPopupController", endMissions, "_friendListItem", friendItem);
        Adopt(end, "_missionsPopupController");
        // The not-connected text is set to the already localized string rather than to a key.
        SceneBuilder.Get<UILabel>(end, "_notConnecteLabel").text = Localization.Localize("socialNotConnected");
        SceneBuilder.Under(end, "_listAnchor", "_dragPanel");
        SceneBuilder.Under(end, "_specialPackTimeLabel", "_specialPackGroup");
        // Try again and continue start hidden, each inside its own group.
        Group(end, "_runAgainGroup", "_tryAgain", "tryAgain");
        Group(end, "_continueGroup", "_continue", "continue");
        SceneBuilder.WireField(end, "_tryAgain", game, "Restart");
        // Continue goes through the store's continue result rather than straight back into the
        // run.
        SceneBuilder.WireField(end, "_continue", game, "ShowStoreResultContinue");
        SceneBuilder.WireField(end, "_home", game, "Home");
        SceneBuilder.WireNew(end.transform, "StoreButton", game, "ShowStore");
        SceneBuilder.WireNew(end.transform, "UpgradesButton", game, "ShowStoreUpgrades");
        SceneBuilder.WireNew(end.transform, "MissionsButton", game, "ShowMissionsPopup");
        SceneBuilder.WireField(end, "_notConnecteButton", end, "GameCenterAuthenticate");
        SceneBuilder.WireField(end, "_specialPackGroup", game, "ShowSpecialPackOffer");
        SceneBuilder.WireNew(endMissions.transform, "Header", endMissions, "Toggle");

        GamePauseUIController pause = SceneBuilder.Add<GamePauseUIController>(ui, "Pause", false, "_missionListItem", missionItem);
        SceneBuilder.Label(pause.transform, "Title", "paused");
        SceneBuilder.WireNew(pause.transform, "ResumeButton", game, "TogglePause");
        SceneBuilder.WireNew(pause.transform, "HomeButton", game, "Home");
        SceneBuilder.WireNew(pause.transform, "RestartButton", game, "Restart");
        HighScoreUIController highScore = SceneBuilder.Add<HighScoreUIController>(ui, "NewHighScore", false);
        SceneBuilder.Label(highScore.transform, "Title", "newHighScore");
        // ScreenTap is wired with no target.
        SceneBuilder.Wire(highScore, null, "ScreenTap");

        SettingsUIController settings = SceneBuilder.Add<SettingsUIController>(ui, "Settings", false);
        SceneBuilder.Label(settings.transform, "Title", "settings");
        // Each checkbox calls its function on the settings object and gets a localized Text label.
        Checkbox(settings, "_musicCheckBox", "OnActivateMusic", "music");
        Checkbox(settings, "_sfxCheckBox", "OnActivateSFX", "sound");
        SceneBuilder.WireNew(settings.transform, "CloseButton", game, "HideSettings");
        SceneBuilder.WireField(settings, "_logoutButton", game, "FacebookLogOut");
        SceneBuilder.WireNew(settings.transform, "RestoreButton", game, "RestorePastPurchases");

        GameObject tryAgainMessage = SceneBuilder.Create("TryAgain", ui);
        SceneBuilder.Label(tryAgainMessage.transform, "Text", "tutorialTryAgain");
        // The try-again message lives under ui, while the tutorial that uses it sits under game.
        TutorialController tutorial = SceneBuilder.Add<TutorialController>(game.transform, "Tutorial", true, "_tryAgainMessage", tryAgainMessage);

        MisteryBoxUIController misteryBox = StoreScene.MisteryBox(ui);
        EggUIController egg = StoreScene.Egg(ui);

        // Both revive screens share one copy of GameContent.RevivePacks.
        List<StoreItemRevive> revivePacks = new List<StoreItemRevive>(GameContent.RevivePacks);
        ReviveUIController reviveDefault = Revive(ui, "Revive", popup, wait, revivePacks);
        // The default revive screen loses its time sprite, and only the timed one gets a timeout
        // of 5.
        Drop(reviveDefault, "_timeSprite");
        ReviveUIController reviveTimed = Revive(ui, "ReviveTimed", popup, wait, revivePacks);
        SceneBuilder.Set(reviveTimed, "_timeoutTime", 5f);

        // Only the special pack window has a time label; without it the offer counts as an ordinary one.
        OfferItemUIController offer = Offer(ui, "Offer", popup, wait, egg);
        Drop(offer, "_timeLabel");
        OfferItemUIController specialOffer = Offer(ui, "SpecialOffer", popup, wait, egg);

        LeaderboardUIController leaderboard = SceneBuilder.Add<LeaderboardUIController>(ui, "Leaderboard", false, "_friendListItem", friendItem);
        SceneBuilder.Get<UILabel>(leaderboard, "_notConnecteLabel").text = Localization.Localize("socialNotConnected");
        SceneBuilder.Under(leaderboard, "_listAnchor", "_dragPanel");
        SceneBuilder.WireNew(leaderboard.transform, "CloseButton", leaderboard, "Close");
        SceneBuilder.WireField(leaderboard, "_notConnecteButton", leaderboard, "SocialAuthenticate");

        // The daily bonus screen gets the four prizes of GameContent as its _prizePerDay.
        DailyBonusUIController dailyBonus = SceneBuilder.Add<DailyBonusUIController>(ui, "DailyBonus", false, "_prizePerDay", GameContent.DailyBonusPrizes);
        SceneBuilder.Label(dailyBonus.transform, "Title", "dailyBonusTitle");
        SceneBuilder.WireNew(dailyBonus.transform, "CollectButton", dailyBonus, "OnCollectButton");
        // Eight letter textures for the event word, all in one Letters group.
        DailyEventsUIController dailyEvents = SceneBuilder.Add<DailyEventsUIController>(ui, "DailyEvents", false, "_letters", Textures("Letters", 8));
        // The word's letters or the other events' description and icon show, by the kind of event.
        SceneBuilder.Get<UITexture[]>(dailyEvents, "_letters")[0].transform.parent.parent = SceneBuilder.Get<GameObject>(dailyEvents, "_collectLettersGroup").transform;
        SceneBuilder.Under(dailyEvents, "_descriptionLetters", "_collectLettersGroup");
        SceneBuilder.Under(dailyEvents, "_descriptionOthers", "_otherEventsGroup");
        SceneBuilder.Under(dailyEvents, "_icon", "_otherEventsGroup");
        SceneBuilder.Button(dailyEvents, "_checkItButtonGroup", "dailyEventCheckIt");
        SceneBuilder.Button(dailyEvents, "_awesomeButtonGroup", "dailyEventAwesome");
        // Both buttons send the same message, HideOrGoToStore.
        SceneBuilder.WireField(dailyEvents, "_checkItButtonGroup", dailyEvents, "HideOrGoToStore");
        SceneBuilder.WireField(dailyEvents, "_awesomeButtonGroup", dailyEvents, "HideOrGoToStore");
        // A stand-alone missions screen under ui, closed through game, unlike the one held by the
        // end screen.
        MissionsPopupController missions = SceneBuilder.Add<MissionsPopupController>(ui, "Missions", false, "_missionListItem", missionItem);
        SceneBuilder.WireNew(missions.transform, "CloseButton", game, "HideMissionsPopup");

        // Name/value pairs for RunnerController: every controller built above, the text keys for
        // its exit and restore-purchase popups, the three power-up prefabs, the default character
        // (index 0, Ninja), the home, special pack and rotating offers, and an offer frequency
        // table of 3 and 5.
        object[] runnerFields =
        {
            "_inputController", inputController, "_movementController", movement, "_characterShadow", shadow, "_levelController", level,
            "_hudUIController", hud, "_pauseUIController", pause, "_endGameUIController", end, "_highScoreUIController", highScore,
            "_settingsUIController", settings, "_tutorialController", tutorial, "_gameStartUIController", start,
            "_powerUpController", powerUps, "_popupController", popup, "_characterFollower", characterFollower,
            "_followerAnimationController", followerAnimation, "_waiMessageController", wait, "_misteryBoxUIController", misteryBox,
            "_eggUIController", egg, "_reviveDefaultUIController", reviveDefault, "_reviveTimedUIController", reviveTimed,
            "_curveChanceController", curveChance, "_serverFileLoader", serverFileLoader, "_offerItemUIController", offer,
            "_specialOfferItemUIController", specialOffer, "_AdController", ads, "_leaderboardUIController", leaderboard,
            "_dailyBonusUIController", dailyBonus, "_dailyEventsUIController", dailyEvents, "_missionsPopupController", missions,
            "_exitGameTitleTextId", "exitGameTitle", "_exitGameMessageTextId", "exitGameMessage",
            "_storeRestorePurchaseSucessTitleTextId", "storeRestorePurchaseSucessTitle", "_storeRestorePurchaseSucessMessageTextId", "storeRestorePurchaseSucessMessage",
            "_storeRestorePurchaseFailTitleTextId", "storeRestorePurchaseFailTitle", "_storeRestorePurchaseFailMessageTextId", "storeRestorePurchaseFailMessage",
            "_powerUpHeadStart", GameContent.HeadStart, "_powerUpScoreMultiplier", GameContent.ScoreMultiplier, "_powerUpInvencible", GameContent.Invencible,
            "_defaultCharacterData", GameContent.Characters[0], "_singleTimeHomeOfferItem", GameContent.SingleTimeHomeOffer,
            "_specialPackHomeOfferItem", GameContent.SpecialPackOffer, "_offerItens", GameContent.Offers, "_offerFrequencyTable", new[] { 3, 5 }
        };
        SceneBuilder.SetFields(runner, runnerFields);

        // Finish receives ui together with the game, hero and follower roots.
        StoreScene.Finish(ui, game, hero, follower);
        // Tweens wait until the game plays them.
        foreach (GameObject root in new[] { game, hero, follower, ui.gameObject })
        {
            // Passing true includes inactive children, so tweens on hidden screens are switched
            // off as well.
            foreach (UITweener tween in root.GetComponentsInChildren<UITweener>(true))
            {
                tween.enabled = false;
            }
        }
    }

    private static void Fill(GameObject go)
    {
        // GetComponentsInChildren also returns scripts on child objects, so the check keeps only
        // the scripts on go itself.
        foreach (MonoBehaviour script in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (script.gameObject == go)
            {
                SceneBuilder.FillReferences(script);
            }
        }
    }

    private static Transform Child(Transform parent, string name, Vector3 position)
    {
        Transform child = SceneBuilder.Create(name, parent).transform;
        child.localPosition = position;
        return child;
    }

    private static UITexture[] Textures(string name, int count)
    {
        // The textures share one root group and are named Letters0 to Letters7 for a count of 8.
        // Callers reach that group through the parent of the first element.
        Transform group = SceneBuilder.Create(name).transform;
        UITexture[] textures = new UITexture[count];
        for (int i = 0; i < count; i++)
        {
            textures[i] = SceneBuilder.Create(name + i, group).AddComponent<UITexture>();
        }
        return textures;
    }

    // A reference the scene leaves empty: the object filled in for it goes.
    private static void Drop(Component owner, string field)
    {
        // Destroys the placeholder's object and then clears the field, so the owner sees null.
        Object.Destroy(SceneBuilder.Get<Component>(owner, field).gameObject);
        SceneBuilder.Set(owner, field, null);
    }

    // Objects made before their owner are moved under it.
    private static void Adopt(Component owner, params string[] fields)
    {
        foreach (string field in fields)
        {
            // For an array, only the shared group is moved. For example, the eight _letters
            // textures move once, through the parent of element 0.
            object value = SceneBuilder.Get<object>(owner, field);
            // An array's elements share one group object.
            SceneBuilder.TransformOf(value is Component[] ? ((Component[])value)[0].transform.parent : value).parent = owner.transform;
        }
    }

    // A button shown later, inside its group.
    private static void Group(Component owner, string groupField, string buttonField, string key)
    {
        // The button is moved into its group first, then hidden, then given its label.
        SceneBuilder.Under(owner, buttonField, groupField);
        SceneBuilder.Get<UIImageButton>(owner, buttonField).gameObject.SetActive(false);
        SceneBuilder.Button(owner, buttonField, key);
    }

    private static void Checkbox(SettingsUIController settings, string field, string function, string key)
    {
        UICheckbox checkbox = SceneBuilder.Get<UICheckbox>(settings, field);
        // The checkbox sends its function to the settings object.
        checkbox.eventReceiver = settings.gameObject;
        checkbox.functionName = function;
        SceneBuilder.Label(checkbox.transform, "Text", key);
    }

    private static GameHudUIController Hud(Transform ui, GameObject game)
    {
        GameObject digits = SceneBuilder.Create("Distance");
        // Slot 0 is the last digit; made from the first digit on, so the screen reads them in order.
        UILabel[] digitLabels = new UILabel[6];
        // The loop counts from 5 down to 0, so Digit5 is created first and Digit0 last.
        for (int i = digitLabels.Length - 1; i >= 0; i--)
        {
            digitLabels[i] = SceneBuilder.Create("Digit" + i, digits.transform).AddComponent<UILabel>();
        }
        SplitDigitUILabel split = digits.AddComponent<SplitDigitUILabel>();
        SceneBuilder.Set(split, "_digits", digitLabels);

        // The word alert gets its own set of eight letter textures, separate from the daily events
        // screen's set.
        CollectWordAlert wordAlert = SceneBuilder.Add<CollectWordAlert>(null, "CollectWordAlert", false, "_letters", Textures("Letters", 8));
        Adopt(wordAlert, "_letters");

        GameHudUIController hud = SceneBuilder.Add<GameHudUIController>(ui, "Hud", false,
            "_splitDigitLabel", split, "_collectWordAlert", wordAlert, "_infoTextDisplayTime", 2f,
            "_highScoreLabelAnimation", SceneBuilder.Create("NewHighScoreLabel").AddComponent<Animation>(),
            "_powerUpHudButtonOne", HudButton("PowerUpButtonOne", game, "PowerUpButtonOnePressed"),
            "_powerUpHudButtonTwo", HudButton("PowerUpButtonTwo", game, "PowerUpButtonTwoPressed"),
            "_powerUpHudButtonFixed", HudButton("PowerUpButtonFixed", game, "PowerUpButtonFixedPressed"));
        // All six objects made before the HUD are moved under it.
        Adopt(hud, "_splitDigitLabel", "_collectWordAlert", "_highScoreLabelAnimation", "_powerUpHudButtonOne", "_powerUpHudButtonTwo", "_powerUpHudButtonFixed");
        // The HUD's placeholder distance label is removed; the split digit labels were passed in
        // as _splitDigitLabel.
        Drop(hud, "_distanceLabel");
        SceneBuilder.WireNew(hud.transform, "PauseButton", game, "PauseGame");
        // This TextId field receives the localized text, not the key.
        SceneBuilder.Set(SceneBuilder.Get<MissionAlertBox>(hud, "_missionAlertBox"), "_missionSetCompleteTextId", Localization.Localize("missionSetComplete"));
        // The timer box is a template the HUD copies; the flash shows only when played.
        SceneBuilder.Get<PowerUpTimerBox>(hud, "_powerUpTimerBox").gameObject.SetActive(false);
        SceneBuilder.Get<GameObjectToggle>(hud, "_screenFlash").gameObject.SetActive(false);
        return hud;
    }

    private static PowerUpHudButton HudButton(string name, GameObject game, string function)
    {
        GameObject go = SceneBuilder.Create(name);
        go.AddComponent<UIImageButton>();
        go.AddComponent<UIButtonSound>();
        // Each HUD power-up button calls its function on game. It is filled while still active and
        // hidden only at the end.
        SceneBuilder.Wire(go, game, function);
        PowerUpHudButton button = go.AddComponent<PowerUpHudButton>();
        SceneBuilder.FillReferences(button);
        go.SetActive(false);
        return button;
    }

    private static ReviveUIController Revive(Transform ui, string name, PopupController popup, WaitMessagePopupController wait, List<StoreItemRevive> packs)
    {
        // The two revive screens differ only in their names. They share the popup, the wait
        // window, the pack list and the text keys.
        ReviveUIController revive = SceneBuilder.Add<ReviveUIController>(ui, name, false, "_popupController", popup, "_waiMessageController", wait,
            "_revivesOfferPacks", packs, "_storeNoEnoughRevivesTitleTextId", "storeNoEnoughRevivesTitle",
            "_storeNoEnoughRevivesMessageTextId", "storeNoEnoughRevivesMessage", "_storePurchaseFailTitleTextId", "storePurchaseFailTitle",
            "_storePurchaseFailMessageTextId", "storePurchaseFailMessage");
        SceneBuilder.Label(revive.transform, "Title", "reviveTitle");
        SceneBuilder.WireNew(revive.transform, "ReviveButton", revive, "OnReviveButton");
        SceneBuilder.WireNew(revive.transform, "ContinueButton", revive, "OnReviveContinueButton");
        return revive;
    }

    private static OfferItemUIController Offer(Transform ui, string name, PopupController popup, WaitMessagePopupController wait, EggUIController egg)
    {
        OfferItemUIController offer = SceneBuilder.Add<OfferItemUIController>(ui, name, false, "_popupController", popup, "_waiMessageController", wait, "_eggUIController", egg,
            "_storePurchaseFailTitleTextId", "storePurchaseFailTitle", "_storePurchaseFailMessageTextId", "storePurchaseFailMessage");
        // The buy and free buttons both send ItemClick to the offer screen.
        SceneBuilder.WireField(offer, "_buyButton", offer, "ItemClick");
        SceneBuilder.WireField(offer, "_freeButton", offer, "ItemClick");
        SceneBuilder.WireNew(offer.transform, "CloseButton", offer, "Close");
        return offer;
    }
}
