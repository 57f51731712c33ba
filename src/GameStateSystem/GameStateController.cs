/*
 * Switches between the menu, gameplay and game-over states, each a child component that implements
 * IGameState. Every transition first tears down the current state, then initializes the child of
 * the target type and records it as current. On start it sets the platform, listens for the
 * GoToGameOver signal and loads the UI controller asynchronously, then hides the loading screen
 * with GoToMenuState as its callback. Entering gameplay also instantiates the master object pool
 * when none exists and waits for its pools to finish loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObjectPoolerSystem;
using QFSW.MOP2;
using Signal;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Linq;
using MenuSystem;
using PlayerSystem;
using TransitionSystem;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Utilities;
using velbevex.Signaler.Core;

namespace GameStateSystem
{
    public class GameStateController : MonoBehaviour, ISubscriber, IBroadcaster
    {
        [SerializeField] private AssetReferenceGameObject assetReferenceMasterPoolGameObject;
        private AsyncOperationHandle<GameObject> _opHandleMasterObjectPool;
        [SerializeField] private AssetReferenceGameObject assetReferenceUIControllerGameObject;
        
        [SerializeField] private Platform targetPlatform;
        private GameObject _masterPoolGameObject;
        
        /// <summary>
        /// Filled once in Awake from child components, and the Go methods search it by concrete
        /// type.
        /// </summary>
        private List<IGameState> _gameState = new List<IGameState>();

        private IGameState _currentState;

        private MessageSubscription<GoToGameOver> _goToGameOverMessageSubscription;

        private void Awake()
        {
            foreach (var gameState in GetComponentsInChildren<IGameState>())
            {
                _gameState.Add(gameState);
            }

            if (_gameState.Count < 1)
            {
                Debug.LogError("GameState is missing");
            }
        }

        private void Start()
        {
            ConstantData.CurrentPlatform = targetPlatform;
                
            _goToGameOverMessageSubscription = Signaler.Instance.Subscribe<GoToGameOver>(
                this,
                GoToGameOverFromSignal);
            
            LoadResources();
        }
        

        private void LoadResources()
        {
            TransitionController.Instance.ToggleLoading(true);
            assetReferenceUIControllerGameObject.InstantiateAsync(null).Completed += (asyncOperation) =>
            {
                UIController.instance.Setup(this);
                UIController.instance.SetPlatform(targetPlatform);
                TransitionController.Instance.ToggleLoading(false, GoToMenuState);
            };
        }

        public void GoToMenuState()
        {
            TeardownCurrentState();
            // If several children share a type, each one is initialized in turn and the last
            // becomes current.
            foreach (MenuStateController gameState in _gameState.OfType<MenuStateController>())
            {
                _currentState = gameState;
                gameState.Initialize(this);
            }
        }
        
        public void GoToMenuStateWithoutSplashScreen()
        {
            TeardownCurrentState();

            // Releasing the pool here means the next gameplay entry instantiates a fresh one,
            // whose initializer reads the current stage and start weapon again.
            if (_masterPoolGameObject != null)
            {
                Debug.LogError("Release Master");
                Addressables.Release(_opHandleMasterObjectPool);
                _masterPoolGameObject = null;
            }

            foreach (MenuStateController gameState in _gameState.OfType<MenuStateController>())
            {
                _currentState = gameState;
                gameState.InitializeWithoutSplashScreen();
            }
        }

        public void GoToGameplayState()
        {
            StartCoroutine(GoToGameplayCoroutine());
        }

        IEnumerator GoToGameplayCoroutine()
        {
            TeardownCurrentState();
            TransitionController.Instance.ToggleLoading(true);
            
            // The master pool survives between rounds and is built only when it is absent, so a
            // later round reuses the loaded pools unless GoToMenuStateWithoutSplashScreen released
            // them.
            if (_masterPoolGameObject == null)
            {
                _opHandleMasterObjectPool = Addressables.InstantiateAsync(assetReferenceMasterPoolGameObject);
                _opHandleMasterObjectPool.Completed += (asyncOperation) =>
                {
                    _masterPoolGameObject = asyncOperation.Result;
                };
                
                yield return  new WaitUntil(() => _opHandleMasterObjectPool.IsDone);

                ObjectPoolInitializer masterObjectPooler = _masterPoolGameObject.GetComponent<ObjectPoolInitializer>();

                // Once the instance exists, the coroutine also waits for ObjectPoolInitializer to
                // report that its asynchronous weapon and boss pool loads have finished.
                yield return new WaitUntil(() => masterObjectPooler.IsCompleteSetup);
            }
            
            foreach (GamePlayStateController gameState in _gameState.OfType<GamePlayStateController>())
            {
                _currentState = gameState;
                gameState.Initialize(this);
            }
        }

        public void StartGamePlay()
        {
            foreach (GamePlayStateController gameState in _gameState.OfType<GamePlayStateController>())
            {
                gameState.StartGamePlay();
            }
        }
        
        /// <summary>
        /// Signal handler subscribed in Start, which only forwards to GoToGameOverState.
        /// </summary>
        private bool GoToGameOverFromSignal(GoToGameOver signal)
        {
            GoToGameOverState();
            return true;
        }

        public void GoToGameOverState()
        {
            TeardownCurrentState();

            foreach (GameOverStateController gameState in _gameState.OfType<GameOverStateController>())
            {
                _currentState = gameState;
                gameState.Initialize(this);
            }
        }

        /// <summary>
        /// The current state is null before the first transition. After teardown it stays recorded
        /// until the next state replaces it.
        /// </summary>
        private void TeardownCurrentState()
        {
            if (_currentState == null)
                return;
            
            _currentState.Teardown();
        }

        private void OnDestroy()
        {
            // Clears all signal subscriptions and cancels every running LeanTween, including
            // delayed calls started by the state controllers.
            Signaler.Instance.Purge();
            LeanTween.cancelAll();
        }
    }
}
