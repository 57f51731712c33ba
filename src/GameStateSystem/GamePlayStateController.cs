/*
 * Runs one gameplay round in steps driven by GameStateController. Initialize resets the in-run
 * resource counters, sizes and builds the stage map and wires the factory, then hides the loading
 * screen with PrepareGamePlay as its callback. StartGamePlay, called later, unlocks input and
 * starts the round after a short delay. A TimeCounter on the same GameObject holds the round clock
 * and the spawn checks, and Teardown undoes the round's map, pools, UI and audio state.
 */
using AudioSystem;
using CameraSystem;
using Assets.Scripts.CollectSystem;
using DataManagerSystem;
using FactorySystem;
using MapSystem;
using MenuSystem;
using Utilities;
using PlayerSystem;
using TimeSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SocialPlatforms;

namespace GameStateSystem
{
    public class GamePlayStateController : MonoBehaviour, IGameState
    {
        [SerializeField] private Volume postProcessingVolume;
        [SerializeField] private VolumeProfile[] volumeProfiles;
        [SerializeField] private FactoryController factoryController;
        [SerializeField] private MapGenerator mapGenerator;
        
        /// <summary>
        /// Taken from this GameObject in Awake and handed to the factory there, so the factory and
        /// this controller work with the same counter.
        /// </summary>
        private TimeCounter _timeCounter;

        private void Awake()
        {
            _timeCounter = GetComponent<TimeCounter>();
            factoryController.Setup(mapGenerator, _timeCounter);
        }

        public void Initialize(GameStateController gameStateController)
        {
            // The game-over state adds these per-run counters into the stored totals, so they must
            // start at zero each round.
            ConstantData.ResourceInGameWood = 0;
            ConstantData.ResourceInGameIron = 0;
            ConstantData.ResourceInGameGold = 0;
            ConstantData.currentGameState = GameState.GameplayState;
            mapGenerator.SetArenaSize();
            mapGenerator.CreateMap();
            factoryController.SetupGameState(gameStateController, this);
            factoryController.SetupList();
            TransitionSystem.TransitionController.Instance.ToggleLoading(false, PrepareGamePlay);
        }
        
        private void PrepareGamePlay()
        {
            factoryController.SetupSpawn();
            // volumeProfiles needs an entry for every stage index, because the profile is picked
            // by ConstantData.StageIndex just like the map data.
            postProcessingVolume.profile = volumeProfiles[ConstantData.StageIndex];
            
            UIController.instance.ShowMenu(MenuSystem.UIType.Prepare, true);
            AudioController.Instance.PlayBgm(Globals.BattleBgmStringKey, true);
        }

        public void StartGamePlay()
        {
            // Everything below runs about 0.89 seconds after the call, not at once. Resetting the
            // time before enabling counting makes the round clock start from zero.
            LeanTween.delayedCall(0.88888888888f, () =>
            {
                UIController.instance.ShowMenu(UIType.GameplayHUD, true);
                UIController.instance.ShowTutorial(TutorialEnum.Basic, true);

                PlayerDataManager.Instance.StartBurstGauge();
                UIController.instance.DisableBossHealthBar();
                UIController.instance.SetIsLockInput(false);

                ResetTime();
                SetCountTimeEnable(true);
                SetCheckSpawnEnable(true);

                var startUpBonusLevel = PlayerDataManager.Instance.GetTemporaryBonusStats().startUpBonusLevel;
                
                ConstantData.player.GetComponent<PlayerStatusController>().OnForceLevelUpOnStart(startUpBonusLevel);
            });
        }

        public void SetCountTimeEnable(bool isEnable)
        {
            _timeCounter.SetCountTimeEnable(isEnable);
        }

        public void SetCheckSpawnEnable(bool isEnable)
        {
            _timeCounter.SetCheckSpawnEnable(isEnable);
        }

        public void ResetTime() 
        {
            _timeCounter.ResetTime();
        }

        public void Teardown()
        {
            ResetTime();
            factoryController.OnTearDown();
            PlayerDataManager.Instance.ResetVariable();
            ItemDataManager.Instance.ClearPool();
            ItemDataManager.Instance.ResetBonus();
            CameraController.Instance.ResetCamera();
            AudioController.Instance.CancelFade();
            AudioController.Instance.SetCountInterval(false);
            mapGenerator.ClearMap();
            ItemDropController.instance.Reset();
            UIController.instance.StopCountdown();
            UIController.instance.DisableBossHealthBar();
            UIController.instance.ClearAllSkillIcon();
            
            // Cleared here so the next round does not start with a boss flagged as alive.
            ConstantData.IsBossAlive = false;
        }
    }
}
