/*
 * Builds the menu-side data and hands it to managers found in the scene. MenuData finds the
 * player, building and item data managers with FindObjectOfType and passes them objects made by
 * Make.Data. Most lists are built by Each, which makes one entry per value of an enum, so a new
 * enum value gets its own entry with no other edits. Bestiary and MenuTutorials return their
 * containers instead of assigning them. Blank supplies named sprites that have no texture, and
 * Fill sets fields on an object that already exists.
 */
using System;
using System.Linq;
using DataManagerSystem;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using MenuSystem.Bestiary.Enemy;
using MenuSystem.Bestiary.PlayerCharacter;
using MenuSystem.BuildingHub;
using PlayerSystem;
using TutorialSystem;
using UnityEngine;
using Utilities;
using EnemyData = EnemiesSystem.EnemyDataScriptableObject;

namespace Player
{
    internal static partial class GameData
    {
        /// <summary>What the credits screen scrolls (its custom tags as the credits file uses them).</summary>
        internal const string CreditsText = "[main-header]Credits\n[header]Game\nThe team\n[header]Played here by\nThe stand-in engine";

        static partial void MenuData()
        {
            // Makes one PlayerCharacterData per PlayerCharacterEnum value, with every text and
            // asset name derived from the value's name. Every character costs 10 and needs
            // building level 1.
            Make.Set(UnityEngine.Object.FindObjectOfType<PlayerDataManager>(), "playerCharacterDataContainer", Make.Data<PlayerCharacterDataContainer>("Characters",
                ("dataList", Each<PlayerCharacterEnum, PlayerCharacterData>(c => Make.Data<PlayerCharacterData>(c.ToString(),
                    ("characterName", c.ToString()), ("characterSprite", Blank(c + "Sprite")), ("characterAnimationIdleClip", new AnimationClip { name = c + "Idle" }),
                    ("characterCost", 10), ("characterBuildingLevelRequirement", 1), ("characterPassiveDescription", c + " passive"),
                    ("characterActiveDescription", c + " burst"), ("characterSummaryDescription", c + " summary"))))));

            // Each building gets three state sprites and two level requirements. For i = 1 the
            // cost is 10 wood, iron and gold, and for i = 2 it is 20. UpgradeDescription has two
            // entries to match the two levels.
            Make.Set(UnityEngine.Object.FindObjectOfType<BuildingDataManager>(), "buildingDetailScriptableObjects",
                Each<BuildingTypeEnum, BuildingDetailScriptableObject>(b => Make.Data<BuildingDetailScriptableObject>(b.ToString(),
                    ("buildingName", b.ToString()), ("BuildingTypeEnum", b), ("GenericDescription", "The " + b),
                    ("buildingStateSprite", Enumerable.Range(0, 3).Select(i => new BuildingStateSprite
                        { buildingSprite = Blank(b + "Sprite"), buildingHighlightSprite = Blank(b + "Highlight"), buildingShadowSprite = Blank(b + "Shadow") }).ToArray()),
                    ("BuildingResourceRequirementForEachLevel", Enumerable.Range(1, 2).Select(i => new BuildingResourceRequirement
                        { RequiredWood = 10 * i, RequiredIron = 10 * i, RequiredGold = 10 * i }).ToArray()),
                    ("UpgradeDescription", new[] { b + " level 1", b + " level 2" }))));

            // The ItemDataManager is looked up once and then receives four separate lists.
            var items = UnityEngine.Object.FindObjectOfType<ItemDataManager>();
            // Two bonus levels per upgrade type. For i = 1, bonusValue is 0.1 and the description
            // ends in "10%". For i = 2, they are 0.2 and "20%", because the interpolation writes i
            // and then a literal 0.
            Make.Set(items, "permanentBonusDetailScriptableObjects", Each<UpgradeTypeEnum, PermanentBonusDetailScriptableObject>(u =>
                Make.Data<PermanentBonusDetailScriptableObject>(u.ToString(), ("bonusType", u), ("bonusName", u.ToString()), ("bonusIconSprite", Blank(u + "Icon")),
                    ("bonusStructList", Enumerable.Range(1, 2).Select(i => new BuildingBonusStruct
                        { name = u + " " + i, bonusValue = i / 10f, description = $"{u} {i}0%", requiredGold = 10 }).ToArray()))));
            Make.Set(items, "temporaryBonusDetailScriptableObjects", Each<TemporaryBonusType, TemporaryBonusDetailScriptableObject>(t =>
            {
                // Only OnKillIncreaseDamage uses the OnKillIncreaseDamageChance type, with its
                // extra chance of 10 and duration of 5. Every other type uses the base class. The
                // fields both share are set afterwards through Fill.
                var bonus = t == TemporaryBonusType.OnKillIncreaseDamage
                    ? Make.Data<OnKillIncreaseDamageChance>(t.ToString(), ("increaseChance", 10f), ("duration", 5f))
                    : Make.Data<TemporaryBonusDetailScriptableObject>(t.ToString());
                // Every shared field is a one-element array, so each temporary bonus has a single
                // tier.
                return Fill(bonus, ("bonusType", t), ("bonusStruct", new[] { new BonusStruct { name = t.ToString(), bonusValue = 1f, description = t + " for one run" } }),
                    ("bonusIconSprite", new[] { Blank(t + "Icon") }), ("bonusName", new[] { t.ToString() }), ("buildingLevelRequired", new[] { 1 }), ("bonusGoldCost", new[] { 10 }));
            }));
            // Each corruption type has two values, 0 and 0.5, with one description for each.
            Make.Set(items, "corruptionDataScriptableObjects", Each<CorruptionTypeEnum, CorruptionDataScriptableObject>(c =>
                Make.Data<CorruptionDataScriptableObject>(c.ToString(), ("CorruptionType", c), ("CorruptionValues", new[] { 0f, 0.5f }),
                    ("CorruptionDescription", new[] { c + " off", c + " +50%" }))));
            // One more reward than there are corruption types. With four types, rewards is 5,
            // giving values 0, 0.1, 0.2, 0.3 and 0.4 and descriptions "Reward +0%" through "Reward
            // +40%".
            int rewards = Enum.GetValues(typeof(CorruptionTypeEnum)).Length + 1;
            Make.Set(items, "corruptionRewardScriptableObject", Make.Data<CorruptionRewardScriptableObject>("CorruptionReward",
                ("corruptionRewards", Enumerable.Range(0, rewards).Select(i => i / 10f).ToArray()),
                ("corruptionRewardDescriptions", Enumerable.Range(0, rewards).Select(i => $"Reward +{i * 10}%").ToArray())));
        }

        /// <summary>The bestiary's list: one entry for each enemy.</summary>
        internal static EnemyDataContainer Bestiary() => Make.Data<EnemyDataContainer>("Bestiary", ("dataList", Each<EnemyEntityEnum, EnemyData>(e =>
            Make.Data<EnemyData>(e.ToString(), ("enemyEntityEnum", e), ("enemyName", e.ToString()), ("enemyButtonSprite", Blank(e + "Button")),
                ("enemyAnimatorBestiary", new RuntimeAnimatorController()), ("enemyAttackDescription", "Contact"),
                ("enemyLocationFoundDescription", "Stage1"), ("enemySummaryDescription", "A " + e)))));

        /// <summary>The tutorial menu's pages, one text for each Platform.</summary>
        internal static MenuTutorialScriptableObjects MenuTutorials()
        {
            // The same names array fills tutorialName and drives the pages, so both lists keep the
            // same length and order.
            string[] names = { "Move", "Level up" };
            return Make.Data<MenuTutorialScriptableObjects>("MenuTutorials", ("tutorialName", names),
                ("tutorialDatas", names.Select(n => new TutorialData { tutorialTexts = new[] { new TutorialText {
                    // Each page holds one TutorialText whose strings follow the order of
                    // Enum.GetNames(Platform), one per platform, such as "Move (<platform>
                    // controls)".
                    tutorialText = Enum.GetNames(typeof(Platform)).Select(p => $"{n} ({p} controls)").ToArray() } } }).ToArray()));
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by their underlying value, so the output order
        /// follows those values rather than the order of the names.
        /// </summary>
        private static TOut[] Each<TEnum, TOut>(Func<TEnum, TOut> make) => Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Select(make).ToArray();

        /// <summary>
        /// The sprite carries only a name, which is enough for anything that looks it up by name.
        /// </summary>
        private static Sprite Blank(string name) => new Sprite { name = name };

        private static T Fill<T>(T data, params (string field, object value)[] fields)
        {
            // Pairs are applied in order, so a field listed twice ends with its later value.
            foreach (var (field, value) in fields) Make.Set(data, field, value);
            // Returns the same instance it was given, so a call can be nested in a return or
            // another expression.
            return data;
        }
    }
}
