/*
 * Runtime debug panel for testing: it spawns or clears enemies, changes player stats and skill
 * levels, heals or damages the player, sets enemy speed and the spawn timer, and shows achievement
 * states. Awake fills the dropdowns from enum names, wires each button to a handler and hides both
 * canvases; Update toggles them with input keys. Handlers parse UI text and then write to shared
 * ConstantData or call singletons such as FactoryController and PlayerDataManager. Dropdown
 * indices are cast directly to enum values, which needs each option list to follow enum order
 * starting at zero.
 */
using System;
using System.Collections.Generic;
using AchievementSystem;
using EnemiesSystem;
using EntitySystem;
using FactorySystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class DebugController : MonoBehaviour
{
    /// <summary>
    /// Root of the debug panel; its visibility follows _isOpen.
    /// </summary>
    [SerializeField] private GameObject canvasGameObject = null;
    /// <summary>
    /// Achievement list panel; its child Text components are refilled each time the achievement key
    /// is pressed.
    /// </summary>
    [SerializeField] private GameObject achievementCanvasGameObject = null;

    [Space]
    [Header("EnemySpawner")]
    [SerializeField] private Dropdown enemyTypeDropDown = null;
    /// <summary>
    /// Its options are rebuilt from the normal or the boss name list whenever the type dropdown
    /// changes.
    /// </summary>
    [SerializeField] private Dropdown enemyListDropDown = null;
    /// <summary>
    /// Number of enemies to spawn; it must parse as an integer or OnSpawnEnemy throws before
    /// spawning anything.
    /// </summary>
    [SerializeField] private InputField enemyNumberInputField = null;
    /// <summary>
    /// Spawn coordinates as whole numbers only; an empty field means 0.
    /// </summary>
    [SerializeField] private InputField enemyPositionXInputField = null;
    [SerializeField] private InputField enemyPositionYInputField = null;
    [SerializeField] private Button enemySpawnButton = null;
    [SerializeField] private Button enemyClearButton = null;

    [Space]
    [Header("StatusController")]
    [SerializeField] private Dropdown statusListDropDown = null;
    [SerializeField] private InputField statusNumberInputField = null;
    [SerializeField] private Button statusApplyButton = null;
    [SerializeField] private Button statusResetButton = null;
    [SerializeField] private InputField healAndDamageValueInputField = null;
    [SerializeField] private Button healButton = null;
    [SerializeField] private Button damageButton = null;
    [SerializeField] private Button toggleImmortalButton = null;

    [Space]
    [Header("MagicController")]
    [SerializeField] private Dropdown skillListDropDown = null;
    [SerializeField] private Dropdown skillLevelDropDown = null;
    [SerializeField] private Button skillApplyButton = null;
    [SerializeField] private Button skillResetButton = null;

    [Space]
    [Header("ETC")]
    [SerializeField] private InputField enemySpeedInputField = null;
    [SerializeField] private Button applyEnemySpeedButton = null;
    [SerializeField] private Button toggleEnemyMove = null;

    [Space]
    [Header("Time")]
    [SerializeField] private Button toggleTimerButton = null;
    [SerializeField] private InputField timeValueInputField = null;
    [SerializeField] private Button applyTimeButton = null;

    /// <summary>
    /// Name lists are built once, when the component is created; their order sets each dropdown
    /// option's index.
    /// </summary>
    private List<string> _enemyNameList = EnumHelper.CreateStringListFromEnum<EnemyEntityEnum>();
    private List<string> _bossNameList = EnumHelper.CreateStringListFromEnum<BossEntityEnum>();
    private List<string> _statusList = EnumHelper.CreateStringListFromEnum<BonusTypeEnum>();
    private List<string> _skillList = EnumHelper.CreateStringListFromEnum<SkillTypeEnum>();
    private List<string> _skillLevelList = EnumHelper.CreateStringListFromEnum<SkillLevelEnum>();
    /// <summary>
    /// Read in parallel with _achievementTextList and ConstantData.UnlockedAchievements, using the
    /// same index i.
    /// </summary>
    private List<string> _achievementEnumList = EnumHelper.CreateStringListFromEnum<AchievementEnum>();

    /// <summary>
    /// Visibility flag for the debug panel only; the achievement panel toggles from its own
    /// activeSelf.
    /// </summary>
    private bool _isOpen = false;
    private Text[] _achievementTextList;

    private void Awake()
    {
        // Setup
        SetupList();
        SetupListener();
        SetupListDropDown();
        // Canvases are hidden only after SetupListener has collected the achievement Text
        // children, because GetComponentsInChildren skips inactive objects by default.
        canvasGameObject.SetActive(false);
        achievementCanvasGameObject.SetActive(false);
    }

    private void Update()
    {
        // The debug key opens and closes the panel, the achievement key the achievement panel.
        if (InputSystem.InputMapper.Instance.GetButtonDown(Globals.DebugKey))
        {
            _isOpen = !_isOpen;
            canvasGameObject.SetActive(_isOpen);
        }
        if (InputSystem.InputMapper.Instance.GetButtonDown(Globals.DebugAchievementKey))
        {
            achievementCanvasGameObject.SetActive(!achievementCanvasGameObject.activeSelf);
            // The i-th Text shows the i-th AchievementEnum name followed by ": unlocked" or ":
            // locked" from the i-th unlock flag; the refresh runs on every press, whether the
            // panel opens or closes.
            for (int i = 0; i < _achievementTextList.Length; i++)
            {
                _achievementTextList[i].text = _achievementEnumList[i] + (ConstantData.UnlockedAchievements[i] ? ": unlocked" : ": locked");
            }
        }
    }

    private void SetupList()
    {
        // The type dropdown gets exactly two options: index 0 is Normal and index 1 is Boss, and
        // both OnEnemyTypeChange and OnSpawnEnemy rely on these indices.
        enemyTypeDropDown.options = new List<Dropdown.OptionData>();
        Dropdown.OptionData normal = new Dropdown.OptionData("Normal");
        Dropdown.OptionData boss = new Dropdown.OptionData("Boss");
        enemyTypeDropDown.options.Add(normal);
        enemyTypeDropDown.options.Add(boss);
    }

    private void SetupListener()
    {
        enemySpawnButton.onClick.AddListener(OnSpawnEnemy);
        enemyClearButton.onClick.AddListener(OnClearEnemy);
        enemyTypeDropDown.onValueChanged.AddListener(OnEnemyTypeChange);
        // Called directly once so the enemy list is filled before the user ever changes the type.
        OnEnemyTypeChange(0);

        statusApplyButton.onClick.AddListener(OnApplyStatus);
        statusResetButton.onClick.AddListener(OnResetStatus);
        healButton.onClick.AddListener(OnHeal);
        damageButton.onClick.AddListener(OnDamage);
        toggleImmortalButton.onClick.AddListener(OnToggleImmortal);

        skillApplyButton.onClick.AddListener(OnApplySkill);
        skillResetButton.onClick.AddListener(OnResetSkill);

        applyEnemySpeedButton.onClick.AddListener(OnApplyEnemySpeed);
        toggleEnemyMove.onClick.AddListener(OnToggleEnemyMove);

        applyTimeButton.onClick.AddListener(OnApplyTime);
        toggleTimerButton.onClick.AddListener(OnToggleTimer);

        // Gathered while the achievement canvas is still active, so every Text under it is found.
        _achievementTextList = achievementCanvasGameObject.GetComponentsInChildren<Text>();
    }

    private void OnEnemyTypeChange(int index)
    {
        enemyListDropDown.options = new List<Dropdown.OptionData>();
        // Index 0 selects the normal enemy names; any other index selects the boss names.
        List<string> list = index == 0 ? _enemyNameList : _bossNameList;
        foreach (string str in list)
        {
            enemyListDropDown.options.Add(new Dropdown.OptionData(str));
        }
        enemyListDropDown.value = 0;
        // RefreshShownValue redraws the caption for the new options even when the value was
        // already 0 and setting it changed nothing.
        enemyListDropDown.RefreshShownValue();
    }

    /// <summary>
    /// Fills the status, skill and skill level dropdowns in enum order, so each option index equals
    /// the enum value it is later cast to.
    /// </summary>
    private void SetupListDropDown()
    {
        statusListDropDown.options = new List<Dropdown.OptionData>();
        foreach (string str in _statusList)
        {
            statusListDropDown.options.Add(new Dropdown.OptionData(str));
        }

        skillListDropDown.options = new List<Dropdown.OptionData>();
        foreach (string str in _skillList)
        {
            skillListDropDown.options.Add(new Dropdown.OptionData(str));
        }

        skillLevelDropDown.options = new List<Dropdown.OptionData>();
        foreach (string str in _skillLevelList)
        {
            skillLevelDropDown.options.Add(new Dropdown.OptionData(str));
        }
    }

    private void OnSpawnEnemy()
    {
        // 1. Setup Value
        string enemyName = enemyListDropDown.options[enemyListDropDown.value].text;
        // Position defaults to the origin for any coordinate field left empty.
        int x = 0;
        int y = 0;

        string xString = enemyPositionXInputField.text;
        if (!string.IsNullOrEmpty(xString))
        {
            x = int.Parse(xString);
        }
        string yString = enemyPositionYInputField.text;
        if (!string.IsNullOrEmpty(yString))
        {
            y = int.Parse(yString);
        }

        // 2. Spawn
        int number = int.Parse(enemyNumberInputField.text);
        // Every enemy spawns at the same point, for example a count of 3 with X 5 and Y 2 puts
        // three enemies at (5, 2); a count of 0 or less spawns none.
        for (int i = 0; i < number; i++)
        {
            FactoryController.instance.InstantiateRefEnemy(enemyName, new Vector2(x, y));
        }

        // 3. InGame UI
        if (enemyTypeDropDown.value == 1)
        {
            // Boss names come from BossEntityEnum, so Enum.Parse maps the selected text back to
            // its value for the boss countdown UI.
            UIController.instance.StartCountdownBoss(0, (BossEntityEnum)Enum.Parse(typeof(BossEntityEnum), enemyName));
        }
    }

    private void OnClearEnemy()
    {
        FactoryController.instance.ClearEnemy();
    }

    private void OnApplyStatus()
    {
        // The dropdown index is cast to BonusTypeEnum; a type with no case adds nothing, but
        // UpdateSumStat still runs afterwards.
        BonusTypeEnum type = (BonusTypeEnum)statusListDropDown.value;
        float value = float.Parse(statusNumberInputField.text);

        switch (type)
        {
            case BonusTypeEnum.Health:
                // Each case passes a struct with only the chosen field set, and every other field
                // keeps its default of 0; for example, Damage with 5 passes damage = 5 and nothing
                // else.
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { health = value });
                break;
            case BonusTypeEnum.MoveSpeed:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { moveSpeed = value });
                break;
            case BonusTypeEnum.Damage:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { damage = value });
                break;
            case BonusTypeEnum.Defense:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { defense = value });
                break;
            case BonusTypeEnum.Growth:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { growth = value });
                break;
            case BonusTypeEnum.CriticalRate:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { criticalRate = value });
                break;
            case BonusTypeEnum.CriticalPower:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { criticalPower = value });
                break;
            case BonusTypeEnum.DropRate:
                PlayerDataManager.Instance.AddMainStat(new PlayerMainStatStruct() { dropRate = value });
                break;
        }
        PlayerDataManager.Instance.UpdateSumStat();
    }

    private void OnResetStatus()
    {
        // Replaces the bonus levels with a new array of zeros, one slot for each BonusTypeEnum
        // value, before UpdateAllStat runs.
        ConstantData.OwnBonusLevels = new int[Enum.GetValues(typeof(BonusTypeEnum)).Length];
        PlayerDataManager.Instance.UpdateAllStat();
    }

    private void OnHeal()
    {
        // Heal and damage share one input field, and each parses it as a float, so empty or
        // non-numeric text throws.
        float healValue = float.Parse(healAndDamageValueInputField.text);
        ConstantData.player.GetComponent<PlayerStatusController>().HealthRestore(healValue, false);
    }

    private void OnDamage()
    {
        float value = float.Parse(healAndDamageValueInputField.text);
        ConstantData.player.GetComponent<PlayerStatusController>().ReceiveDamage(value);
    }

    private void OnToggleImmortal()
    {
        // Each press flips the shared flag, so two presses restore its earlier state.
        ConstantData.IsPlayerCannotTakeDamage = !ConstantData.IsPlayerCannotTakeDamage;
    }

    private void OnApplySkill()
    {
        // The skill index serves as the slot in both level arrays and as the SkillTypeEnum value
        // passed on.
        int skillIndex = skillListDropDown.value;
        SkillLevelEnum skillLevelEnum = (SkillLevelEnum)skillLevelDropDown.value;
        // Owned and tried levels are both written before the stat update and the achievement
        // checks run.
        ConstantData.OwnSkillLevels[skillIndex] = skillLevelEnum;
        ConstantData.TrySkillLevels[skillIndex] = skillLevelEnum;
        PlayerDataManager.Instance.UpdateSkillStat((SkillTypeEnum)skillIndex);

        AchievementHelper.CheckTrySkill();
        AchievementHelper.CheckUnlockTier3((SkillTypeEnum)skillIndex);
    }

    private void OnResetSkill()
    {
        // Only OwnSkillLevels is replaced with a new array sized to SkillTypeEnum; TrySkillLevels
        // keeps its values.
        ConstantData.OwnSkillLevels = new SkillLevelEnum[Enum.GetValues(typeof(SkillTypeEnum)).Length];
        PlayerDataManager.Instance.ResetVariable();
    }

    private void OnApplyEnemySpeed()
    {
        List<GameObject> currentEnemyList = FactoryController.instance.GetCurrentEnemyList();
        // The parsed speed is applied in list order to the enemies currently held by
        // FactoryController.
        float value = float.Parse(enemySpeedInputField.text);

        foreach (GameObject enemyGameObject in currentEnemyList)
        {
            EnemyMockingStatusController enemyStatus = enemyGameObject.GetComponent<EnemyMockingStatusController>();
            if (enemyStatus == null)
            {
                return;
            }
            enemyStatus.SetSpeed(value);
        }
    }

    private void OnToggleTimer()
    {
        FactoryController.instance.ToggleIsNotSpawnEnemy();
    }

    private void OnApplyTime()
    {
        // The timer value must be a whole number; text such as 1.5 makes int.Parse throw.
        int time = int.Parse(timeValueInputField.text);
        FactoryController.instance.SetTimer(time);
    }

    private void OnToggleEnemyMove()
    {
        ConstantData.IsStopEnemyMove = !ConstantData.IsStopEnemyMove;
    }
}
