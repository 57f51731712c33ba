/*
 * Moves a GameObject's local position to make shake effects. One helper hands the shake to iTween.
 * The others are coroutines that set random offsets every frame using unscaled time, so they keep
 * running when Time.timeScale is 0. They finish by restoring the starting local position. Offsets
 * are written as absolute local x and y around zero, not added to the original x and y; only z is
 * kept.
 */
using System.Collections;
using UnityEngine;

namespace Utilities
{
    public static class ShakeUtility
    {
        /// <summary>
        /// Delegates to iTween: shakes local x and y by the given magnitudes, leaves z still and
        /// ignores the time scale.
        /// </summary>
        public static void TweenShake(GameObject target, float xMagnitude, float yMagnitude, float shakeDuration, iTween.EaseType shakeCurve = iTween.EaseType.linear)
        {
            iTween.ShakePosition(target.gameObject, iTween.Hash("x", xMagnitude, "y", yMagnitude, "z", 0f, "isLocal", true, "time", shakeDuration, "ignoretimescale", true, "easeType", shakeCurve));
        }
        
        /// <summary>
        /// Shakes at full magnitude for shakeDuration, restores the position, then starts
        /// ShakeWithFallBack for fallBackDuration. The target must have a MonoBehaviour, because
        /// that component runs the follow-up and is passed as obj.
        /// </summary>
        public static IEnumerator NormalShake(GameObject target, float xMagnitude, float yMagnitude, float shakeDuration, float fallBackDuration)
        {
            Vector3 originalPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, target.transform.localPosition.z);

            float passedTime = 0;
            while (passedTime < shakeDuration)
            {
                float shakeX = Random.Range(-1f, 1f) * xMagnitude;
                float shakeY = Random.Range(-1f, 1f) * yMagnitude;

                target.transform.localPosition = new Vector3(shakeX, shakeY, originalPosition.z);
                passedTime += Time.unscaledDeltaTime;
                
                yield return null;
            }
            
            target.transform.localPosition = originalPosition;
            target.GetComponent<MonoBehaviour>().StartCoroutine(ShakeWithFallBack(target, xMagnitude, yMagnitude, fallBackDuration, target.GetComponent<MonoBehaviour>()));
        }
        
        /// <summary>
        /// Shake amplitude decays from the full magnitude to zero as passedTime counts down. With
        /// magnitude 0.5 and a duration of 1, the amplitude at 0.25 seconds left is 0.125. A curve,
        /// when given, is evaluated on that same 1-to-0 ratio.
        /// </summary>
        public static IEnumerator ShakeWithFallBack(GameObject target, float xMagnitude, float yMagnitude, float shakeDuration, MonoBehaviour obj = null, AnimationCurve shakeCurve = null)
        {
            Vector3 originalPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, target.transform.localPosition.z);
            float totalDuration = shakeDuration;

            float passedTime = totalDuration;

            while (passedTime > 0)
            {
                float criteriaX;
                float criteriaY;

                if (shakeCurve != null)
                {
                    criteriaX = Mathf.Lerp(0, xMagnitude, shakeCurve.Evaluate(passedTime / totalDuration));
                    criteriaY = Mathf.Lerp(0, yMagnitude, shakeCurve.Evaluate(passedTime / totalDuration));
                }
                else
                {
                    criteriaX = Mathf.Lerp(0, xMagnitude, passedTime / totalDuration);
                    criteriaY = Mathf.Lerp(0, yMagnitude, passedTime / totalDuration);
                }

                float shakeX = Random.Range(-1f, 1f) * criteriaX;
                float shakeY = Random.Range(-1f, 1f) * criteriaY;

                target.transform.localPosition = new Vector3(shakeX, shakeY, originalPosition.z);
                // The clamp stops passedTime at 0 so the loop ends. A zero or negative duration
                // skips shaking and just restores the position.
                passedTime = Mathf.Clamp(passedTime - Time.unscaledDeltaTime, 0, totalDuration);
                
                yield return null;
            }
            
            target.transform.localPosition = originalPosition;
            
            // When obj is given, that component is destroyed after the position is restored.
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        
        /// <summary>
        /// Shakes in two phases. First the amplitude grows from one twentieth of the magnitude up
        /// to the full magnitude over shakeSlowDuration: with magnitude 1 it starts at 0.05 and
        /// ends at 1. Then it holds at five times the magnitude for shakeHeavyDuration before
        /// restoring the position.
        /// </summary>
        public static IEnumerator SlowlyShakeToHeavyShake(GameObject target, float xMagnitude, float yMagnitude, float shakeSlowDuration, float shakeHeavyDuration, AnimationCurve shakeCurve = null)
        {
            Vector3 originalPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, target.transform.localPosition.z);
            float totalDuration = shakeSlowDuration;

            float passedTime = totalDuration;
            while (passedTime > 0)
            {
                float criteriaX;
                float criteriaY;

                if (shakeCurve != null)
                {
                    // As passedTime falls, the ratio goes from 1 to 0, so the Lerp moves from
                    // magnitude/20 toward the full magnitude.
                    criteriaX = Mathf.Lerp(xMagnitude, xMagnitude / 20, shakeCurve.Evaluate(passedTime / totalDuration));
                    criteriaY = Mathf.Lerp(yMagnitude, yMagnitude / 20, shakeCurve.Evaluate(passedTime / totalDuration));
                }
                else
                {
                    criteriaX = Mathf.Lerp(xMagnitude, xMagnitude / 20, passedTime / totalDuration);
                    criteriaY = Mathf.Lerp(yMagnitude, yMagnitude / 20, passedTime / totalDuration);
                }

                float shakeX = Random.Range(-1f, 1f) * criteriaX;
                float shakeY = Random.Range(-1f, 1f) * criteriaY;

                target.transform.localPosition = new Vector3(shakeX, shakeY, originalPosition.z);
                passedTime = Mathf.Clamp(passedTime - Time.unscaledDeltaTime, 0, totalDuration);
                
                yield return null;
            }

            passedTime = 0;
            while (passedTime < shakeHeavyDuration)
            {
                float shakeX = Random.Range(-1f, 1f) * xMagnitude * 5;
                float shakeY = Random.Range(-1f, 1f) * yMagnitude * 5;

                target.transform.localPosition = new Vector3(shakeX, shakeY, originalPosition.z);
                passedTime += Time.unscaledDeltaTime;
                
                yield return null;
            }

            target.transform.localPosition = originalPosition;
        }
    }
}
