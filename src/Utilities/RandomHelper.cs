/*
 * Provides random selection helpers. One draws distinct integers from a range. Another makes a
 * weighted draw without repeats over bonus and skill entries, with weights from ItemDataManager
 * and the player's owned skill levels. The third is an in-place shuffle.
 */
using System.Collections.Generic;
using System.Linq;
using DataManagerSystem;
using ItemSystem;
using SkillSystem;
using UnityEngine;
using ConstantData = Utilities.ConstantData;

namespace Utilities
{
    public static class RandomHelper
    {
        /// <summary>
        /// Draws count values from [min, max) without repeats, skipping numbers in numberToIgnore.
        /// With min 0, max 3, count 4 and ignore {1}, the pool is {0, 2}. After both are drawn it
        /// refills with {1}, so 1 is drawn, then refilled again and drawn a second time. With no
        /// ignore list, asking for more than max − min values throws once the pool is empty.
        /// </summary>
        public static List<int> GetRandomIntList(int min, int max, int count, List<int> numberToIgnore = null)
        {
            List<int> availableList = new List<int>();
            
            for (int i = min;  i < max; i++)
            {
                availableList.Add(i);
            }

            if (numberToIgnore != null)
            {
                foreach (var number in numberToIgnore)
                {
                    // Remove only deletes the first match and does nothing for numbers outside the
                    // range.
                    availableList.Remove(number);
                }
            }

            List<int> randomList = new List<int>();

            for (int i = 0; i < count; i++)
            {
                if (availableList.Count == 0 && numberToIgnore != null)
                {
                    availableList.AddRange(numberToIgnore);
                }
                
                int randomIndex = Random.Range(0, availableList.Count);
                randomList.Add(availableList[randomIndex]);
                availableList.Remove(availableList[randomIndex]);
            }

            return randomList;
        }

        /// <summary>
        /// Makes a roulette draw of up to count entries without repeats. The values returned are
        /// positions 0 to max − min − 1, not min plus the position. Positions below ownCount are
        /// weighted as bonuses, and the rest as skills at position − ownCount.
        /// </summary>
        public static List<int> GetWeightedRandomIntList(int min, int max, int count, int ownCount, bool isGarunteed = false)
        {
            List<int> availableList = new List<int>();
            
            for (int i = min;  i < max; i++)
            {
                availableList.Add(i);
            }

            List<int> randomList = new List<int>();
            List<WeightedValue> weightedValues = new List<WeightedValue>();

            int totalWeight = 0;

            for (int i = 0; i < availableList.Count; i++)
            {
                int weight = DeterminedWeight(isGarunteed, i, ownCount);
                totalWeight += weight;

                weightedValues.Add(new WeightedValue
                {
                    index = i,
                    weight = weight
                });
            }

            // Once every entry is taken, totalWeight is 0, Random.Range(1, 1) returns 1 and no
            // entry matches. Extra draws add nothing, so the list can be shorter than count.
            for (int i = 0; i < count; i++)
            {
                // Picks a point on the cumulative weight line. With weights 6, 4 and 1 the total
                // is 11: targets 1–6 select the first entry, 7–10 the second and 11 the third.
                int targetWeight = Random.Range(1, totalWeight + 1);
            
                int currentWeight = 0;
                Shuffle(weightedValues);
                // The shuffle followed by a stable descending sort leaves heavier entries first
                // while entries of equal weight stay in random order.
                weightedValues = weightedValues.OrderByDescending(x => x.weight).ToList();
                
                for (int j = 0; j < weightedValues.Count; j++)
                {
                    currentWeight += weightedValues[j].weight;
                    
                    if (targetWeight <= currentWeight)
                    {
                        randomList.Add(weightedValues[j].index);
                        // Removing the chosen entry and its weight keeps later draws from
                        // repeating it and keeps the target range matching what is left.
                        totalWeight -= weightedValues[j].weight;
                        weightedValues.RemoveAt(j);
                        break;
                    }
                }
            }
            
            return randomList;
        }

        /// <summary>
        /// Gives a weight for one entry. Growth bonuses weigh 6 and Damage 4. The other listed
        /// bonuses weigh 1, and any other bonus type throws.
        /// </summary>
        private static int DeterminedWeight(bool isOwn, int index, int ownCount)
        {
            if (index < ownCount)
            {
                int bonusIndex = ItemDataManager.Instance.CompareBonusIndex(isOwn, index);
                BonusDetailScriptableObject bonus = ItemDataManager.Instance.GetBonusDetail(bonusIndex);

                switch (bonus.bonusType)
                {
                    case BonusTypeEnum.Growth:
                        return 6;
                    case BonusTypeEnum.Damage:
                        return 4;
                    case BonusTypeEnum.Health:
                    case BonusTypeEnum.MoveSpeed:
                    case BonusTypeEnum.Defense:
                    case BonusTypeEnum.CriticalRate:
                    case BonusTypeEnum.CriticalPower:
                    case BonusTypeEnum.DropRate:
                        return 1;
                    default:
                        throw new System.ArgumentOutOfRangeException("", "BONUS TYPE NOT FOUND, AT BONUS TYPE IN RandomHelper.cs");
                }
            }
            else
            {
                int skillIndex = ItemDataManager.Instance.CompareSkillIndex(isOwn, index - ownCount);
                SkillDetailSciptableObject skill = ItemDataManager.Instance.GetSkillDetailFromPool(skillIndex);

                List<SkillTypeEnum> syncableSkills = ItemDataManager.Instance.GetAllSyncableSkill((int)skill.SkillTypeEnum);

                int returned = 0;

                if (ItemDataManager.Instance.IsWeapon((int)skill.SkillTypeEnum))
                {
                    // Weapons weigh 4 plus 2 per owned level, so a level 3 weapon weighs 10.
                    return 4 + (int)ConstantData.OwnSkillLevels[(int)skill.SkillTypeEnum] * 2;
                }

                for (int i = 0; i < syncableSkills.Count; i++)
                {
                    if (ConstantData.OwnSkillLevels[(int)syncableSkills[i]] != 0)
                    {
                        returned += 2;
                    }
                }
                
                // The tier part is clamped to 7–21, so tiers 0 and 1 give 7 and tier 4 gives 21. A
                // tier 2 skill at level 1 with one owned syncable skill weighs 2 + 14 + 2 = 18.
                returned += Mathf.Clamp(ItemDataManager.Instance.GetSkillTier((int)skill.SkillTypeEnum) * 7, 7, 21);
                returned += (int)ConstantData.OwnSkillLevels[(int)skill.SkillTypeEnum] * 2;
                return returned;
            }
        }

        /// <summary>
        /// Fisher–Yates shuffle as an extension method: each position swaps with a random index
        /// from itself to the end, and Random.Range excludes count. Lists of zero or one item are
        /// left unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> ts) {
            var count = ts.Count;
            var last = count - 1;
            for (var i = 0; i < last; ++i) {
                var r = Random.Range(i, count);
                (ts[i], ts[r]) = (ts[r], ts[i]);
            }
        }
        
        private struct WeightedValue
        {
            public int index;
            public int weight;
        }
    }
}
