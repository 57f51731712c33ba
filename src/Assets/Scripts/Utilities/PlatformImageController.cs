/*
 * Swaps a UI Image's sprite to the artwork for the current platform. It then sets the width so the
 * sprite keeps its aspect ratio at the existing height. The platform comes from
 * ConstantData.CurrentPlatform on enable, on start, and whenever Update sees it change.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace Assets.Scripts.Utilities
{
    public class PlatformImageController : MonoBehaviour
    {
        [SerializeField] private Sprite pcImage;
        [SerializeField] private Sprite nintendoSwitchImage;
        [SerializeField] private Sprite psImage;
        [SerializeField] private Sprite psAlternateSprite;
        [SerializeField] private Sprite xBoxImage;

        private Image _imagePlatform;
        private RectTransform _imagePlatformRectTransform;

        /// <summary>
        /// The platform last applied; Update compares against it to skip redundant refreshes.
        /// </summary>
        private Platform _currentPlatform;

        /// <summary>
        /// Awake runs before OnEnable, so the Image and RectTransform are cached before the first
        /// SetupImageByPlatform call.
        /// </summary>
        private void Awake()
        {
            _imagePlatform = GetComponent<Image>();
            _imagePlatformRectTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            _currentPlatform = ConstantData.CurrentPlatform;
            SetupImageByPlatform();
        }

        private void Start()
        {
            _currentPlatform = ConstantData.CurrentPlatform;
            SetupImageByPlatform();    
        }

        private void SetupImageByPlatform()
        {
            // Starting from the Image's current sprite means a platform with no case keeps that
            // sprite and still has its width refitted.
            var targetSprite = _imagePlatform.sprite;
            
            switch (_currentPlatform)
            {
                case Platform.PC:
                    _imagePlatform.sprite = pcImage;
                    targetSprite = pcImage;
                    break;
                case Platform.NintendoSwitch:
                    _imagePlatform.sprite = nintendoSwitchImage;
                    targetSprite = nintendoSwitchImage;
                    break;
                case Platform.PS:
                    _imagePlatform.sprite = psImage;
                    targetSprite = psImage;
                    break;
                case Platform.XBox:
                    _imagePlatform.sprite = xBoxImage;
                    targetSprite = xBoxImage;
                    break;
                default:
                    break;
            }
            
            _imagePlatformRectTransform.sizeDelta = new Vector2(GetTargetWidth(targetSprite), _imagePlatformRectTransform.sizeDelta.y);

        }

        /// <summary>
        /// Keeps the height and scales the width by the sprite's aspect. For a 200×100 sprite and a
        /// height of 50, the ratio is 2 and the width is 100.
        /// </summary>
        private float GetTargetWidth(Sprite targetSprite)
        {
            var width = targetSprite.rect.width;
            var height = targetSprite.rect.height;
            var ratio = width / height;
            return _imagePlatformRectTransform.sizeDelta.y * ratio;
        }

        /// <summary>
        /// Polls every frame and refreshes only when the platform differs from the one last
        /// applied.
        /// </summary>
        void Update()
        {
            if (ConstantData.CurrentPlatform == _currentPlatform)
            {
                return;
            }

            _currentPlatform = ConstantData.CurrentPlatform;
            SetupImageByPlatform();
        }
    }
}
