using System.Collections.Generic;
using UnityEngine;

// Builds the Main scene: RunnerApp on the root and the managers that live beside it, kept across scene loads.
// Their content comes from MainContent.
public static class MainScene
{
    public static void Build()
    {
        // Filled while inactive, so each Awake sees its serialized fields as after a scene load.
        GameObject root = SceneBuilder.Create("Main");
        root.SetActive(false);

        RunnerApp app = root.AddComponent<RunnerApp>();
        SceneBuilder.FillReferences(app);

        StoreManager store = Add<StoreManager>(root);
        StoreData storeData = new StoreData();
        SceneBuilder.Set(storeData, "_categories", new List<StoreCategory>());
        SceneBuilder.Set(store, "_storeData", storeData);

        SoundManager sound = Add<SoundManager>(root);
        sound._backgroundMusicList = ScriptableObject.CreateInstance<BackgroundMusicList>();
        sound._backgroundMusicList._backgroundMusics = new BGMData[0];

        Add<MissionsController>(root);
        Add<PetManager>(root);
        Add<DailyEventsManager>(root);
        Add<DefaultNotifications>(root);
        Add<TipSystemManager>(root);
        Add<NinjaAnalyticsManager>(root);
        Texture2D defaultProfileImage = new Texture2D(64, 64);
        defaultProfileImage.name = "DefaultProfileImage";
        SceneBuilder.Set(Add<RunnerSocialManager>(root), "_defaultProfileImage", defaultProfileImage);

        MainContent.Fill(root);
        root.SetActive(true);
    }

    private static T Add<T>(GameObject root) where T : Component
    {
        T component = SceneBuilder.Create(typeof(T).Name, root.transform).AddComponent<T>();
        SceneBuilder.FillReferences(component);
        return component;
    }
}
