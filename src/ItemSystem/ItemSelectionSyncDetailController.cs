/*
 * Shows the second skill and resulting skill icons of a sync pairing. Both images are cleared on
 * disable, so the previous pairing's icons don't show when the panel is next enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using ItemSystem.CorruptionSystem;


namespace ItemSystem
{
    public class ItemSelectionSyncDetailController : MonoBehaviour
    {
        [SerializeField]
        private Image skill2Image;
        
        [SerializeField]
        private Image resultSkillImage;

        /// <summary>
        /// Sprites may be null, which leaves the image with no sprite.
        /// </summary>
        public void SetSyncDetail(Sprite skill2Sprite, Sprite resultSkillSprite)
        {
            skill2Image.sprite = skill2Sprite;
            resultSkillImage.sprite = resultSkillSprite;
        }
        
        private void ResetSprite()
        {
            skill2Image.sprite = null;
            resultSkillImage.sprite = null;
        }
        
        private void OnDisable()
        {
            ResetSprite();
        }
    }
}
