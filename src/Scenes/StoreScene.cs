/*
 * Build runs in a fixed order: it loads GameContent, makes the row prefabs, then creates a fresh
 * UI root, builds the screens under it and hands them, with the prefabs and coin packs, to the
 * store controller as field values. SceneBuilder.Add sets those values before filling the
 * remaining fields with new children, so the calls after it can reach those children by field
 * name. Finish comes last so every screen already exists when panels and sounds are added.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds the Store scene: the store list with its row prefabs, the popup, wait message, mystery box,
// egg and preview screens (inactive until shown). The catalogue lives in StoreManager (MainContent).
// The screens built here are shared by the other scenes (Game, Pets, BonusRound).
public static class StoreScene
{
    private static GameObject _listItem;
    private static GameObject _categoryItem;
    private static GameObject _petItem;
    private static GameObject _verticalList;

    public static void Build()
    {
        // Loaded first because MisteryBox below reads its prizes from GameContent.
        GameContent.Load();
        // The prefabs are made on the first Build only; the static fields and DontDestroyOnLoad
        // keep them, so later Builds reuse them.
        if (_listItem == null)
        {
            // Collider heights space the rows: 0.3 for items, 0.2 for category headers and 0.5 for
            // pets and the vertical list.
            _listItem = ListItem(SceneBuilder.Row<StoreListItem>("StoreListItem", 4f, 0.3f));
            _categoryItem = SceneBuilder.Row<StoreListCategory>("StoreListCategory", 4f, 0.2f).gameObject;
            StoreListItemPet pet = SceneBuilder.Row<StoreListItemPet>("StoreListItemPet", 4f, 0.5f);
            // Row has already filled _previewAnchor with a child Transform, and that child gets an
            // Animation here.
            SceneBuilder.Get<Transform>(pet, "_previewAnchor").gameObject.AddComponent<Animation>();
            // With no target, a click on the pet row sends ItemClick to the row's own object.
            SceneBuilder.Wire(pet, null, "ItemClick");
            _petItem = pet.gameObject;
            VerticalStoreList list = SceneBuilder.Row<VerticalStoreList>("VerticalStoreList", 4f, 0.5f);
            list.gameObject.AddComponent<UIDragPanelContents>();
            _verticalList = list.gameObject;
        }

        Transform ui = SceneBuilder.Create("UI").transform;
        PopupController popup = Popup(ui);
        WaitMessagePopupController wait = Wait(ui);
        EggUIController egg = Egg(ui);
        MisteryBoxUIController misteryBox = MisteryBox(ui);
        // Built inactive like the other screens; only the store itself starts active.
        StoreItemPreviewUIController preview = SceneBuilder.Add<StoreItemPreviewUIController>(ui, "ItemPreview", false);
        SceneBuilder.WireNew(preview.transform, "CloseButton", preview, "Close");

        // One item prefab serves all four plain item fields. Each name must match a field exactly,
        // since Find throws ArgumentException on a missing one, and CoinPacks must hold at least
        // one pack because the first is read for the top bar.
        StoreUIController store = SceneBuilder.Add<StoreUIController>(ui, "Store", true,
            "_listItem", _listItem, "_listItemPreviewList", _listItem, "_listItemPreviewOnlyList", _listItem, "_listItemSingleDescription", _listItem,
            "_listItemCategory", _categoryItem, "_listItemPetDescription", _petItem, "_verticalList", _verticalList,
            "_popupController", popup, "_waiMessageController", wait, "_misteryBoxUIController", misteryBox, "_eggUIController", egg,
            "_storeItemPreviewUIController", preview, "_currencyOfferPacks", new List<StoreItemSoftCurrency>(MainContent.CoinPacks),
            "_topBarItem", MainContent.CoinPacks[0],
            "storeNoEnoughCoinsMessageTextId", "storeNoEnoughCoinsMessage", "storeNoEnoughCoinsTitleTextId", "storeNoEnoughCoinsTitle",
            "storePurchaseFailTitleTextId", "storePurchaseFailTitle", "storePurchaseFailMessageTextId", "storePurchaseFailMessage",
            "storePurchaseSucessTitleTextId", "storePurchaseSucessTitle", "storePurchaseSucessMessageTextId", "storePurchaseSucessMessage",
            "storeItemDescriptionTitleTextId", "storeItemDescriptionTitle");
        SceneBuilder.Label(store.transform, "Title", "storeTitle");
        // Both fields were filled by Add, so this call only works after it.
        SceneBuilder.Under(store, "_listAnchor", "_dragPanel");
        // Button gives each group a child label named Text; the WireField calls below add the
        // click messages to the same group objects.
        SceneBuilder.Button(store, "_runAgainGroup", "storeRunAgain");
        SceneBuilder.Button(store, "_backGroup", "storeBack");
        SceneBuilder.WireField(store, "_runAgainGroup", store, "Continue");
        SceneBuilder.WireField(store, "_backGroup", store, "Home");
        // These buttons exist only as named children carrying their message; no field holds them.
        SceneBuilder.WireNew(store.transform, "TopBar", store, "BuyTopBarItem");
        SceneBuilder.WireNew(store.transform, "BankButton", store, "ScrollToBank");
        SceneBuilder.WireNew(store.transform, "BoostsButton", store, "ScrollToBoosts");
        Tip(store.transform, "MorePetsTip");
        // Finish gives a UIPanel to each direct child of ui, here Popup, WaitMessage, Egg,
        // MisteryBox, ItemPreview and Store.
        Finish(ui);
    }

    private static GameObject ListItem(StoreListItem row)
    {
        // Row filled _itemInventoryCount with a new child UILabelLocalize; the key is set on that
        // child.
        SceneBuilder.Set(SceneBuilder.Get<UILabelLocalize>(row, "_itemInventoryCount"), "_key", "storeItemInventoryCount");
        SceneBuilder.Get<UILabel>(row, "_friends").gameObject.SetActive(false);
        SceneBuilder.Under(row, "_saleLabel", "_saleIcon");
        // The price shows on its buy button, so an owned character shows none.
        SceneBuilder.Under(row, "_price", "_softCurrencyBuyButton");
        // One mark per upgrade level bought.
        ObjectProgressBar bar = SceneBuilder.Get<ObjectProgressBar>(row, "_upgradeBar");
        // One label per upgrade level, named Level1 onward with its number as key; with a maximum
        // of 3 this gives Level1 to Level3 reading 1, 2 and 3, since a key with no entry localizes
        // to itself.
        GameObject[] levels = new GameObject[PlayerProfile.MaxPowerUpUpgradeLevel];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = SceneBuilder.Label(bar.transform, "Level" + (i + 1), (i + 1).ToString()).gameObject;
        }
        SceneBuilder.Set(bar, "_countObjects", levels);
        SceneBuilder.Set(row, "_friendsNeededTextId", "storeFriendsNeeded");
        SceneBuilder.Get<UITweener>(row, "_tweenAnimation").enabled = false;
        SceneBuilder.Button(row, "_softCurrencyBuyButton", "storeBuy");
        SceneBuilder.Button(row, "_iapBuyButton", "storeBuyIap");
        SceneBuilder.Button(row, "_equipButton", "storeEquip");
        SceneBuilder.Button(row, "_freeButton", "storeFree");
        SceneBuilder.Button(row, "_upgradeComplete", "storeDone");
        SceneBuilder.Button(row, "_infoButton", "storeInfo");
        SceneBuilder.Button(row, "_scoreIncreaseIcon", "storeScoreBonus");
        // The soft currency, in-app and free buttons all send ItemClick to the row; equip and info
        // have handlers of their own.
        SceneBuilder.WireField(row, "_softCurrencyBuyButton", row, "ItemClick");
        SceneBuilder.WireField(row, "_iapBuyButton", row, "ItemClick");
        SceneBuilder.WireField(row, "_freeButton", row, "ItemClick");
        SceneBuilder.WireField(row, "_equipButton", row, "ItemEquipClick");
        SceneBuilder.WireField(row, "_infoButton", row, "ShowDescription");
        return row.gameObject;
    }

    internal static PopupController Popup(Transform ui)
    {
        // Built inactive; each button's label child is then moved into its button, and each button
        // sends its own click handler to the popup.
        PopupController popup = SceneBuilder.Add<PopupController>(ui, "Popup", false,
            "_popupYesTextId", "popupYes", "_popupNoTextId", "popupNo", "_popupOkTextId", "popupOk");
        SceneBuilder.Under(popup, "_leftButtonLabel", "_leftButton");
        SceneBuilder.Under(popup, "_rightButtonLabel", "_rightButton");
        SceneBuilder.Under(popup, "_middleButtonLabel", "_middleButton");
        SceneBuilder.WireField(popup, "_leftButton", popup, "OnLeftButtonClick");
        SceneBuilder.WireField(popup, "_rightButton", popup, "OnRightButtonClick");
        SceneBuilder.WireField(popup, "_middleButton", popup, "OnMiddleButtonClick");
        return popup;
    }

    internal static WaitMessagePopupController Wait(Transform ui)
    {
        WaitMessagePopupController wait = SceneBuilder.Add<WaitMessagePopupController>(ui, "WaitMessage", false);
        SceneBuilder.Label(wait.transform, "Text", "waitMessage");
        return wait;
    }

    internal static MisteryBoxUIController MisteryBox(Transform ui)
    {
        // Made before the controller so it can be passed as _itemPopAnchor, which keeps Add from
        // filling that field; it starts at the scene root and is moved under the controller once
        // that exists.
        GameObject anchor = SceneBuilder.Create("ItemPopAnchor");
        anchor.AddComponent<Animation>();
        MisteryBoxUIController misteryBox = SceneBuilder.Add<MisteryBoxUIController>(ui, "MisteryBox", false,
            "_prizes", GameContent.MisteryBoxPrizes, "_eggPrize", GameContent.EggPrize, "_itemPopAnchor", anchor,
            "_tapToOpenTextId", "misteryBoxTapToOpen", "_tapToContinueTextId", "misteryBoxTapToContinue");
        anchor.transform.parent = misteryBox.transform;
        // The box's own object is the tap target and receives MisteryBoxTap.
        SceneBuilder.Wire(misteryBox, null, "MisteryBoxTap");
        return misteryBox;
    }

    internal static EggUIController Egg(Transform ui)
    {
        // Like the mystery box anchor, the visual is built first, passed in as _eggVisual and
        // reparented after Add.
        GameObject eggVisual = SceneBuilder.Create("EggVisual");
        GameObject model = SceneBuilder.Create("Egg", eggVisual.transform);
        Animator animator = model.AddComponent<Animator>();
        animator.AddTransition("Open", "Base Layer.WaitOpened");
        model.AddComponent<MeshRenderer>();
        EggUIController egg = SceneBuilder.Add<EggUIController>(ui, "Egg", false, "_eggVisual", eggVisual, "_eggAnimator", animator,
            "_eggMaterial", new Material(), "_rareEggMaterial", new Material(), "_tapToOpenTextId", "eggTapToOpen", "_tapToContinueTextId", "eggTapToContinue");
        eggVisual.transform.parent = egg.transform;
        // As a child of _petInfo, the collect button is hidden whenever the pet info object is
        // inactive.
        SceneBuilder.Under(egg, "_collectButton", "_petInfo");
        SceneBuilder.Button(egg, "_collectButton", "eggCollect");
        // An Equip label under _petInfo doubles as the button that sends Equip to the controller.
        SceneBuilder.Wire(SceneBuilder.Label(SceneBuilder.Get<GameObject>(egg, "_petInfo").transform, "Equip", "eggEquip"), egg, "Equip");
        SceneBuilder.WireField(egg, "_collectButton", egg, "Collect");
        // Tapping the egg visual sends EggTap to the controller.
        SceneBuilder.Wire(eggVisual, egg, "EggTap");
        return egg;
    }

    // A tip: its object shows the text while the tip is on; tapping it ends the tip.
    internal static GameObject Tip(Transform parent, string nameId)
    {
        // The tip's name is also its _nameId and the localization key of its text.
        ObjectEnablerTip tip = SceneBuilder.Add<ObjectEnablerTip>(parent, nameId, true, "_nameId", nameId);
        GameObject text = SceneBuilder.Get<GameObject>(tip, "_tipObject");
        SceneBuilder.Label(text.transform, "Text", nameId);
        SceneBuilder.Wire(text, tip, "TipDone");
        // Starts hidden; the text object is returned to the caller.
        text.SetActive(false);
        return text;
    }

    // Each screen is a panel, and every script under the UI and the other roots gets blank sounds.
    internal static void Finish(Transform ui, params GameObject[] others)
    {
        // Iterating a Transform visits only its direct children, so nested objects get no panel.
        foreach (Transform screen in ui)
        {
            screen.gameObject.AddComponent<UIPanel>();
        }
        foreach (GameObject root in new List<GameObject>(others) { ui.gameObject })
        {
            // Passing true includes inactive objects, which matters because the screens are built
            // inactive.
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                GameContent.FillSounds(script);
            }
        }
    }
}
