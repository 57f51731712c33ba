/*
 * Swaps a node's image between the selected and unselected sprites and enlarges the selected node
 * to 1.46 times its size. The Image is looked up on the first call and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuSystem.BuildingHub.TownHall
{
    public class NodeController : MonoBehaviour
    {
        [SerializeField] private Sprite selectedSprite;
        [SerializeField] private Sprite unselectedSprite;
        
        private Image _spriteImage;
        public void SetSelected(bool isSelected)
        {
            if (_spriteImage == null)
            {
                _spriteImage = GetComponent<Image>();
            }

            _spriteImage.sprite = isSelected ? selectedSprite : unselectedSprite;
            // The scale is absolute, so deselecting always returns the node to exactly 1.
            transform.localScale = isSelected ? 1.46f * Vector3.one : Vector3.one;
        }
    }
}
