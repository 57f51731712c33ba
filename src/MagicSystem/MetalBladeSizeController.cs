/*
 * Scales a blade's glow child by a size factor relative to its authored scale, and restores that
 * scale when the blade is disabled so a pooled blade starts fresh.
 */
using UnityEngine;

namespace MagicSystem
{
    public class MetalBladeSizeController : MonoBehaviour
    {
        [SerializeField]
        private GameObject glowGameObject;

        private Vector3 _defaultSize;

        private void Awake()
        {
            _defaultSize = glowGameObject.transform.localScale;
        }

        public void ChangeSize(float size)
        {
            Debug.LogError(size);
            
            // Absolute, not cumulative: calling twice with 2 still gives twice the default.
            glowGameObject.transform.localScale = _defaultSize * size;
        }

        private void OnDisable()
        {
            glowGameObject.transform.localScale = _defaultSize;
        }
    }
}
