/*
 * Clears every child TrailRenderer whenever the object is enabled. It hides each trail, waits
 * until the end of the frame, then clears it and restores its original length.
 */
using System.Collections;
using UnityEngine;

namespace Utilities
{
    public class TrailRendererHolder : MonoBehaviour
    {
        TrailRenderer[] _trailRenderers;
        float[] _trailTimes;

        /// <summary>
        /// Lengths are cached once here because ResetTrail sets time to -1 while it runs. If the
        /// object is disabled mid-reset, the next OnEnable still restores the cached value.
        /// </summary>
        void Awake()
        {
            _trailRenderers = GetComponentsInChildren<TrailRenderer>();
            
            _trailTimes = new float[_trailRenderers.Length];
            
            for (int i = 0; i < _trailRenderers.Length; i++)
            {
                _trailTimes[i] = _trailRenderers[i].time;
            }
        }

        void OnEnable()
        {
            for (int i = 0; i < _trailRenderers.Length; i++)
            {
                StartCoroutine(ResetTrail(_trailRenderers[i], _trailTimes[i]));
            }
        }

        static IEnumerator ResetTrail(TrailRenderer trail, float trailTime)
        {
            // disable and clear
            trail.time = -1f;
        
            // wait until end of frame
            yield return new WaitForEndOfFrame();
        
            // clear and re-enable
            trail.Clear();
            trail.time = trailTime;
        }
    }
}
