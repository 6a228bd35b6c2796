/*
 * Builds the Pets screen under a new UI root. The four row prefabs are made once and cached in
 * static fields, while every other object is created again on each Build. The pet controller
 * receives the shared popups from StoreScene, two detail screens, the evolve screen, and store
 * items from MainContent, so MainContent.Fill must already have run. Buttons are then wired to
 * controller methods by method name, and StoreScene.Finish closes the build.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds the Pets scene: the pet list (hatch slots, pets, empty slots, add-slot button) and the
// evolve list with their row prefabs, the pet info, evolve and egg screens, and the pet tips.
public static class PetsScene
{
    /// <summary>
    /// Row prefabs shared by every Build; they are only created while _petItem is null.
    /// </summary>
    private static GameObject _petItem;
    private static GameObject _hatchItem;
    private static GameObject _emptyItem;
    private static GameObject _addItem;

    public static void Build()
    {
        GameContent.Load();
        // Only _petItem is checked, so all four rows are always made together. Unity's null check
        // is also true once the object has been destroyed.
        if (_petItem == null)
        {
            PetListItem pet = SceneBuilder.Row<PetListItem>("PetListItem", 1f, 1f);
            // Moves the count label under its group object.
            SceneBuilder.Under(pet, "_itemCount", "_itemCountGroup");
            SceneBuilder.Wire(pet, null, "ItemClick");
            _petItem = pet.gameObject;
            HatchSlotListItem hatch = SceneBuilder.Row<HatchSlotListItem>("HatchSlotListItem", 1f, 1f);
            // Two separate materials for the normal and the rare egg.
            SceneBuilder.Set(hatch, "_eggMaterial", new Material());
            SceneBuilder.Set(hatch, "_rareEggMaterial", new Material());
            // The egg's mesh renderer sits on a new child of the existing _eggVisual object.
            SceneBuilder.Create("Egg", SceneBuilder.Get<GameObject>(hatch, "_eggVisual").transform).AddComponent<MeshRenderer>();
            SceneBuilder.Button(hatch, "_finishButtom", "petSlotFinishNow");
            SceneBuilder.Under(hatch, "_hatchButtonLabel", "_openButton");
            // The label text is set directly from the localised petSlotOpen key.
            SceneBuilder.Get<UILabel>(hatch, "_hatchButtonLabel").text = Localization.Localize("petSlotOpen");
            SceneBuilder.Wire(hatch, null, "ItemClick");
            // The finish and open buttons both route to ItemClick, like a tap on the row itself.
            SceneBuilder.WireField(hatch, "_finishButtom", hatch, "ItemClick");
            SceneBuilder.WireField(hatch, "_openButton", hatch, "ItemClick");
            _hatchItem = hatch.gameObject;
            _emptyItem = SceneBuilder.Row<EmptySlotListItem>("EmptySlotListItem", 1f, 1f).gameObject;
            SceneBuilder.Label(_emptyItem.transform, "Text", "petSlotEmpty");
            SceneBuilder.Wire(_emptyItem, null, "ItemClick");
            _addItem = SceneBuilder.Row<AddSlotListItem>("AddSlotListItem", 1f, 1f).gameObject;
            SceneBuilder.Label(_addItem.transform, "Text", "petSlotAdd");
            SceneBuilder.Wire(_addItem, null, "ItemClick");
        }

        Transform ui = SceneBuilder.Create("UI").transform;
        PopupController popup = StoreScene.Popup(ui);
        WaitMessagePopupController wait = StoreScene.Wait(ui);
        EggUIController egg = StoreScene.Egg(ui);
        // The same detail screen is built twice; the evolved copy differs only by its success
        // title.
        PetInfoUIController info = Info(ui, "PetInfo");
        PetInfoUIController evolved = Info(ui, "PetEvolved");
        SceneBuilder.Label(evolved.transform, "Title", "petEvolveSuccess");
        PetEvolveUIController evolve = SceneBuilder.Add<PetEvolveUIController>(ui, "PetEvolve", false);
        // The Evolve label object is itself the confirm button.
        SceneBuilder.Wire(SceneBuilder.Label(evolve.transform, "Evolve", "petEvolveConfirm"), evolve, "Evolve");
        SceneBuilder.WireNew(evolve.transform, "BackButton", evolve, "Back");

        // Arguments after the flag are field-name and value pairs. The coin packs are copied into
        // a new list, and CoinPacks[0] also serves as the top-bar offer, so both need Fill to have
        // filled CoinPacks.
        PetUIController pets = SceneBuilder.Add<PetUIController>(ui, "Pets", true,
            "_listItem", _petItem, "_addSlotListItem", _addItem, "_emptySlotListItem", _emptyItem, "_hatchEggListItem", _hatchItem,
            "_popupController", popup, "_waiMessageController", wait, "_eggUIController", egg, "_petInfoUIController", info,
            "_petEvolveSuccessUIController", evolved, "_petEvolveUIController", evolve,
            "_currencyOfferPacks", new List<StoreItemSoftCurrency>(MainContent.CoinPacks), "_topBarItem", MainContent.CoinPacks[0],
            "_petEgg", MainContent.Egg, "_rarePetEgg", MainContent.RareEgg, "_petSlotStoreItem", MainContent.PetSlot, "_petEvolveStoreItem", MainContent.Evolve,
            "storeNoEnoughCoinsMessageTextId", "storeNoEnoughCoinsMessage", "storeNoEnoughCoinsTitleTextId", "storeNoEnoughCoinsTitle",
            "storePurchaseFailTitleTextId", "storePurchaseFailTitle", "storePurchaseFailMessageTextId", "storePurchaseFailMessage",
            "storePurchaseSucessTitleTextId", "storePurchaseSucessTitle", "storePurchaseSucessMessageTextId", "storePurchaseSucessMessage",
            "storeItemDescriptionTitleTextId", "storeItemDescriptionTitle");
        SceneBuilder.Label(pets.transform, "Title", "petsTitle");
        SceneBuilder.Label(SceneBuilder.Get<UILabel>(pets, "_eggPriceLabel").transform, "Text", "petBuyEgg");
        // The drag panel goes under the all-pets group and the list anchor under the drag panel;
        // the evolve fields nest the same way inside the evolve group.
        SceneBuilder.Under(pets, "_dragPanel", "_allPetsGroup");
        SceneBuilder.Under(pets, "_listAnchor", "_dragPanel");
        foreach (string field in new[] { "_dragPanelEvolve", "_evolveItemAnchor", "_evolvePetName", "_evolveColorBG" })
        {
            SceneBuilder.Under(pets, field, "_evolvePetGroup");
        }
        SceneBuilder.Under(pets, "_listAnchorEvolve", "_dragPanelEvolve");
        GameObject evolveGroup = SceneBuilder.Get<GameObject>(pets, "_evolvePetGroup");
        SceneBuilder.Label(evolveGroup.transform, "Title", "petEvolveSelect");
        // Hidden only after its title label has been added.
        evolveGroup.SetActive(false);
        SceneBuilder.Get<GameObjectToggle>(pets, "_screenFlash").gameObject.SetActive(false);
        SceneBuilder.Button(pets, "_cancelEvolveGroup", "petEvolveCancel");
        SceneBuilder.Button(pets, "_backGroup", "storeBack");
        SceneBuilder.WireField(pets, "_backGroup", pets, "Home");
        SceneBuilder.WireField(pets, "_cancelEvolveGroup", pets, "CancelEvolve");
        // Tapping the egg price label buys an egg.
        SceneBuilder.WireField(pets, "_eggPriceLabel", pets, "BuyEgg");
        // WireNew creates each named child and wires it to the given method.
        SceneBuilder.WireNew(pets.transform, "RareEggButton", pets, "BuyRareEgg");
        SceneBuilder.WireNew(pets.transform, "RunButton", pets, "Run");
        SceneBuilder.WireNew(pets.transform, "TopBar", pets, "BuyTopBarItem");
        SceneBuilder.WireNew(pets.transform, "BankButton", pets, "ScrollToBank");
        // Tapping an egg tip also hatches the first pending egg.
        SceneBuilder.Wire(StoreScene.Tip(pets.transform, "FinishEggTip"), pets, "FinishPendingEgg");
        SceneBuilder.Wire(StoreScene.Tip(pets.transform, "OpenEggTip"), pets, "OpenPendingEgg");
        // The two about tips are only created and call no controller method.
        StoreScene.Tip(pets.transform, "AboutPetsTip");
        StoreScene.Tip(pets.transform, "AboutEvolveTip");
        // Runs last, after every screen exists under the UI root.
        StoreScene.Finish(ui);
    }

    // The pet detail screen: the action buttons sit in their group, the egg offer in its own.
    private static PetInfoUIController Info(Transform ui, string name)
    {
        // Gathers the four action buttons and the sell price label in the buttons group, and the
        // egg price in the egg offer group.
        PetInfoUIController info = SceneBuilder.Add<PetInfoUIController>(ui, name, false);
        foreach (string button in new[] { "_buttonEquip", "_buttonEquipped", "_buttonSell", "_buttonEvolve", "_sellPetPrizeLabel" })
        {
            SceneBuilder.Under(info, button, "_buttonsGroup");
        }
        SceneBuilder.Under(info, "_eggPriceLabel", "_buyEggGroup");
        // Each button is labelled first and then wired; the equipped button gets a label but no
        // method.
        SceneBuilder.Button(info, "_buttonEquip", "petEquip");
        SceneBuilder.Button(info, "_buttonEquipped", "petEquipped");
        SceneBuilder.Button(info, "_buttonSell", "petSell");
        SceneBuilder.Button(info, "_buttonEvolve", "petEvolve");
        SceneBuilder.Button(info, "_buyEggGroup", "petBuyEgg");
        SceneBuilder.WireField(info, "_buttonEquip", info, "Equip");
        SceneBuilder.WireField(info, "_buttonSell", info, "Sell");
        SceneBuilder.WireField(info, "_buttonEvolve", info, "Evolve");
        SceneBuilder.WireField(info, "_buyEggGroup", info, "BuyEgg");
        // Adds a close button that hides the screen.
        SceneBuilder.WireNew(info.transform, "CloseButton", info, "Hide");
        return info;
    }
}
