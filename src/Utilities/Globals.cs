/*
 * Gathers the game's shared tuning numbers, input names and PC key bindings, object tags, sound
 * asset paths, save keys and popup texts as static members of one class, so no instance is needed.
 * In the input section, string names are paired with PC key lists in PcButtonToKeyCodePair, and
 * InputAxis lists the four axis names. Static initializers build the dictionary, lists and arrays
 * once, before the class is first used. Only members marked const or readonly are fixed; the plain
 * static fields can be reassigned at runtime, and every reader then sees the new value.
 */
using System.Collections.Generic;
using MenuSystem.OptionMenu;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Class that contain the "final" global variable e.g. const and readonly  
    /// </summary> 
    public static class Globals
    {
        /* --- Virtual Input Key String --- */ 
        public const string HorizontalAxisDpadKey = "HorizontalDpad"; 
        /// <summary>
        /// The Dpad and Joystick names for each axis are different strings, but
        /// PcButtonToKeyCodePair below maps both to the same PC key list.
        /// </summary>
        public const string HorizontalAxisJoystickKey = "HorizontalJoystick"; 
        public const string VerticalAxisDpadKey = "VerticalDpad"; 
        public const string VerticalAxisJoystickKey = "VerticalJoystick";
        /// <summary>
        /// Bound below to LeftArrow and A, the left half of the horizontal axis lists;
        /// RightStringKey gets the other half, RightArrow and D.
        /// </summary>
        public const string LeftStringKey = "Left"; 
        public const string RightStringKey = "Right"; 
        /// <summary>
        /// Up, Down and the two ChangeBuilding names have no entry in PcButtonToKeyCodePair, so
        /// indexing the dictionary with them throws KeyNotFoundException; use TryGetValue or add an
        /// entry first.
        /// </summary>
        public const string UpStringKey = "Up";
        public const string DownStringKey = "Down";
        public const string ChangeBuildingLeftStringKey = "ChangeBuildingLeft";
        public const string ChangeBuildingRightStringKey = "ChangeBuildingRight";
        /// <summary>
        /// Bound below to Z; BurstStringKey is bound to F.
        /// </summary>
        public const string InteractStringKey = "Interact";
        public const string BurstStringKey = "Burst"; 
        /// <summary>
        /// Bound below to KeyCode.F, the same key as BurstStringKey, so a single F press matches
        /// both names wherever both are checked.
        /// </summary>
        public const string RefundAllKey = "Refund";
        /// <summary>
        /// Its only PC binding below is the number-row 4 key, KeyCode.Alpha4.
        /// </summary>
        public const string XboxChangeAccountKey = "XboxChangeAccount";
        /// <summary>
        /// Bound below to Q; IncreaseCorruptionStringKey is bound to E. The stored string is the
        /// dictionary key, so lookups must use this constant rather than a retyped literal.
        /// </summary>
        public const string DecreaseCorruptionStringKey = "DeceaseCorruption";
        public const string IncreaseCorruptionStringKey = "IncreaseCorruption";
        /// <summary>
        /// BackKey and PauseKey are separate names, but both are bound to Escape below.
        /// </summary>
        public const string BackKey = "Back";
        public const string PauseKey = "Pause";
        /// <summary>
        /// Bound below to the backquote key; DebugAchievementKey is bound to backslash.
        /// </summary>
        public const string DebugKey = "Debug";
        /// <summary>
        /// Each name may appear only once as a key in PcButtonToKeyCodePair: a repeated key makes
        /// the initializer's Add throw, and the static setup of the whole class fails with it.
        /// </summary>
        public const string DebugAchievementKey = "DebugAchievementKey";
        /// <summary>
        /// These two delays are const, unlike most fields further down, so they cannot be changed
        /// at runtime.
        /// </summary>
        public const float FirstAxisInputDelay = 0.5f;
        public const float BaseAxisInputDelay = 0.15f;
        
        // there is multiple KeyCodes for each Input e.g. VerticalAxisDpadKey & VerticalAxisDpadKey use the same key code aka the keyboard arrow 
        public static Dictionary<string, List<KeyCode>> PcButtonToKeyCodePair = new Dictionary<string, List<KeyCode>>()
        {
            // HorizontalAxisDpadKey , HorizontalAxisJoystickKey
            {
                HorizontalAxisDpadKey, new List<KeyCode> 
                {
                    KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.D, KeyCode.A  
                }
            }, 
            { 
                HorizontalAxisJoystickKey, new List<KeyCode> 
                {
                    KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.D, KeyCode.A  
                }
            }, 
            // VerticalAxisDpadKey , VerticalAxisJoystickKey 
            {
                VerticalAxisDpadKey, new List<KeyCode> 
                { 
                    KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.W, KeyCode.S
                }
            }, 
            { 
                VerticalAxisJoystickKey, new List<KeyCode> 
                {
                    KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.W, KeyCode.S
                }
            }, 
            // LeftStringKey
            { 
                LeftStringKey, new List<KeyCode> 
                {
                    KeyCode.LeftArrow, KeyCode.A
                }
            }, 
            // RightStringKey 
            {
                RightStringKey, new List<KeyCode> 
                {
                    KeyCode.RightArrow, KeyCode.D
                }
            }, 
            // InteractStringKey
            { 
                InteractStringKey, new List<KeyCode> 
                {
                    KeyCode.Z
                }
            }, 
            // BurstStringKey
            { 
                BurstStringKey, new List<KeyCode> 
                {
                    KeyCode.F
                }
            }, 
        
            // RefundAllKey
            {
                RefundAllKey, new List<KeyCode> 
                {
                    KeyCode.F
                }
            }, 
            // DecreaseCorruptionStringKey
            {
                DecreaseCorruptionStringKey, new List<KeyCode> 
                {
                    KeyCode.Q
                }
            }, 
            // IncreaseCorruptionStringKey
            {
                IncreaseCorruptionStringKey, new List<KeyCode> 
                {
                    KeyCode.E
                }
            }, 
            // BackKey
            {
                BackKey, new List<KeyCode> 
                {
                    KeyCode.Escape
                }
            },
            // PauseKey
            {
                PauseKey, new List<KeyCode>
                {
                    KeyCode.Escape
                }
            },
            // DebugKey
            {
                DebugKey, new List<KeyCode> 
                {
                    KeyCode.BackQuote
                }
            }, 
            // DebugAchievementKey
            {
                DebugAchievementKey, new List<KeyCode> 
                {
                    KeyCode.Backslash
                }
            }, 
            // XboxChangeAccountKey 
            {
                XboxChangeAccountKey, new List<KeyCode> {KeyCode.Alpha4}
            }
        }; 
     
        // "Joystick1Button16" and "Joystick2Button16 didn't used in controller so fully support maximum inputs of xbox 
        public static KeyCode[] JoysticksInputs = new KeyCode[] 
        { 
            KeyCode.Joystick1Button0, KeyCode.Joystick1Button1, KeyCode.Joystick1Button2, KeyCode.Joystick1Button3, KeyCode.Joystick1Button4, KeyCode.Joystick1Button5, KeyCode.Joystick1Button6, KeyCode.Joystick1Button7, KeyCode.Joystick1Button8, KeyCode.Joystick1Button9, 
            KeyCode.Joystick1Button10, KeyCode.Joystick1Button11, KeyCode.Joystick1Button12, KeyCode.Joystick1Button13, KeyCode.Joystick1Button14, KeyCode.Joystick1Button15, KeyCode.Joystick2Button0, KeyCode.Joystick2Button1, KeyCode.Joystick2Button2, KeyCode.Joystick2Button3, KeyCode.Joystick2Button4, KeyCode.Joystick2Button5, 
            KeyCode.Joystick2Button6, KeyCode.Joystick2Button7, KeyCode.Joystick2Button8, KeyCode.Joystick2Button9, KeyCode.Joystick2Button10, KeyCode.Joystick2Button11, KeyCode.Joystick2Button12, KeyCode.Joystick2Button13, KeyCode.Joystick2Button14, KeyCode.Joystick2Button15, 
        }; 
        /// <summary>
        /// Holds the four axis names; each of them is also a key in PcButtonToKeyCodePair, so every
        /// axis here resolves to a four-key list there.
        /// </summary>
        public static List<string> InputAxis = new List<string>() 
        { 
            HorizontalAxisDpadKey, HorizontalAxisJoystickKey, VerticalAxisDpadKey, VerticalAxisJoystickKey 
        }; 
        
        /// <summary>
        /// Being a static readonly struct, the position cannot be changed through this field; z =
        /// -5 puts it 5 units back from the z = 0 plane.
        /// </summary>
        public static readonly Vector3 CameraDefaultPosition = new Vector3(0, 0, -5);
        public static readonly float EnemyAnimationSpeedPerMoveSpeed = 3; // the higher this value the faster animation plays
        
        ///Tag String
        public static string PlayerTag = "Player";
        /// <summary>
        /// Like PlayerTag, each of these strings must match a tag defined in the project's tag
        /// settings exactly, character for character.
        /// </summary>
        public static string EnemyTag = "Enemy";
        public static string InteractableObjectTag = "Interactable";
        public static string ObstacleTag = "Obstacle";
        public static string CollectableItemTag = "CollectableItem";
        public static string BulletTag = "Bullet";
        public static string BorderTag = "Border";
        /// <summary>
        /// The tag strings need not match the field names: MapTileTag is "Tile" and
        /// InteractableObjectTag is "Interactable".
        /// </summary>
        public static string MapTileTag = "Tile";
        // Global Variables
        public static int DecimalCountCalculateSpriteLayer = 2; 
        public static float AddTeleportPositionY = 0.5f; 
        public static float AddTeleportPositionX = 0.3f; 
        /// <summary>
        /// Character bonuses are fractions on the 0.1 = 10% scale used in this file's comments, so
        /// 0.3 is 30%; BonusFlatKnightHp instead adds a flat 100.
        /// </summary>
        public static float BonusPercentAdventureExp = 0.3f;
        /// <summary>
        /// The only negative bonus here: -0.2 is 20% less on the same fraction scale.
        /// </summary>
        public static float BonusPercentSageCooldown = -0.2f;
        public static float BonusFlatKnightHp = 100;
        public static float BonusPercentMageMagicDamage = 0.2f;
        public static float BonusPercentHunterWeaponDamage = .3f;
        
        // Related with Player skill
        public static float PlayerKnockBackDistance = 2.5f;
        /// <summary>
        /// PlayerKnockBackDistance, at 2.5, is 25 times this default of 0.1.
        /// </summary>
        public static float DefaultKnockBackDistance = 0.1f;
        public static float DefaultBounceBackDistance = 0.3f;
        /// <summary>
        /// 100 means enemies move at 100% speed.
        /// </summary>
        public static float DefaultEnemyPercentSpeed = 100f;
        /// <summary>
        /// Unlike the fraction-scaled bonuses above, DefaultEnemyPercentSpeed is on a 0 to 100
        /// scale, so 100 means full speed.
        /// </summary>
        public static float EnemiesCollideDamageCooldown = 0.2f;

        // GamePlay 
        public const float EnemyFlashingTime = 0.1f; // the time each round of flashing take place e.g. 0.2 = flashing 2 times in 1 second  
        /// <summary>
        /// EnemyFlashingTime through ScaleSpeedMoveCollectItem are const; the remaining GamePlay
        /// fields from BowProjectileAngle onward can be reassigned.
        /// </summary>
        public const float DelayUnlockTeleport = 1.5f; 
        public const float ExpGemCombineDistance = 1;
        public const float ScaleSpeedMoveCollectItem = 10;
        public static float BowProjectileAngle = 30;
        /// <summary>
        /// This chest threshold of 25 kills is above the magnet gem threshold of 20 further down.
        /// </summary>
        public static int EnemyCountChestDropMinimum = 25;
        public static float PercentDropChestPerEnemyKilled = 1; // 0.1f = 10%
        public static float CameraExtendsPullX = 3.14f;
        public static float CameraExtendsPullY = 2;
        public static int EnemyCountMagnetGemDropMinimum = 20;
        public static float PercentDropMagnetGemPerEnemyKilled = 3; // 0.1f = 10%
        public static int LimitSkillCount = 6;
        public static float DelaySkillWorking = 1.5f; // Delay time for skill card to activate.
        
        // Burst Gauge
        public static float MaxBurstGauge = 100;
        /// <summary>
        /// At 0, this per-second rate adds no gauge; at 2 per kill, 50 kills add up to the
        /// MaxBurstGauge of 100.
        /// </summary>
        public static float BurstGaugePerSecond = 0;
        public static float BurstGaugePerEnemyKilled = 2;
        public static float BurstGaugeDelay = 5;
        public static float BurstDuration = 7;

        // Burst Adventurer
        public static float BurstAdventurerBonusPercentMoveSpeed = 0.6f; //1.5 = +150%
        public static float BurstAdventurerHealingValue = 1;
        public static float BurstAdventurerHealingCoolDown = 1;
        
        // Burst Hunter
        public static float BurstHunterBonusCriticalRate = 10f; // 0.1f = 10%
        /// <summary>
        /// 0.6 is a 60% dodge chance on the scale given in the comment beside it.
        /// </summary>
        public static float BurstHunterDodgePercent = 0.6f; // 0.1f = 10%
        
        // Burst Knight
        public static float BurstKnightStunDistance = 10;
        public static float BurstKnightStunDuration = 2;
        
        // Burst Mage
        public static float BurstMageDamage = 20;
        public static int BurstMageProjectileCount = 15;
        
        // Burst Sage
        public static int BurstSageAmount = 12;
        /// <summary>
        /// Twelve attacks spaced 0.5 apart leave 11 gaps, a span of 5.5 from the first to the last,
        /// which fits inside the BurstDuration of 7.
        /// </summary>
        public static float BurstSageDelayBetweenAttack = 0.5f;
        /// <summary>
        /// BurstSageMinDistance is the lower end and BurstSageMaxDistance the upper end of a 4 to 8
        /// range, so keep the minimum no greater than the maximum.
        /// </summary>
        public static float BurstSageMinDistance = 4;
        public static float BurstSageMaxDistance = 8;
        /// <summary>
        /// An int, unlike the float BurstMageDamage, so it cannot hold a fractional damage value.
        /// </summary>
        public static int BurstSageDamage = 5;

        // Dropable Item
        public static float ResourceStayDuration = 8;
        /// <summary>
        /// Resource and healing pickups are both given the same duration of 8.
        /// </summary>
        public static float HealingStayDuration = 8;

        // Debugging
        public static int[] UnlockedCharacterIndexByDefault = {0, 1, 2, 3, 4};
        /// <summary>
        /// The five character indexes 0 to 4 match the five PlayerCharacterEnum members, Adventurer
        /// = 0 through Sage = 4.
        /// </summary>
        public static int[] UnlockedWeaponIndexByDefault = { 0 , 1, 2, 3, 4};
        /// <summary>
        /// The stage indexes 0 to 2 match StageEnum's Stage1 = 0 through Stage3 = 2.
        /// </summary>
        public static int[] UnlockedStageIndexByDefault = { 0, 1, 2 };
        public static int[] RandomOwnItemChance = new[]{2, 2, 2, 2, 1}; // this value is random chance of tier 1,2,3,4 equipment

        // OptionMenu
        public static readonly FullScreenMode[] SupportedFullScreenModes = new[]
            { FullScreenMode.FullScreenWindow, FullScreenMode.Windowed };
        
        /// <summary>
        /// Parallel to SupportedFullScreenModes: index 0 labels FullScreenWindow as "Borderless"
        /// and index 1 labels Windowed, so both arrays must keep the same length and order.
        /// </summary>
        public static string[] SupportedFullScreenModesDisplayText = new[] { "Borderless", "Windowed" };

        /// <summary>
        /// Four resolutions in ascending order, each pair in a 16:9 ratio. readonly fixes the array
        /// reference only; its elements can still be replaced.
        /// </summary>
        public static readonly Resolutions[] SupportedResolutions = new[]
        {
            new Resolutions(1280, 720), 
            new Resolutions(1920, 1080), 
            new Resolutions(2560, 1440), 
            new Resolutions(3840, 2160)
        };

        // Sound 
        public static float DefaultVolume = 20;

        // Music 
        public static string StartScreenBgmStringKey = "Sound/Music/bgm_start_screen";
        /// <summary>
        /// These asset paths carry no file extension; moving or renaming a clip means editing its
        /// string here.
        /// </summary>
        public static string MainMenuBgmStringKey = "Sound/Music/bgm_main_menu"; 
        public static string BattleBgmStringKey = "Sound/Music/bgm_battle"; 
        public static string BossBgmStringKey = "Sound/Music/bgm_boss"; 
        public static string LoseBgmStringKey = "Sound/Music/bgm_lose"; 
        public static string WinBgmStringKey = "Sound/Music/bgm_win"; 
        // SFX Player 
        public static string SfxPlayerGetsHitMale = "Sound/Male_Sound_Effect/male-gets-hit"; 
        /// <summary>
        /// Player hit and death sounds are kept as separate male and female fields, each pointing
        /// into its own folder.
        /// </summary>
        public static string SfxPlayerDiesMale = "Sound/Male_Sound_Effect/male-dies"; 
        public static string SfxPlayerGetsHitFemale = "Sound/Female_Sound_Effect/female-gets-hit"; 
        public static string SfxPlayerDiesFemale = "Sound/Female_Sound_Effect/female-dies"; 
        // SFX Enemies 
        public static string SfxEnemiesGetsHit = "Sound/Monster_Sound_Effect/enemy-gets-hit"; 
        public static string SfxEnemiesDropHealth = "Sound/Monster_Sound_Effect/enemy-dropping-health"; 
        // SFX Enemies Death 
        public static string SfxEnemiesRatDies = "Sound/Monster_Sound_Effect/rat-dies"; 
        /// <summary>
        /// Each enemy kind has its own death clip, all in the same folder.
        /// </summary>
        public static string SfxEnemiesChickenDies = "Sound/Monster_Sound_Effect/chicken-dies"; 
        public static string SfxEnemiesAnthropomorphDies = "Sound/Monster_Sound_Effect/anthropomorph-dies"; 
        public static string SfxEnemiesGraveDiggerDies = "Sound/Monster_Sound_Effect/gravedigger-dies"; 
        public static string SfxEnemiesSkeletonDies = "Sound/Monster_Sound_Effect/skeleton-dies"; 
        public static string SfxEnemiesSkullDies = "Sound/Monster_Sound_Effect/skull-dies"; 
        // SFX Bosses 
        public static string SfxEnemiesChickenBossDies = "Sound/Monster_Sound_Effect/chicken-dies#boss"; 
        public static string SfxAvengerBossGetsHit = "Sound/Monster_Sound_Effect/boss-avenger-gets-hit"; 
        public static string SfxAvengerBossDies = "Sound/Monster_Sound_Effect/boss-avenger-dies"; 
        public static string SfxAvengerBossChargeAttack = "Sound/Monster_Sound_Effect/boss-avenger-charging-attack"; 
        public static string SfxLichBossGetsHit = "Sound/Monster_Sound_Effect/boss-lich-gets-hit"; 
        public static string SfxLichBossDies = "Sound/Monster_Sound_Effect/boss-lich-dies"; 
        /// <summary>
        /// Uses the lich gets-hit path plus a "#boss-slams-the-floor" suffix, so the full string
        /// differs from SfxLichBossGetsHit only by that suffix.
        /// </summary>
        public static string SfxBossSlamsTheFloor = "Sound/Monster_Sound_Effect/boss-lich-gets-hit#boss-slams-the-floor"; 
        /// <summary>
        /// The MassOfMadness sounds are split: this one sits here, and the rest begin at
        /// SfxMassOfMadnessDash further down.
        /// </summary>
        public static string SfxMassOfMadnessFarts = "Sound/Monster_Sound_Effect/boss-massofmadness-farts"; 
        public static string SfxVampireBossSpawnsBats = "Sound/Monster_Sound_Effect/boss-vampire-spawn-bats"; 
        public static string SfxVampireBossShoots = "Sound/Monster_Sound_Effect/boss-vampire-shots"; 
        public static string SfxVampireBossGetsHit = "Sound/Monster_Sound_Effect/boss-vampire-gets-hit"; 
        public static string SfxVampireBossDies = "Sound/Monster_Sound_Effect/boss-vampire-dies"; 
        public static string SfxVampireBossParades = "Sound/Monster_Sound_Effect/boss-vampire-parades"; 
        /// <summary>
        /// Named for enemies in general, but both this path and the next point at the ticking-bomb
        /// clips.
        /// </summary>
        public static string SfxEnemiesExplosion = "Sound/Monster_Sound_Effect/boss-ticking-bomb-explosion"; 
        public static string SfxEnemiesStartExplodingSequence = "Sound/Monster_Sound_Effect/boss-ticking-bomb-exploding-sequence";
        public static string SfxPuppeteerBossGetsHit = "Sound/Monster_Sound_Effect/boss-patipuppeteer-gets-hit";
        public static string SfxPuppeteerBossDies = "Sound/Monster_Sound_Effect/boss-patipuppeteer-dies";
        public static string SfxPuppeteerBossParades = "Sound/Monster_Sound_Effect/boss-patipuppeteer-parades";
        public static string SfxPuppeteerBossSmallFireball = "Sound/Monster_Sound_Effect/boss-patipuppeteer-small-fireball";
        public static string SfxPuppeteerBossBigFireball = "Sound/Monster_Sound_Effect/boss-patipuppeteer-big-fireball";
        public static string SfxPuppeteerBossFirebeam = "Sound/Monster_Sound_Effect/boss-patipuppeteer-fireburst";
        public static string SfxPuppeteerBossShoots = "Sound/Monster_Sound_Effect/boss-patipuppeteer-shotting-scatter";
        public static string SfxAntQueenBossPopup = "Sound/Monster_Sound_Effect/boss-antqueen-appeared-from-ground";
        public static string SfxAntQueenBossBlinks = "Sound/Monster_Sound_Effect/boss-antqueen-blinks";
        public static string SfxAntQueenBossShockwave = "Sound/Monster_Sound_Effect/boss-antqueen-shockwave";
        public static string SfxAntQueenBossGetsHit = "Sound/Monster_Sound_Effect/boss-antqueen-gets-hit";
        public static string SfxAntQueenBossDies = "Sound/Monster_Sound_Effect/boss-antqueen-dies";
        public static string SfxAntQueenBossLaysEggs = "Sound/Monster_Sound_Effect/boss-antqueen-laysegg";
        public static string SfxAntQueenBossToxicGas = "Sound/Monster_Sound_Effect/boss-antqueen-toxic-gas";
        public static string SfxMassOfMadnessDash = "Sound/Monster_Sound_Effect/boss-massofmadness-dash";
        public static string SfxMassOfMadnessFinishDashing = "Sound/Monster_Sound_Effect/boss-massofmadness-finish-dashing";
        public static string SfxMassOfMadnessTentacle = "Sound/Monster_Sound_Effect/boss-massofmadness-tentacle";
        public static string SfxMassOfMadnessTentacleBursts = "Sound/Monster_Sound_Effect/boss-massofmadness-tentacle-bursts";
        public static string SfxMassOfMadnessVanishes = "Sound/Monster_Sound_Effect/boss-massofmadness-vanishes";
        public static string SfxMassOfMadnessGetsHit = "Sound/Monster_Sound_Effect/boss-massofmadness-gets-hit";
        public static string SfxMassOfMadnessDies = "Sound/Monster_Sound_Effect/boss-massofmadness-dies";
        // SFX Player
        public static string SfxPlayerGetExp = "Sound/Megaloot_Sound_Effect/get-exp";
        /// <summary>
        /// Sits in the monster sound folder; its female variant below is the same path plus a
        /// "#female" suffix.
        /// </summary>
        public static string SfxPlayerGetHealMale = "Sound/Monster_Sound_Effect/player-get-healing";
        public static string SfxPlayerGetHealFemale = "Sound/Monster_Sound_Effect/player-get-healing#female";
        public static string SfxPlayerPickupWood = "Sound/Megaloot_Sound_Effect/get-wood";
        public static string SfxPlayerPickupIron = "Sound/Megaloot_Sound_Effect/get-iron";
        public static string SfxPlayerPickupCoin = "Sound/Megaloot_Sound_Effect/get-coin";
        public static string SfxPlayerLevelUp = "Sound/Megaloot_Sound_Effect/levelup-second-version";
        public static string SfxPlayerOpenChest = "Sound/Megaloot_Sound_Effect/open-chest";
        /// <summary>
        /// The shield on, hit and off paths are reused by the three DarkVeil fields below, each
        /// with a "#dark-veil" suffix.
        /// </summary>
        public static string SfxPlayerShieldOn = "Sound/Monster_Sound_Effect/player-shield-on";
        public static string SfxPlayerShieldGettingHit = "Sound/Monster_Sound_Effect/player-shield-getting-hit";
        public static string SfxPlayerShieldOff = "Sound/Monster_Sound_Effect/player-shield-off-second-version";
        public static string SfxPlayerBoost = "Sound/Megaloot_Sound_Effect/player-boost";
        public static string SfxPlayerCannotBoost = "Sound/Megaloot_Sound_Effect/player-cannot-boost";
        // SFX Buttons
        public static string SfxMenuHover = "Sound/Megaloot_Sound_Effect/UI-button-hover";
        public static string SfxMenuEnter = "Sound/Megaloot_Sound_Effect/UI-button-entering";
        public static string SfxMenuExit = "Sound/Megaloot_Sound_Effect/No-title-ver-2";
        public static string SfxMenuToCharacterSelection = "Sound/Megaloot_Sound_Effect/this-UI-transition-to-Character-Selection";
        public static string SfxMenuToWeaponSelection = "Sound/Megaloot_Sound_Effect/this-UI-transition-to-Weapon-Selection";
        public static string SfxMenuToChapterSelection = "Sound/Megaloot_Sound_Effect/this-UI-transition-to-Chapter-Selection";
        /// <summary>
        /// SfxGame54321 further down is this same path plus a "#game-54321" suffix.
        /// </summary>
        public static string SfxMenuToGamePlay = "Sound/Monster_Sound_Effect/spawning-mob-sound";
        public static string SfxMenuSelect = "Sound/Megaloot_Sound_Effect/UI-select";
        public static string SfxMenuUnselect = "Sound/Megaloot_Sound_Effect/UI-unselect";
        public static string SfxMenuDisabled = "Sound/Megaloot_Sound_Effect/UI-disabled";
        // Skills "shoot"
        public static string SfxPlayerShootsBow = "Sound/Megaloot_Sound_Effect/shooting-bow";
        public static string SfxPlayerShootsWand = "Sound/Megaloot_Sound_Effect/shooting-wand";
        public static string SfxPlayerShootsShield = "Sound/Megaloot_Sound_Effect/shooting-shield";
        public static string SfxPlayerShootsKnife = "Sound/Megaloot_Sound_Effect/shooting-knife";
        /// <summary>
        /// Points at the "player-punch" clip rather than a clip named after the skill.
        /// </summary>
        public static string SfxPlayerIceBlast = "Sound/Megaloot_Sound_Effect/player-punch";
        /// <summary>
        /// Uses the path of SfxPuppeteerBossFirebeam plus a "#player-fire-run" suffix.
        /// </summary>
        public static string SfxPlayerFireRun = "Sound/Monster_Sound_Effect/boss-patipuppeteer-fireburst#player-fire-run";
        //Magic
        public static string SfxPlayerFireMagic = "Sound/Monster_Sound_Effect/boss-antqueen-toxic-gas#player-fire-magic";
        public static string SfxPlayerWindMagic = "Sound/Megaloot_Sound_Effect/wind-magic";
        /// <summary>
        /// Like SfxPlayerFireMagic, several magic sounds here, including wind spin, thunder,
        /// alchemist, missile, lightning field and summon melee, are another field's path plus a
        /// "#" suffix.
        /// </summary>
        public static string SfxPlayerWindSpinMagic = "Sound/Monster_Sound_Effect/boss-massofmadness-dash#player-wind-spin-magic";
        public static string SfxPlayerThunderMagic = "Sound/Monster_Sound_Effect/boss-avenger-charging-attack#player-thunder-magic";
        public static string SfxPlayerTornadoMagic = "Sound/Megaloot_Sound_Effect/tornado-magic";
        public static string SfxPlayerThrowMagic = "Sound/Megaloot_Sound_Effect/throw-magic";
        public static string SfxPlayerPuddleMagic = "Sound/Monster_Sound_Effect/Bubbling_Sound";
        public static string SfxPlayerGravityField = "Sound/Megaloot_Sound_Effect/gravity-field";
        public static string SfxPlayerAlchemist = "Sound/Monster_Sound_Effect/boss-patipuppeteer-gets-hit#player-alchemist";
        public static string SfxPlayerFrontSlash = "Sound/Megaloot_Sound_Effect/slice-air";
        public static string SfxPlayerSpirit = "Sound/Megaloot_Sound_Effect/summon-spirit";
        public static string SfxPlayerLifeSeed = "Sound/Megaloot_Sound_Effect/spawn-seed";
        public static string SfxPlayerMissile = "Sound/Monster_Sound_Effect/enemy-gets-hit#player-missile";
        public static string SfxPlayerManaOrbExplosion = "Sound/Megaloot_Sound_Effect/orb-explosion";
        public static string SfxPlayerStoneGaze = "Sound/Monster_Sound_Effect/vampire-antiheal-charging";
        /// <summary>
        /// The DarkVeil strings differ from the player shield strings only by their suffix.
        /// </summary>
        public static string SfxPlayerDarkVeilOn = "Sound/Monster_Sound_Effect/player-shield-on#dark-veil";
        public static string SfxPlayerDarkVeilGettingHit = "Sound/Monster_Sound_Effect/player-shield-getting-hit#dark-veil";
        public static string SfxPlayerDarkVeilOff = "Sound/Monster_Sound_Effect/player-shield-off-second-version#dark-veil";
        public static string SfxPlayerGarlicOn = "Sound/Monster_Sound_Effect/summon-garlic";
        public static string SfxPlayerGarlicGettingHit = "Sound/Megaloot_Sound_Effect/cutting-plant";
        public static string SfxPlayerLightningField = "Sound/Monster_Sound_Effect/boss-avenger-gets-hit#player-lightning-field";
        public static string SfxPlayerStarfall = "Sound/Monster_Sound_Effect/spell";
        public static string SfxPlayerMetalBladeAppears = "Sound/Megaloot_Sound_Effect/metal-blade-rotating";
        public static string SfxPlayerSummonMelee = "Sound/Monster_Sound_Effect/boss-vampire-spawn-bats#player-summon-melee";
        public static string SfxPlayerWispIn = "Sound/Megaloot_Sound_Effect/wisp-in";
        public static string SfxPlayerWispOut = "Sound/Megaloot_Sound_Effect/wisp-out";
        public static string SfxPlayerGroundShaking = "Sound/Megaloot_Sound_Effect/ground-shaking";
        public static string SfxPlayerAbsoluteZero = "Sound/Monster_Sound_Effect/antiheal-pop";
        public static string SfxPlayerMagic = "Sound/Megaloot_Sound_Effect/general-magic";
        // SFX Event
        public static string SfxGame54321 = "Sound/Monster_Sound_Effect/spawning-mob-sound#game-54321";
        public static string SfxGameBossIncoming = "Sound/Monster_Sound_Effect/boss-incoming";
 
        //SaveFile String
        // PlayerPrefs save string   
        public static string IsShowTutorialSaveString = "IsShowTutorial";
        /// <summary>
        /// PlayerPrefs stores values under these exact strings, so renaming a key leaves older
        /// saves under the old key unread. Keys must also be unique, or two values overwrite each
        /// other.
        /// </summary>
        public static string IsUnlockBestiaryEntrySaveString = "UnlockedBestiary";
        public static string UnlockedCharacterSaveString = "UnlockedCharacter";
        public static string UnlockedWeaponSaveString = "UnlockedWeapon";
        public static string UnlockedStageSaveString = "UnlockedStage";
        public static string BuildingLevelSaveString = "BuildingLevel"; 
        public static string TemporaryStatSaveString = "TemporaryStat";
        public static string IsRequireRandomTemporaryStatSaveString = "RandomPermanentStats"; // this variable is mark whether the player use enough resource for the permanent upgrade to enlarge it total stat  
        /// <summary>
        /// The stored strings say "Permanent" even though the field names say "Temporary"; only the
        /// stored string counts for existing saves.
        /// </summary>
        public static string CurrentRandomTemporaryStatSaveString = "CurrentRandomPermanentStat";
        public static string PermanentUpgradeSaveString = "PermanentUpgrade";
        public static string CorruptionLevelSaveString = "CorruptionLevel";
        public static string ResourceWoodSaveString = "ResourceWood"; 
        /// <summary>
        /// Stored as "ResourceIronIngot", not "ResourceIron".
        /// </summary>
        public static string ResourceIronSaveString = "ResourceIronIngot"; 
        public static string ResourceGoldSaveString = "ResourceGold";

        /// <summary>
        /// Keys for the option menu's window mode, resolution, music volume and sound effect
        /// volume.
        /// </summary>
        public static string WindowsModeSaveString = "WindowsModeMenu";
        public static string ResolutionSaveString = "Resolution";
        public static string BGMVolumeSaveString =  "BGM_volumeMenu";
        public static string SFXVolumeSaveString = "SFX_volumeMenu";
        
        // ~-------------------- Pop ups Windows Messages --------------------~ 
        public static readonly string ResetAllDataWarning = "This will reset all your data.\n" + "Are you sure you want to continue?";
        /// <summary>
        /// "\n" splits these warnings onto two lines; QuitToMainMenuWarning joins its two halves
        /// with a space instead.
        /// </summary>
        public static readonly string UnsaveOptionWarning = "You have changed the Option without Save. \n" + "would you like to discard your changes?"; 
        public static readonly string QuitToMainMenuWarning = "If you quit to the main menu now, you will not collect the rewards for your run. " + "Are you sure you want to quit?"; 
        public static readonly string ResetAllPermanentUpgradeWarning = "Are you sure you want to reset your permanent upgrade attribute"; 
        public static readonly string XboxLoginWarning = "We recommend to use Xbox account to record your achievement."; 
        
    // Achievements
        // Achievement Require
        public static float MoveSpeedAchievement = 0.8f; // with default value when speed type equal once will count as complete 
        public static int LevelAchievement = 5; // with default value when leveling up once will count as complete 
        public static float StandingStillDurationAchievement = 15; // with default value when speed is marginally lesser than default will count as complete 
        public static int BurstCountAchievement = 2; // with default value, using Burst once will count as complete
        public static int OpenChestCountAchievement = 1; // with default value, using Open Chest once will count as complete
        public static int HealingCountAchievement = 3; // with default value, healing once will count as complete
        public static int UsedRerollCountAchievement = 3; // with default value at start game, the player can Reroll up to 3 times.
        /// <summary>
        /// Each kill threshold is ten times the one before: 500, 5000 and 50_000, where the
        /// underscore is only a digit separator.
        /// </summary>
        public static int KillAmountRequire1 = 500;
        public static int KillAmountRequire2 = 5000;
        public static int KillAmountRequire3 = 50_000;
        // Save String
        public static string EnemiesKillCountSaveString = "EnemiesKillCount";  
        /// <summary>
        /// Achievement progress keys follow the same rename and uniqueness rules as the save
        /// strings above.
        /// </summary>
        public static string TrySkillLevelsSaveString = "TrySkillLevels";
        public static string CurrentBurstCountSaveString = "CurrentBurstCount";
        public static string FinishedStageSaveString = "FinishedStage";
        public static string OpenChestCountSaveString = "OpenChestCount";
        public static string FinishStageWithWeaponSaveString = "FinishStageWithWeapon";
        public static string UsedRerollCountSaveString = "UsedRerollCount";
        public static string UnlockedAchievementsSaveString = "UnlockedAchievements";
    }
}
