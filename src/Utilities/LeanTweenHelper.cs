/*
 * Offers small LeanTween and timing helpers. One cancels a tween only while LeanTween still has a
 * description for its id. The others convert a frame count to seconds at a frame rate that
 * defaults to 30; for example, 15 frames give 0.5 s.
 */
using SkillSystem;
using UnityEngine;

namespace Utilities
{
    public static class LeanTweenHelper
    {
        public static void CheckAndCancelLeanTween(int leanTweenId) {
            if (LeanTween.descr(leanTweenId) != null) {
                LeanTween.cancel(leanTweenId);
            }
        }
        
        public static float ConvertFrameToSeconds(this float frames, float fps = 30f)
        {
            return frames / fps;
        }

        public static float ConvertFrameToSeconds(this int frames, float fps = 30f) => ConvertFrameToSeconds((float)frames, fps);
    }
}
