/*
 * Singleton that maps meal sizes and resource types to sprites by using the enum's integer value
 * as the array index. The inspector arrays must follow enum order.
 */
using MenuSystem.BuildingHub;
using UnityEngine;
using Utilities;

namespace ItemSystem
{
    public class SpriteManager : MonoBehaviour
    {
        public static SpriteManager Instance;

        [SerializeField] private Sprite[] healingSpriteList;

        [SerializeField] private Sprite[] resourceSpriteList;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                // Destroy duplicate
                DestroyImmediate(this);
                return;
            }
            else
            {
                // Set instance
                Instance = this;
            }
        }

        public Sprite GetHealingSprite(MealSize mealSize)
        {
            // A value past the end of the array throws IndexOutOfRangeException. Example: MealSize
            // value 2 reads the third sprite.
            return healingSpriteList[(int)mealSize];
        }
        
        public Sprite GetResourceSprite(ResourceTypeEnum resourceType)
        {
            // Same indexing rule as the healing sprites, applied to resource types.
            return resourceSpriteList[(int)resourceType];
        }
    }
}
