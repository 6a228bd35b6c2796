using System.Collections.Generic;
using UnityEngine;

// Builds the BonusRound scene: the wheel with its ten regions, five of them prizes whose light shows
// the discount won. Escape (the back key) goes home.
public static class BonusRoundScene
{
    public static void Build()
    {
        GameContent.Load();
        Transform ui = SceneBuilder.Create("UI").transform;
        GameObject wheel = SceneBuilder.Create("Wheel", ui);
        List<WheelSpinController.WheelRegion> regions = new List<WheelSpinController.WheelRegion>();
        // Even regions: a stop on region 9, past the last of them, turns on to region 0.
        for (int region = 0; region < WheelSpinController.AngDivisions; region += 2)
        {
            WheelSpinController.WheelRegion prize = new WheelSpinController.WheelRegion();
            prize.Region = region;
            prize.Discount = (region + 1) * 5;
            prize.Light = SceneBuilder.Create("Light" + region, wheel.transform);
            SceneBuilder.Label(prize.Light.transform, "Text", "wheelPrize").text = string.Format(Localization.Localize("wheelPrize"), prize.Discount);
            prize.Light.SetActive(false);
            regions.Add(prize);
        }
        WheelSpinController spin = SceneBuilder.Add<WheelSpinController>(ui, "BonusRound", true, "_wheel", wheel.transform, "_validRegions", regions);
        wheel.transform.parent = spin.transform;
        SceneBuilder.Label(spin.transform, "Title", "bonusRoundTitle");
        SceneBuilder.Button(spin, "_spinButton", "bonusRoundSpin");
        SceneBuilder.Button(spin, "_stopButton", "bonusRoundStop");
        SceneBuilder.WireField(spin, "_spinButton", spin, "StartSpin");
        SceneBuilder.WireField(spin, "_stopButton", spin, "StopSpin");
        UIKeyButtonMessage back = spin.gameObject.AddComponent<UIKeyButtonMessage>();
        back.target = RunnerApp.Instance.gameObject;
        back.functionName = "Home";
        StoreScene.Finish(ui);
    }
}
