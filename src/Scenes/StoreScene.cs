using System.Collections.Generic;
using UnityEngine;

// Builds the Store scene: the store list with its row prefabs, the popup, wait message, mystery box,
// egg and preview screens (inactive until shown). The catalogue lives in StoreManager (MainContent).
// The helpers here are shared by the other menu scenes (Pets, BonusRound).
public static class StoreScene
{
    private static GameObject _listItem;
    private static GameObject _categoryItem;
    private static GameObject _petItem;
    private static GameObject _horizontalList;

    public static void Build()
    {
        GameContent.Load();
        if (_listItem == null)
        {
            _listItem = ListItem(Row<StoreListItem>("StoreListItem", 4f, 0.3f));
            _categoryItem = Row<StoreListCategory>("StoreListCategory", 4f, 0.2f).gameObject;
            StoreListItemPet pet = Row<StoreListItemPet>("StoreListItemPet", 4f, 0.5f);
            SceneBuilder.Get<Transform>(pet, "_previewAnchor").gameObject.AddComponent<Animation>();
            _petItem = pet.gameObject;
            VerticalStoreList list = Row<VerticalStoreList>("VerticalStoreList", 4f, 0.5f);
            list.gameObject.AddComponent<UIDragPanelContents>();
            _horizontalList = list.gameObject;
        }

        Transform ui = SceneBuilder.Create("UI").transform;
        PopupController popup = Popup(ui);
        WaitMessagePopupController wait = Wait(ui);
        EggUIController egg = Egg(ui);

        GameObject visual = SceneBuilder.Create("ItemPopAnchor");
        visual.AddComponent<Animation>();
        MisteryBoxUIController misteryBox = Add<MisteryBoxUIController>(ui, "MisteryBox", false,
            "_prizes", GameContent.MisteryBoxPrizes, "_eggPrize", GameContent.EggPrize, "_itemPopAnchor", visual,
            "_tapToOpenTextId", "misteryBoxTapToOpen", "_tapToContinueTextId", "misteryBoxTapToContinue");
        visual.transform.parent = misteryBox.transform;

        StoreItemPreviewUIController preview = Add<StoreItemPreviewUIController>(ui, "ItemPreview", false);

        StoreUIController store = Add<StoreUIController>(ui, "Store", true,
            "_listItem", _listItem, "_listItemPreviewList", _listItem, "_listItemPreviewOnlyList", _listItem, "_listItemSingleDescription", _listItem,
            "_listItemCategory", _categoryItem, "_listItemPetDescription", _petItem, "_verticalList", _horizontalList,
            "_popupController", popup, "_waiMessageController", wait, "_misteryBoxUIController", misteryBox, "_eggUIController", egg,
            "_storeItemPreviewUIController", preview, "_currencyOfferPacks", new List<StoreItemSoftCurrency>(MainContent.CoinPacks),
            "_topBarItem", MainContent.CoinPacks[0],
            "storeNoEnoughCoinsMessageTextId", "storeNoEnoughCoinsMessage", "storeNoEnoughCoinsTitleTextId", "storeNoEnoughCoinsTitle",
            "storePurchaseFailTitleTextId", "storePurchaseFailTitle", "storePurchaseFailMessageTextId", "storePurchaseFailMessage",
            "storePurchaseSucessTitleTextId", "storePurchaseSucessTitle", "storePurchaseSucessMessageTextId", "storePurchaseSucessMessage",
            "storeItemDescriptionTitleTextId", "storeItemDescriptionTitle");
        Label(store.transform, "Title", "storeTitle");
        Under(store, "_listAnchor", "_dragPanel");
        Button(store, "_runAgainGroup", "storeRunAgain");
        Button(store, "_backGroup", "storeBack");
        Tip(store.transform, "MorePetsTip");
        Finish(ui);
    }

    // A new object under parent holding T: fields set from name/value pairs, the rest filled.
    internal static T Add<T>(Transform parent, string name, bool active, params object[] fields) where T : Component
    {
        T component = SceneBuilder.Create(name, parent).AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            SceneBuilder.Set(component, (string)fields[i], fields[i + 1]);
        }
        SceneBuilder.FillReferences(component);
        component.gameObject.SetActive(active);
        return component;
    }

    internal static UILabel Label(Transform parent, string name, string key)
    {
        UILabel label = SceneBuilder.Create(name, parent).AddComponent<UILabel>();
        label.text = Localization.Localize(key);
        return label;
    }

    // Moves what one field holds under what another holds (a list under its panel, a button in its group).
    internal static void Under(Component owner, string field, string parentField)
    {
        TransformOf(SceneBuilder.Get<object>(owner, field)).parent = TransformOf(SceneBuilder.Get<object>(owner, parentField));
    }

    // A button (or group) field gets a label with the key as its text.
    internal static void Button(Component owner, string field, string key)
    {
        Label(TransformOf(SceneBuilder.Get<object>(owner, field)), "Text", key);
    }

    private static Transform TransformOf(object value)
    {
        return value is GameObject ? ((GameObject)value).transform : ((Component)value).transform;
    }

    // A list row prefab; its collider's size spaces the rows.
    internal static T Row<T>(string name, float width, float height) where T : Component
    {
        GameObject go = SceneBuilder.Prefab(name);
        go.AddComponent<Collider>().size = new Vector3(width, height, 0.1f);
        T row = go.AddComponent<T>();
        SceneBuilder.FillReferences(row);
        return row;
    }

    private static GameObject ListItem(StoreListItem row)
    {
        SceneBuilder.Set(SceneBuilder.Get<UILabelLocalize>(row, "_itemInventoryCount"), "_key", "storeItemInventoryCount");
        SceneBuilder.Get<UILabel>(row, "_friends").gameObject.SetActive(false);
        Under(row, "_saleLabel", "_saleIcon");
        // One mark per upgrade level bought.
        ObjectProgressBar bar = SceneBuilder.Get<ObjectProgressBar>(row, "_upgradeBar");
        GameObject[] levels = new GameObject[PlayerProfile.MaxPowerUpUpgradeLevel];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = Label(bar.transform, "Level" + (i + 1), (i + 1).ToString()).gameObject;
        }
        SceneBuilder.Set(bar, "_countObjects", levels);
        SceneBuilder.Set(row, "_friendsNeededTextId", "storeFriendsNeeded");
        SceneBuilder.Get<UITweener>(row, "_tweenAnimation").enabled = false;
        Button(row, "_softCurrencyBuyButton", "storeBuy");
        Button(row, "_iapBuyButton", "storeBuyIap");
        Button(row, "_equipButton", "storeEquip");
        Button(row, "_freeButton", "storeFree");
        Button(row, "_upgradeComplete", "storeDone");
        Button(row, "_infoButton", "storeInfo");
        Button(row, "_scoreIncreaseIcon", "storeScoreBonus");
        return row.gameObject;
    }

    internal static PopupController Popup(Transform ui)
    {
        PopupController popup = Add<PopupController>(ui, "Popup", false,
            "_popupYesTextId", "popupYes", "_popupNoTextId", "popupNo", "_popupOkTextId", "popupOk");
        Under(popup, "_leftButtonLabel", "_leftButton");
        Under(popup, "_rightButtonLabel", "_rightButton");
        Under(popup, "_middleButtonLabel", "_middleButton");
        return popup;
    }

    internal static WaitMessagePopupController Wait(Transform ui)
    {
        WaitMessagePopupController wait = Add<WaitMessagePopupController>(ui, "WaitMessage", false);
        Label(wait.transform, "Text", "waitMessage");
        return wait;
    }

    internal static EggUIController Egg(Transform ui)
    {
        GameObject eggVisual = SceneBuilder.Create("EggVisual");
        GameObject model = SceneBuilder.Create("Egg", eggVisual.transform);
        Animator animator = model.AddComponent<Animator>();
        animator.AddTransition("Open", "Base Layer.WaitOpened");
        model.AddComponent<MeshRenderer>();
        EggUIController egg = Add<EggUIController>(ui, "Egg", false, "_eggVisual", eggVisual, "_eggAnimator", animator,
            "_eggMaterial", new Material(), "_rareEggMaterial", new Material(), "_tapToOpenTextId", "eggTapToOpen", "_tapToContinueTextId", "eggTapToContinue");
        eggVisual.transform.parent = egg.transform;
        Under(egg, "_collectButton", "_petInfo");
        Button(egg, "_collectButton", "eggCollect");
        Label(SceneBuilder.Get<GameObject>(egg, "_petInfo").transform, "Equip", "eggEquip");
        return egg;
    }

    // A tip: its object shows the text while the tip is on.
    internal static void Tip(Transform parent, string nameId)
    {
        ObjectEnablerTip tip = Add<ObjectEnablerTip>(parent, nameId, true, "_nameId", nameId);
        GameObject text = SceneBuilder.Get<GameObject>(tip, "_tipObject");
        Label(text.transform, "Text", nameId);
        text.SetActive(false);
    }

    // Each screen is a panel, and every script gets blank sounds.
    internal static void Finish(Transform ui)
    {
        foreach (Transform screen in ui)
        {
            screen.gameObject.AddComponent<UIPanel>();
        }
        foreach (MonoBehaviour script in ui.GetComponentsInChildren<MonoBehaviour>(true))
        {
            GameContent.FillSounds(script);
        }
    }
}
