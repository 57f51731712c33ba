/*
 * Hides saveImage at start. Each ShowSaveIcon call shows it again and schedules a hide after three
 * seconds that ignores time scale, so it still runs while the game is paused. The previous tween
 * id is passed to LeanTweenHelper.CheckAndCancelLeanTween before the new hide is scheduled.
 */
using UnityEngine;
using Utilities;

namespace SaveSystem
{
    public class SaveUIDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject saveImage;

        private int _showIconSequenceTween;

        void Start()
        {
            saveImage.SetActive(false);
        }

        public void ShowSaveIcon()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_showIconSequenceTween);
            ShowSaveIconSequence();
        }

        private void ShowSaveIconSequence()
        {
            saveImage.SetActive(true);
            _showIconSequenceTween = LeanTween.delayedCall(3.0f, () =>
            {
                saveImage.SetActive(false);
            }).setIgnoreTimeScale(true).id;
        }
    }
}
