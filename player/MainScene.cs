using Assets.Scripts.CollectSystem;
using CameraSystem;
using DataManagerSystem;
using FactorySystem;
using GameStateSystem;
using InputSystem;
using ItemSystem;
using MapSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using TimeSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using Utilities;

namespace Player
{
    /// <summary>
    /// Scene Main: the game state controller with its three states, the camera, and every manager the menus and
    /// runs reach through Instance or serialized fields, with the data assets of GameData.
    /// </summary>
    internal static class MainScene
    {
        public static void Build()
        {
            GameObject cameraRoot = Make.Obj("CameraController");
            GameObject cameraObject = Make.Obj("Main Camera", cameraRoot);
            cameraObject.tag = "MainCamera";
            var camera = Make.Add<Camera>(cameraObject);
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            var listener = Make.Add<AudioListener>(Make.Obj("AudioListener", cameraRoot));
            Make.Add<CameraController>(cameraRoot, ("cameraObj", camera), ("audioListener", listener), ("smoothFactor", 5f));

            Make.Add<InputMapper>(Make.Obj("InputMapper"));
            Make.Add<MaterialManager>(Make.Obj("MaterialManager"));
            Make.Add<SpriteManager>(Make.Obj("SpriteManager"));
            Make.Add<ItemDropController>(Make.Obj("ItemDropController"));
            Make.Add<EnemyDataManager>(Make.Obj("EnemyDataManager"));
            Make.Add<ItemDataManager>(Make.Obj("ItemDataManager"));
            Make.Add<BuildingDataManager>(Make.Obj("BuildingDataManager"));
            Make.Add<PlayerDataManager>(Make.Obj("PlayerDataManager"));
            Make.Add<PcPlatformApi.GogExtend>(Make.Obj("GogExtend"));

            GameObject states = Make.Obj("GameStateController");
            Make.Add<MenuStateController>(Make.Obj("MenuState", states));
            GameObject gameplay = Make.Obj("GamePlayState", states);
            Make.Add<TimeCounter>(gameplay);
            var volume = Make.Add<Volume>(Make.Obj("PostProcessing", gameplay));
            var factory = Make.Add<FactoryController>(Make.Obj("FactoryController", gameplay));
            var mapGenerator = Make.Add<MapGenerator>(Make.Obj("MapGenerator", gameplay));
            Make.Add<MapNavController>(mapGenerator.gameObject);
            Make.Set(mapGenerator, "navController", mapGenerator.GetComponent<MapNavController>());
            Make.Add<GamePlayStateController>(gameplay, ("postProcessingVolume", volume), ("factoryController", factory), ("mapGenerator", mapGenerator));
            Make.Add<GameOverStateController>(Make.Obj("GameOverState", states));
            Make.Add<GameStateController>(states,
                ("assetReferenceUIControllerGameObject", new AssetReferenceGameObject(GameAssets.UiKey)),
                ("assetReferenceMasterPoolGameObject", new AssetReferenceGameObject(GameAssets.MasterPoolKey)),
                ("targetPlatform", Platform.PC));

            DebugPanel.Build();
            foreach (GameObject root in new[] { cameraRoot, states })
                Host.FillPlaceholders(root, 3);
            GameData.Fill();
        }
    }
}
