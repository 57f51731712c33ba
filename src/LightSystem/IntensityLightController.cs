/*
 * Animates a 2D light's intensity between minIntensity and maxIntensity while the object is
 * enabled. On enable it waits a random 0 to 0.5 seconds, so lights enabled together start at
 * different times, then starts the chosen effect. Blink jumps to a random intensity every loopTime
 * seconds, blend ping-pongs smoothly, and the combined mode runs both, each overwriting the
 * other's value. Disabling cancels all three tweens.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace LightSystem
{
    public class IntensityLightController : MonoBehaviour
    {
        private enum LightEffect 
        {
            Blink, 
            Blend, 
            BlinkAndBlend
        }

        private Light2D _light2D;

        /// <summary>
        /// A value of 0 means no tween is stored. ResetLeanTween cancels only the non-zero ids and
        /// then zeroes all three.
        /// </summary>
        private int _delayLightLeanTweenId;
        private int _blinkLightLeanTweenId;
        private int _blendLightLeanTweenId;
        
        [SerializeField] private LightEffect lightEffect;
        [SerializeField] private float minIntensity;
        [SerializeField] private float maxIntensity;
        [SerializeField] private float loopTime;

        private void Awake()
        {
            _light2D = GetComponent<Light2D>();
        }

        private void OnEnable()
        {
            DelayLight(StartLightEffect);
        }

        private void DelayLight(Action callBackFunction)
        {
            var delayTime = UnityEngine.Random.Range(0f, 0.5f);
            
            _delayLightLeanTweenId = LeanTween.delayedCall(delayTime, callBackFunction).id;
        }
        
        private void StartLightEffect()
        {
            switch (lightEffect)
            {
                case LightEffect.Blink:
                    BlinkLight();
                    break;
                
                case LightEffect.Blend:
                    BlendLight();
                    break;
                
                case LightEffect.BlinkAndBlend:
                    BlinkLight();
                    BlendLight();
                    break;
            }
        }
        
        private void BlinkLight()
        {
            // setRepeat(-1) repeats the delayed call without end, so it stops only when it is
            // cancelled through this id.
            _blinkLightLeanTweenId = LeanTween.delayedCall(loopTime, () =>
            {
                _light2D.intensity = UnityEngine.Random.Range(minIntensity, maxIntensity);
            })
            .setRepeat(-1)
            .id;
        }
        
        private void BlendLight()
        {
            // One pass from min to max takes loopTime seconds, so a full ping-pong cycle takes
            // twice that.
            _blendLightLeanTweenId = LeanTween.value(gameObject, minIntensity, maxIntensity, loopTime)
                .setLoopPingPong()
                .setOnUpdate((float lightValue) =>
                {
                    _light2D.intensity = lightValue;
                })
                .id;
        }

        private void ResetLeanTween()
        {
            if (_delayLightLeanTweenId != 0)
            {
                LeanTween.cancel(_delayLightLeanTweenId);
            }
            
            if (_blinkLightLeanTweenId != 0)
            {
                LeanTween.cancel(_blinkLightLeanTweenId);
            }
            
            if (_blendLightLeanTweenId != 0)
            {
                LeanTween.cancel(_blendLightLeanTweenId);
            }

            _delayLightLeanTweenId = 0;
            _blinkLightLeanTweenId = 0;
            _blendLightLeanTweenId = 0;
        }

        /// <summary>
        /// Cancelling here lets the next OnEnable start a fresh delay and effect without tweens
        /// piling up.
        /// </summary>
        private void OnDisable()
        {
            ResetLeanTween();
        }
    }
}
