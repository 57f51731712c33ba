/*
 * Pulses the attached 2D light between intensity 0.9 and 1.1, taking one second per direction, for
 * as long as the object is enabled. Disabling cancels the tween by its stored id.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace LightSystem
{
    public class PlayerLightController : MonoBehaviour
    {
        private Light2D _playerLight;

        private int _blendLightLeanTweenId;

        private void Awake()
        {
            _playerLight = GetComponent<Light2D>();
        }

        private void OnEnable() 
        {
            _blendLightLeanTweenId = LeanTween.value(gameObject, 0.9f, 1.1f, 1)
                .setLoopPingPong()
                .setOnUpdate((float lightValue) =>
                {
                    _playerLight.intensity = lightValue;
                })
                .id;
        }

        private void OnDisable() 
        {
            LeanTween.cancel(_blendLightLeanTweenId);
        }
    }
}
