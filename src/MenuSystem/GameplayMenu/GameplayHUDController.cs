/*
 * Drives the in-game HUD, which covers time, boss warning and health, skill icons, health,
 * experience and burst bars, resource counts and a queue of tutorial pop-ups. Most members are
 * setters that gameplay code calls to copy values into UI elements. Tutorials run one at a time in
 * a coroutine that shows each page of a tutorial for 5 s and stacks the pages on screen. Requests
 * that arrive while a tutorial is running wait in a queue, and each is re-checked against game
 * state before it is shown. TeardownDisplay stops the coroutine, empties the queues and destroys
 * shown pages so the next run starts clean.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.CollectSystem;
using AudioSystem;
using InputSystem;
using ItemSystem;
using MenuSystem.Bestiary.Enemy;
using PlayerSystem;
using TransitionSystem;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.GameplayMenu
{
    public class GameplayHUDController : MonoBehaviour, IMenuUI
    {
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        [Header("HUD elements")]
        [Header("Player Character")]
        [SerializeField] private Image playerCharacterImage;

        [Header("Player Weapon")]
        [SerializeField] private Image playerWeaponImage;
        
        [Header("Time")]
        [SerializeField] private Text timeCounter;

        [Header("Boss")]
        [SerializeField] private GameObject bossHealthBarRootObject;
        [SerializeField] private GameObject warningSignRoot;
        [SerializeField] private Image bossHealthBarImage;
        [SerializeField] private Text warningSign;
        [SerializeField] private EnemyDataContainer bossData;

        [Header("Skill Icon")]
        [SerializeField] private GameObject topSkillIconPrefab;
        [SerializeField] private Transform topSkillIconLayoutGroup;
        
        /// <summary>
        /// One icon slot per allowed skill. All slots are created and hidden in Awake.
        /// </summary>
        private Image[] _topSkillIcons = new Image[Globals.LimitSkillCount];
        
        /// <summary>
        /// Next free icon slot. Only SetPlayerWeaponImage resets it to 0.
        /// </summary>
        private int _currentTopSkillIcon;
        
        [Header("Status")]
        [SerializeField] private Image expBar;
        [SerializeField] private Image healthBar;
        [SerializeField] private Text levelText;

        [Header("Burst Bar")]
        [SerializeField] private Image burstBar;

        [Header("Resource")]
        [SerializeField] private Text woodCount;
        [SerializeField] private Text ironCount;
        [SerializeField] private Text goldCount;

        [Header("Tutorial")]
        private Platform _platform;
        
        /// <summary>
        /// Kept in step with _isRequiredCloseQueue: each enqueue and dequeue touches both, so
        /// matching positions belong together.
        /// </summary>
        private readonly Queue<TutorialEnum> _tutorialQueue = new Queue<TutorialEnum>();
        private readonly Queue<bool> _isRequiredCloseQueue = new Queue<bool>();
        
        /// <summary>
        /// Non-null only while ShowTutorialCycle is running, and ShowTutorial uses this to choose
        /// between starting now and queuing.
        /// </summary>
        private Coroutine _tutorialCoroutine;
        
        /// <summary>
        /// Read when the last page ends. CloseTutorial can switch it on while the cycle is still
        /// running.
        /// </summary>
        private bool _isRequiredCloseTutorial;
        
        private TutorialEnum _currentShowTutorial;

        private int _scaleTalkLTid;
        
        [SerializeField] private TutorialScriptableObjects tutorialScriptableObjects;
        [SerializeField] private Image tutorialTalk;
        [SerializeField] private GameObject tutorialPrefabs;
        
        /// <summary>
        /// Page objects now on screen, oldest first; index 0 is always the one removed.
        /// </summary>
        private readonly List<TutorialObjectController> _allShownTutorial = new List<TutorialObjectController>();
        
        #region Initialization and Teardown

        private void Awake()
        {
            for (int i = 0; i < Globals.LimitSkillCount; i++)
            {
                GameObject newSkillIcon = Instantiate(topSkillIconPrefab, topSkillIconLayoutGroup.transform);
                _topSkillIcons[i] = newSkillIcon.GetComponent<Image>();
                newSkillIcon.SetActive(false);
            }
        }

        private void Start()
        {
            tutorialTalk.transform.localScale = Vector2.zero;
            rootObject.SetActive(false);
        }
        
        #endregion
        
        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
        }

        public void SetPlayerCharacterImage(Sprite playerCharacterSprite)
        {
            playerCharacterImage.sprite = playerCharacterSprite;
        }
        
        #region Time Update

        /// <summary>
        /// Update current time
        /// </summary>
        /// <param name="seconds">time in seconds</param>
        public void UpdateTime(float seconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);

            // TimeSpan.Minutes only covers 0–59, so hours are dropped: 125.7 s shows "2:05", and
            // 3700 s shows "1:40".
            timeCounter.text = $"{timeSpan.Minutes}:{timeSpan.Seconds:00}";
        }

        #endregion
        
        #region Boss Update

        private int _countdownLeanTweenId;

        public void StopCountdown()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_countdownLeanTweenId);
        }

        public void StartBossCountdown(float duration, BossEntityEnum bossEntityEnum)
        {
            bossHealthBarRootObject.SetActive(true);
            warningSignRoot.gameObject.SetActive(true);
            bossHealthBarImage.fillAmount = 0f;
            warningSign.text = "BOSS INCOMING";

            // The boss enum value is used directly as an index into bossData.dataList.
            string bossName = bossData.dataList[(int)bossEntityEnum].enemyName.ToUpper();

            // Fills the boss bar from 0 to 1 over duration as a countdown, then swaps the warning
            // text for the boss name. The id is kept for StopCountdown.
            _countdownLeanTweenId = LeanTween.value(gameObject, delegate (float currentValue) { return; }, 0f, 1f, duration).setOnUpdate(delegate (float fillAmount) { bossHealthBarImage.fillAmount = fillAmount; return; }).setOnComplete(delegate { warningSign.text = bossName; return; }).id;
        }

        public void StopWarningSign()
        {
            bossHealthBarRootObject.SetActive(false);
            warningSignRoot.gameObject.SetActive(false);
        }
        
        public void SetBossHealthBar(float valueToShow)
        {
            // Clamped to 0–1, unlike the player bars below, which take the value as given.
            bossHealthBarImage.fillAmount = Mathf.Clamp(valueToShow, 0f, 1f);
        }

        #endregion

        #region Skill Icon Update

        public void ClearAllSkillIcon()
        {
            foreach (Image icon in _topSkillIcons)
            {
                icon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the next free slot. At most Globals.LimitSkillCount icons can be added before
        /// SetPlayerWeaponImage resets the counter.
        /// </summary>
        public void AddNewSkillIcon(Sprite skillSprite)
        {
            _topSkillIcons[_currentTopSkillIcon].sprite = skillSprite;
            _topSkillIcons[_currentTopSkillIcon].gameObject.SetActive(true);
            _currentTopSkillIcon++;
        }
        
        public void SetPlayerWeaponImage(Sprite weaponImage)
        {
            playerWeaponImage.sprite = weaponImage;
            // A new weapon restarts skill icon filling from the first slot. Old icons stay visible
            // until ClearAllSkillIcon is called.
            _currentTopSkillIcon = 0;
        }

        #endregion

        #region Status Update

        public void SetHealthBar(float valueToShow)
        {
            healthBar.fillAmount = valueToShow;
        }

        public void SetExpBar(float valueToShow, bool isRequiredToUpdateLevel, int currentLevel)
        {
            expBar.fillAmount = valueToShow;
            
            if (isRequiredToUpdateLevel)
            {
                levelText.text = currentLevel.ToString();
            }
        }
        
        public void SetBurstBar(float value)
        {
            burstBar.fillAmount = value;
        }

        public void SetResource()
        {
            woodCount.text = ConstantData.ResourceInGameWood.ToString();
            ironCount.text = ConstantData.ResourceInGameIron.ToString();
            goldCount.text = ConstantData.ResourceInGameGold.ToString();
        }

        #endregion
        
        #region Tutorial

        public void SetPlatform(Platform platform)
        {
            _platform = platform;
        }
        
        public void ShowTutorial(TutorialEnum tutorialEnum, bool isRequiredCloseTutorial)
        {
            // Skipped if the tutorial is already marked as seen or is the one showing now.
            if (ConstantData.IsShowTutorials[(int)tutorialEnum] || _currentShowTutorial == tutorialEnum)
            {
                return;
            }

            if (_tutorialCoroutine != null)
            {
                // A tutorial already waiting in the queue is not queued again.
                if (_tutorialQueue.Contains(tutorialEnum))
                {
                    return;
                }
                
                _tutorialQueue.Enqueue(tutorialEnum);
                _isRequiredCloseQueue.Enqueue(isRequiredCloseTutorial);
                return;
            }
            
            _isRequiredCloseTutorial = isRequiredCloseTutorial;
            _currentShowTutorial = tutorialEnum;
            _tutorialCoroutine = StartCoroutine(ShowTutorialCycle(tutorialEnum));
        }

        /// <summary>
        /// Tutorial data is indexed by the enum value minus one. Each page is shown for 5 s. Before
        /// each page except the last, all pages move up 80 units and the oldest fades out, so only
        /// the current page stays. The last page stays on screen unless a close is required.
        /// </summary>
        private IEnumerator<WaitForSeconds> ShowTutorialCycle(TutorialEnum tutorialEnum)
        {
            // Single-page tutorials are marked as seen right away; multi-page ones are marked only
            // after every page has run.
            if (tutorialScriptableObjects.tutorialDatas[(int)tutorialEnum - 1].tutorialTexts.Length == 1)
            {
                ConstantData.IsShowTutorials[(int)tutorialEnum] = true;
            }

            ScaleUpTalk();
            
            for (int i = 0; i < tutorialScriptableObjects.tutorialDatas[(int)tutorialEnum-1].tutorialTexts.Length; i++)
            {
                ShowNewTutorial(tutorialEnum, i);
                yield return new WaitForSeconds(5f);
                
                if (i != tutorialScriptableObjects.tutorialDatas[(int)tutorialEnum-1].tutorialTexts.Length - 1)
                {
                    foreach (TutorialObjectController tutorialCloseTutorials in _allShownTutorial)
                    {
                        tutorialCloseTutorials.MoveUpInOrder();
                    }
                    
                    _allShownTutorial[0].ClearSelf();
                    _allShownTutorial.RemoveAt(0);
                    
                    continue;
                }

                if (_isRequiredCloseTutorial)
                {
                    _allShownTutorial[0].ClearSelf();
                    _allShownTutorial.RemoveAt(0);
                    
                    ScaleDownTalk();
                    // Waits out ScaleDownTalk's 1 s delay plus its scale time before going on.
                    yield return new WaitForSeconds(1f + LeanTweenHelper.ConvertFrameToSeconds(29, 30));
                }
            }
            
            if (tutorialScriptableObjects.tutorialDatas[(int)tutorialEnum-1].tutorialTexts.Length > 1)
            {
                ConstantData.IsShowTutorials[(int)tutorialEnum] = true;
            }

            // Cleared before the queue is drained, so that ShowTutorial started by
            // CheckForCurrentQueue begins at once instead of queuing again.
            _tutorialCoroutine = null;

            // If the last page was left open, the queue is drained later by CloseTutorial.
            if (!_isRequiredCloseTutorial)
            {
                yield break;
            }
            
            CheckForCurrentQueue();
        }

        /// <summary>
        /// need to add new case for new tutorial
        /// also need to handle it at ShowTutorial() whereever it triggered
        /// </summary>
        private bool DeterminedConditions(TutorialEnum tutorialEnum)
        {
            // Only these six tutorial values may be queued, because any other value throws when
            // CheckForCurrentQueue checks it.
            switch (tutorialEnum)
            {
                case TutorialEnum.Exp:
                    return ItemDropController.instance.IsExpAvailable();
                
                case TutorialEnum.Resource:
                    return ItemDropController.instance.IsResourceDropAvailable();

                case TutorialEnum.Hp:
                    return (PlayerDataManager.Instance.GetCurrentHealth() / PlayerDataManager.Instance.GetCurrentMaxHealth()) < 0.7f;
                
                case TutorialEnum.HealthPack:
                    return ItemDropController.instance.IsHealthPackAvailable() && PlayerDataManager.Instance.GetCurrentHealth() < PlayerDataManager.Instance.GetCurrentMaxHealth();
                
                case TutorialEnum.Ultimate:
                    return PlayerDataManager.Instance.IsBurstAvailable();

                case TutorialEnum.Chest:
                    return ItemDropController.instance.IsChestAvailable();

                default:
                    throw new ArgumentOutOfRangeException(nameof(tutorialEnum), tutorialEnum, null);
            }
        }

        private void ShowNewTutorial(TutorialEnum tutorialEnum, int index)
        {
            TutorialObjectController tutorialObject = Instantiate(tutorialPrefabs, rootObject.transform).GetComponent<TutorialObjectController>();
            // The text is picked by tutorial, page index and the platform set through SetPlatform.
            tutorialObject.Setup(this,
                tutorialScriptableObjects.tutorialDatas[(int)tutorialEnum-1].tutorialTexts[index].tutorialText[(int)_platform]);
            tutorialObject.MoveInsideScreen();
            _allShownTutorial.Add(tutorialObject);
        }

        public void CloseTutorial(TutorialEnum tutorialEnum)
        {
            // Only the tutorial showing now can be closed. Either way it is marked as seen
            // afterwards.
            if (_currentShowTutorial != tutorialEnum)
            {
                return;
            }

            if (_tutorialCoroutine != null)
            {
                // While the cycle is still running, it is told to close itself after its last
                // page.
                _isRequiredCloseTutorial = true;
            }
            else if (_allShownTutorial.Count > 0)
            {
                _allShownTutorial[0].ClearSelf();
                _allShownTutorial.RemoveAt(0);

                ScaleDownTalk();
                
                // The queue is drained after the same delay the cycle uses, once the talk bubble
                // has shrunk.
                LeanTween.delayedCall(1f + LeanTweenHelper.ConvertFrameToSeconds(29, 30), CheckForCurrentQueue);
            }
            
            ConstantData.IsShowTutorials[(int)tutorialEnum] = true;
        }

        /// <summary>
        /// Takes queued pairs until one whose condition still holds in game state, then shows it.
        /// Pairs that fail the check are dropped, and recursion stops when the queue is empty.
        /// </summary>
        private void CheckForCurrentQueue()
        {
            if (_tutorialQueue.Count <= 0)
            {
                return;
            }

            TutorialEnum newTutorial = _tutorialQueue.Dequeue();
            bool isRequiredClose = _isRequiredCloseQueue.Dequeue();
            
            if (DeterminedConditions(newTutorial))
            {
                ShowTutorial(newTutorial, isRequiredClose);
            }
            else
            {
                CheckForCurrentQueue();
            }
        }

        private void ScaleUpTalk()
        {
            // Any running scale tween is cancelled first so that growing and shrinking do not
            // fight over the bubble's scale.
            LeanTweenHelper.CheckAndCancelLeanTween(_scaleTalkLTid);
            
            _scaleTalkLTid = LeanTween.scale(tutorialTalk.gameObject, Vector2.one, LeanTweenHelper.ConvertFrameToSeconds(29, 30))
                .setDelay(0.03f).setEaseOutExpo().id;
        }

        private void ScaleDownTalk()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_scaleTalkLTid);
            
            // The 1 s delay matches TutorialObjectController.ClearSelf, so the bubble shrinks as
            // the last page fades.
            _scaleTalkLTid = LeanTween.scale(tutorialTalk.gameObject, Vector2.zero, LeanTweenHelper.ConvertFrameToSeconds(29, 30))
                .setDelay(1f).id;
        }
        #endregion

        public void TeardownDisplay()
        {
            rootObject.SetActive(false);

            SetBurstBar(0);
            
            _tutorialQueue.Clear();
            _isRequiredCloseQueue.Clear();
            
            _isRequiredCloseTutorial = false;
            // Resetting this to Default keeps the next ShowTutorial of the same tutorial from
            // being blocked.
            _currentShowTutorial = TutorialEnum.Default;
            
            foreach (TutorialObjectController tutorialObject in _allShownTutorial)
            {
                tutorialObject.ForceClear();
            }
            _allShownTutorial.Clear();
            
            LeanTweenHelper.CheckAndCancelLeanTween(_scaleTalkLTid);
            tutorialTalk.transform.localScale = Vector2.zero;
            
            if (_tutorialCoroutine == null)
            {
                return;
            }
            
            StopCoroutine(_tutorialCoroutine);
            _tutorialCoroutine = null;
        }
    }
}
