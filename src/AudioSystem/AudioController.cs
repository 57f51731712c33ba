/*
 * Singleton front for the game's audio: music calls go to the BGMController and sound-effect calls
 * go to the SFXController, both assigned in the inspector. Callers reach both through
 * AudioController.Instance instead of holding the two controllers. The only logic of its own is
 * raising non-positive volumes before passing them on.
 */
using EnemiesSystem;
using UnityEngine;
using UnityEngine.Events;

namespace AudioSystem
{
    public class AudioController : SingletonMonoBehaviour<AudioController>
    {
        [SerializeField] private BGMController bgmController;
        [SerializeField] private SFXController sfxController;

        private void Update()
        {
        }

        #region BGMController Methods

        /// <summary>
        /// Each interval value is a step from 0 to 15 in BGMController's 16-step beat count. The
        /// event runs once on the first matching step and is then dropped.
        /// </summary>
        public void NewBeatEvent(UnityAction newEvent, params int[] interval)
        {
            bgmController.NewBeatEvent(newEvent, interval);
        }

        public void SetCountInterval(bool isCount)
        {
            bgmController.SetCountInterval(isCount);
        }

        public void CancelFade()
        {
            bgmController.CancelFade();
        }

        public void FadeOut(float fadeDuration)
        {
            bgmController.FadeOut(fadeDuration);
        }

        public void PlayBgm(string bgmName, bool isLoop = true)
        {
            bgmController.PlayBgm(bgmName, isLoop);
        }

        public void StopCurrentBgm()
        {
            bgmController.StopCurrentBgm();
        }

        public void PauseCurrentBgm()
        {
            bgmController.PauseCurrentBgm();
        }

        public void ContinueCurrentBgm()
        {
            bgmController.ContinueCurrentBgm();
        }

        /// <summary>
        /// Zero or lower becomes 0.0001 because BGMController turns volume into decibels with
        /// Log10, which has no value at zero. With 0.0001 the result is Log10(0.0001) * 20 = -80
        /// dB.
        /// </summary>
        public void SetBgmVolume(float volume)
        {
            if (volume <= 0)
            {
                volume = 0.0001f;
            }

            bgmController.SetBgmVolume(volume);
        }

        public float GetBgmLength(string bgmName)
        {
            return bgmController.GetBgmLength(bgmName);
        }
        #endregion

        #region SFXController Methods

        public void PlayOneShotDeadSfx(NormalEnemyType normalEnemyType, Transform targetParent = null)
        {
            sfxController.PlayOneShotDeadSfx(normalEnemyType, targetParent);
        }

        public void PlayOneShotSfx(string sfxName, Transform targetParent = null)
        {
            sfxController.PlayOneShotSfx(sfxName, targetParent);
        }

        /// <summary>
        /// The returned GameObject is the handle that StopLoopSfx takes to end this sound.
        /// </summary>
        public GameObject PlayLoopSfx(string sfxName, bool isAffectedByDistance, Transform targetParent)
        {
            return sfxController.PlayLoopSfx(sfxName, isAffectedByDistance, targetParent);
        }

        public void StopLoopSfx(GameObject sfxId)
        {
            sfxController.StopLoopSfx(sfxId);
        }

        public float GetSfxVolume()
        {
            return sfxController.GetSfxVolume();
        }

        /// <summary>
        /// Same floor of 0.0001 as SetBgmVolume, so SFXController never gets zero or a negative
        /// volume.
        /// </summary>
        public void SetSfxVolume(float volume)
        {
            if (volume <= 0)
            {
                volume = 0.0001f;
            }

            sfxController.SetSfxVolume(volume);
        }

        public void StopAllLoopSfx()
        {
            sfxController.StopAllLoopSfx();
        }
        #endregion
    }
}
