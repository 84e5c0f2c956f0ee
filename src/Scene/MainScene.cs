/*
 * Assembles the whole Main scene and returns its GameMain. A camera comes first, then an inactive
 * canvas carrying GameMain and AdManager, which are wired to each other. A stretched Layers node
 * then receives every layer in list order, and each layer is given the GameMain back-reference.
 * One coin prefab is built before any layer and shared by the layers and the dialog prefabs, and
 * the dialog prefabs are made last, just before the canvas is switched on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Main scene: the camera, /Canvas with GameMain and /Canvas/Layers with every layer, and the prefabs
/// the scripts load. Built inactive, then activated, so that every Awake sees the whole scene (as a scene load).
/// </summary>
public static class MainScene
{
    public const float WIDTH = 1080f;
    public const float HEIGHT = 1920f;

    public static GameMain Build()
    {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();

        // With no parent, the canvas node gets anchored position (540, 960) and size 1080 by 1920,
        // so its centre sits at the middle of the reference frame.
        GameObject canvasObject = UIBuilder.Node(null, "Canvas", WIDTH / 2f, HEIGHT / 2f, WIDTH, HEIGHT);
        canvasObject.SetActive(false);
        canvasObject.AddComponent<Canvas>().worldCamera = camera;
        GameMain gameMain = canvasObject.AddComponent<GameMain>();
        AdManager adManager = canvasObject.AddComponent<AdManager>();
        adManager.m_GameMain = gameMain;
        gameMain.m_AdManager = adManager;

        GameObject layers = UIBuilder.Stretch(canvasObject, "Layers");
        gameMain.m_Container = layers.transform;

        GameObject awingCoin = PrefabBuilder.BuildAwingCoin();
        List<LayerMain> all = new List<LayerMain>();
        all.Add(HomeBuilder.Build(layers, awingCoin));
        all.Add(SettingsBuilder.Build(layers));
        all.Add(CrosswordBuilder.Build(layers, awingCoin));
        all.Add(CompleteBuilder.BuildComplete(layers, awingCoin));
        all.Add(CompleteBuilder.BuildExtraWords(layers));
        all.Add(CompleteBuilder.BuildMenu(layers));
        all.Add(ShopBuilder.Build(layers));
        all.Add(DailyChallengeBuilder.Build(layers, awingCoin));
        all.Add(MatrixModeBuilder.Build(layers, awingCoin));
        all.Add(DailyChallengeBuilder.BuildComplete(layers));
        all.Add(ThemeShopBuilder.Build(layers));
        foreach (LayerMain layer in all)
        {
            layer.m_GameMain = gameMain;
        }
        gameMain.m_Layers = all;

        PrefabBuilder.BuildDialogs(awingCoin);

        canvasObject.SetActive(true);
        return gameMain;
    }
}
