/*
 * Plays background music chosen by key from six inspector clip arrays, sets its loudness through
 * an audio mixer parameter, and runs a beat scheduler. Each frame, Update turns the player's
 * sample position into 16 repeating steps at 135 BPM. When a new step starts and counting is on,
 * queued BeatEvents whose interval matches the counter run once and are removed. Battle music
 * switches counting on by itself at step 15. StopCurrentBgm resets the counters, clears queued
 * events and restores volume, and PlayBgm calls it before changing clips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using Utilities;

namespace AudioSystem
{
    public class BGMController : MonoBehaviour
    {
        [SerializeField] private AudioClip[] bgmStartScreen;
        [SerializeField] private AudioClip[] bgmMainMenu;
        [SerializeField] private AudioClip[] bgmBattle;
        [SerializeField] private AudioClip[] bgmBoss;
        [SerializeField] private AudioClip[] bgmLose;
        [SerializeField] private AudioClip[] bgmWin;

        /// <summary>
        /// Name of the exposed mixer parameter that SetBgmVolume writes.
        /// </summary>
        private string _mixerLabel = "BGMMixer";
        private AudioMixer _audioMixer;

        private int _fadeMusicLeanTween;

        /// <summary>
        /// Last step Update acted on, 0 to 15; -1 means none since the last stop, so the first step
        /// always counts as new.
        /// </summary>
        private int _lastInterval = -1;
        /// <summary>
        /// Step counter that advances only while counting is on. From -1 the first counted step
        /// becomes (-1 + 1) % 16 = 0.
        /// </summary>
        private int _countInterval = -1;
        private float _bpm = 135;
        private float _step = 1;
        private bool _isCountInterval = false;
        /// <summary>
        /// Pending one-shot events, each removed after it runs.
        /// </summary>
        private List<BeatEvent> _beatEvents = new List<BeatEvent>();
        private Dictionary<string, AudioClip[]> _bgmAudioClips;
        private AudioSource _bgmPlayer;

        private void Awake()
        {
            // Needs an AudioSource with an output mixer group on the same GameObject, or this line
            // or the next throws.
            _bgmPlayer = GetComponent<AudioSource>();
            _audioMixer = _bgmPlayer.outputAudioMixerGroup.audioMixer;

            _bgmAudioClips = new Dictionary<string, AudioClip[]>()
            {
                {Globals.StartScreenBgmStringKey, bgmStartScreen},
                {Globals.MainMenuBgmStringKey, bgmMainMenu},
                {Globals.BattleBgmStringKey, bgmBattle},
                {Globals.BossBgmStringKey, bgmBoss},
                {Globals.LoseBgmStringKey, bgmLose},
                {Globals.WinBgmStringKey, bgmWin},
            };
        }

        private void Update()
        {
            if (_bgmPlayer.clip == null)
            {
                return;
            }

            // Seconds per step, then samples per step. At 135 BPM: 60 / 135 ≈ 0.444 s; with a
            // 44100 Hz clip that is ≈ 19600 samples. A timeSamples of 98000 gives position ≈ 5.0,
            // which is step 5.
            var timePerMeasure = 60 / _bpm * _step;
            var samplesPerMeasure = _bgmPlayer.clip.frequency * timePerMeasure;
            var measurePosition = _bgmPlayer.timeSamples / samplesPerMeasure;

            // Update runs many frames within one step, so work is done only on the first frame of
            // a new step.
            if (Mathf.FloorToInt((float)measurePosition) % 16 == _lastInterval)
            {
                return;
            }

            _lastInterval = Mathf.FloorToInt((float)measurePosition) % 16;

            // Compares against battle clips 0 to 2, so the battle array needs at least three
            // entries whenever a clip is loaded.
            if (_bgmPlayer.clip == _bgmAudioClips[Globals.BattleBgmStringKey][0]
                || _bgmPlayer.clip == _bgmAudioClips[Globals.BattleBgmStringKey][1]
                || _bgmPlayer.clip == _bgmAudioClips[Globals.BattleBgmStringKey][2])
            {
                // Returning here means the counter first advances on the following step. After a
                // reset that step counts as 0.
                if (_lastInterval == 15 && !_isCountInterval)
                {
                    SetCountInterval(true);
                    return;
                }
            }

            if (_isCountInterval)
            {
                _countInterval = (_countInterval + 1) % 16;

                if (_beatEvents.Count < 0)
                {
                    return;
                }

                // Loops over a copy, so removing an event that has just run doesn't break the
                // loop. Events added by callbacks wait for a later step.
                foreach (var beatEvent in _beatEvents.ToArray())
                {
                    foreach (var interval in beatEvent.targetInterval)
                    {
                        if (interval == _countInterval)
                        {
                            // While time is stopped, matching events stay queued. They fire on
                            // their next match after play resumes, which can be a full 16-step
                            // cycle later.
                            if (Time.timeScale <= 0)
                            {
                                continue;
                            }

                            beatEvent.targetEvent.Invoke();
                            _beatEvents.Remove(beatEvent);
                            // Stops after the first matching entry, so an event listing several
                            // intervals still runs only once.
                            break;
                        }
                    }
                }
            }
        }

        public void CancelFade()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_fadeMusicLeanTween);
        }

        public void FadeOut(float fadeDuration)
        {
            // Tweens the AudioSource volume from 1 to 0, ignoring time scale so the fade goes on
            // while the game is paused. The id is kept so CancelFade can stop it.
            _fadeMusicLeanTween = LeanTween.value(1, 0, fadeDuration)
                .setOnUpdate(
                    (float volume) =>
                    {
                        _bgmPlayer.volume = volume;
                    }).setIgnoreTimeScale(true).id;
        }

        public void PlayBgm(string bgmName, bool isLoop)
        {
            if (!_bgmAudioClips.ContainsKey(bgmName))
            {
                return;
            }

            if (_bgmAudioClips[bgmName] == null)
            {
                return;
            }

            // Battle music picks its clip by the current stage index; every other key uses its
            // first clip.
            int index = bgmName == Globals.BattleBgmStringKey ? ConstantData.StageIndex : 0;

            AudioClip audioClip = _bgmAudioClips[bgmName][index];

            // Asking for the clip already loaded does nothing, so the music doesn't restart.
            if (_bgmPlayer.clip == audioClip)
            {
                return;
            }

            StopCurrentBgm();

            _bgmPlayer.loop = isLoop;
            _bgmPlayer.clip = audioClip;

            _bgmPlayer.Play();
        }

        public void StopCurrentBgm()
        {
            SetCountInterval(false);
            _bgmPlayer.Stop();
            CancelFade();
            // Restores full volume in case a fade had lowered it.
            _bgmPlayer.volume = 1;

            _bgmPlayer.clip = null;

            _lastInterval = -1;
            _countInterval = -1;

            _beatEvents.Clear();
        }

        public void PauseCurrentBgm()
        {
            if (_bgmPlayer.clip != null)
            {
                _bgmPlayer.Pause();
            }
        }

        public void ContinueCurrentBgm()
        {
            if (_bgmPlayer.clip != null)
            {
                _bgmPlayer.UnPause();
            }
        }

        public void SetBgmVolume(float volume)
        {
            // Linear volume to decibels: 1 gives 0 dB and 0.5 gives about -6 dB.
            _audioMixer.SetFloat(_mixerLabel, Mathf.Log10(volume) * 20);
        }

        public void ToggleMute()
        {
            _bgmPlayer.mute = !_bgmPlayer.mute;
        }

        public float GetBgmLength(string bgmName)
        {
            if (!_bgmAudioClips.ContainsKey(bgmName))
            {
                // -1 signals an unknown key or an unassigned clip array.
                return -1;
            }

            if (_bgmAudioClips[bgmName] == null)
            {
                return -1;
            }

            int index = bgmName == Globals.BattleBgmStringKey ? ConstantData.StageIndex : 0;

            return _bgmAudioClips[bgmName][index].length;
        }

        public void NewBeatEvent(UnityAction newEvent, int[] interval)
        {
            _beatEvents.Add(new BeatEvent()
            {
                targetEvent = newEvent,
                targetInterval = interval
            });
        }

        /// <summary>
        /// Only toggles the flag. _countInterval keeps its value until StopCurrentBgm resets it.
        /// </summary>
        public void SetCountInterval(bool isCount)
        {
            _isCountInterval = isCount;
        }
    }
}
