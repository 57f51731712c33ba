/*
 * Plays game sound effects looked up by string key, picking one clip at random from the
 * inspector-assigned array for that key. Awake builds the key-to-array table from the serialized
 * arrays and takes the mixer from the AudioSource on the same object, so every play call depends
 * on Awake having run first. One-shots with no target play through that shared source. One-shots
 * with a target, and all loops, take a source from the object pool, copy the shared source's mixer
 * group, volume, mute and minimum distance, and give it back to the pool when the clip ends or
 * when a stop call arrives. Loops are tracked by their GameObject so callers can stop them one by
 * one or all at once, and volume is set in decibels on an exposed mixer parameter.
 */
using System.Collections.Generic;
using System.Linq;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.Audio;
using Utilities;

namespace AudioSystem
{
    public class SFXController : MonoBehaviour
    {
        /// <summary>
        /// Name of the exposed mixer parameter that SetSfxVolume writes; it has to match the name
        /// exposed on the mixer for the call to change anything.
        /// </summary>
        private string _mixerLabel = "SFXMixer";
        /// <summary>
        /// Taken in Awake from the shared source's output group, not assigned in the inspector.
        /// </summary>
        private AudioMixer _audioMixer;

        /// <summary>
        /// Pool prefab: its name is the key passed to MasterObjectPooler, and the object the pool
        /// yields must carry an AudioSource and a PoolableMonoBehaviour, since both are fetched
        /// with GetComponent and used without a null check.
        /// </summary>
        [SerializeField] private GameObject sfxLoopingSource;

        #region Player

        /// <summary>
        /// Each array holds the variants for one sound, and a play call picks one of them at
        /// random. Male and female variants are separate keys, so the caller chooses which one to
        /// play. An array left empty makes its key play nothing.
        /// </summary>
        [Header("Player")]
        [SerializeField] private AudioClip[] playerGetsHitMale;
        [SerializeField] private AudioClip[] playerGetsHitFemale;
        [SerializeField] private AudioClip[] playerDiesMale;
        [SerializeField] private AudioClip[] playerDiesFemale;
        [SerializeField] private AudioClip[] playerGetExp;
        [SerializeField] private AudioClip[] playerGetHealMale;
        [SerializeField] private AudioClip[] playerGetHealFemale;
        [SerializeField] private AudioClip[] playerPickupWood;
        [SerializeField] private AudioClip[] playerPickupIron;
        [SerializeField] private AudioClip[] playerPickupCoin;
        [SerializeField] private AudioClip[] playerLevelUp;
        [SerializeField] private AudioClip[] playerOpenChest;
        [SerializeField] private AudioClip[] playerShieldOn;
        [SerializeField] private AudioClip[] playerShieldGettingHit;
        [SerializeField] private AudioClip[] playerShieldOff;
        [SerializeField] private AudioClip[] playerBoost;
        [SerializeField] private AudioClip[] playerCannotBoost;

        #endregion

        #region Enemy

        /// <summary>
        /// Enemy and boss sounds; seven of the death arrays here are also reached by enemy type
        /// through PlayOneShotDeadSfx.
        /// </summary>
        [Header("Enemy")]
        [SerializeField] private AudioClip[] enemyGetsHit;
        [SerializeField] private AudioClip[] enemyDropHealth;
        [SerializeField] private AudioClip[] enemyRatDie;
        [SerializeField] private AudioClip[] enemyChickenDie;
        [SerializeField] private AudioClip[] enemyAnthropomorphDies;
        [SerializeField] private AudioClip[] enemyGraveDiggerDies;
        [SerializeField] private AudioClip[] enemySkeletonDies;
        [SerializeField] private AudioClip[] enemySkullDies;
        [SerializeField] private AudioClip[] enemyChickenBossDie;
        [SerializeField] private AudioClip[] enemyAvengerBossGetsHit;
        [SerializeField] private AudioClip[] enemyAvengerBossDies;
        [SerializeField] private AudioClip[] enemyAvengerBossChargeAttack;
        [SerializeField] private AudioClip[] enemyLichBossGetsHit;
        [SerializeField] private AudioClip[] enemyLichBossDies;
        [SerializeField] private AudioClip[] enemyBossSlamsTheFloor;
        [SerializeField] private AudioClip[] enemyMassOfMadnessFarts;
        [SerializeField] private AudioClip[] enemyVampireBossSpawnsBats;
        [SerializeField] private AudioClip[] enemyVampireBossShoots;
        [SerializeField] private AudioClip[] enemyVampireBossGetsHit;
        [SerializeField] private AudioClip[] enemyVampireBossDies;
        [SerializeField] private AudioClip[] enemyVampireBossParades;
        [SerializeField] private AudioClip[] enemyExplosion;
        [SerializeField] private AudioClip[] enemyStartExplodingSequence;
        [SerializeField] private AudioClip[] enemyPuppeteerBossGetsHit;
        [SerializeField] private AudioClip[] enemyPuppeteerBossDies;
        [SerializeField] private AudioClip[] enemyPuppeteerBossParades;
        [SerializeField] private AudioClip[] enemyPuppeteerBossSmallFireball;
        [SerializeField] private AudioClip[] enemyPuppeteerBossBigFireball;
        [SerializeField] private AudioClip[] enemyPuppeteerBossFirebeam;
        [SerializeField] private AudioClip[] enemyPuppeteerBossShoots;
        [SerializeField] private AudioClip[] enemyAntQueenBossPopup;
        [SerializeField] private AudioClip[] enemyAntQueenBossBlinks;
        [SerializeField] private AudioClip[] enemyAntQueenBossShockwave;
        [SerializeField] private AudioClip[] enemyAntQueenBossGetsHit;
        [SerializeField] private AudioClip[] enemyAntQueenBossDies;
        [SerializeField] private AudioClip[] enemyAntQueenBossLaysEggs;
        [SerializeField] private AudioClip[] enemyAntQueenBossToxicGas;
        [SerializeField] private AudioClip[] enemyMassOfMadnessDash;
        [SerializeField] private AudioClip[] enemyMassOfMadnessFinishDashing;
        [SerializeField] private AudioClip[] enemyMassOfMadnessTentacle;
        [SerializeField] private AudioClip[] enemyMassOfMadnessTentacleBurst;
        [SerializeField] private AudioClip[] enemyMassOfMadnessVanishes;
        [SerializeField] private AudioClip[] enemyMassOfMadnessGetsHit;
        [SerializeField] private AudioClip[] enemyMassOfMadnessDies;

        #endregion

        #region Combat

        /// <summary>
        /// Weapon and skill sounds; playerMagicList is registered under Globals.SfxPlayerMagic
        /// rather than under a key that matches the field's name.
        /// </summary>
        [Header("Combat")]
        [SerializeField] private AudioClip[] playerShootsBow;
        [SerializeField] private AudioClip[] playerShootsWand;
        [SerializeField] private AudioClip[] playerShootsShield;
        [SerializeField] private AudioClip[] playerShootsKnife;
        [SerializeField] private AudioClip[] playerIceBlast;
        [SerializeField] private AudioClip[] playerFireRun;
        [SerializeField] private AudioClip[] playerFireMagic;
        [SerializeField] private AudioClip[] playerWindMagic;
        [SerializeField] private AudioClip[] playerWindSpinMagic;
        [SerializeField] private AudioClip[] playerThunderMagic;
        [SerializeField] private AudioClip[] playerTornadoMagic;
        [SerializeField] private AudioClip[] playerThrowMagic;
        [SerializeField] private AudioClip[] playerPuddleMagic;
        [SerializeField] private AudioClip[] playerGravityField;
        [SerializeField] private AudioClip[] playerAlchemist;
        [SerializeField] private AudioClip[] playerFrontSlash;
        [SerializeField] private AudioClip[] playerSpirit;
        [SerializeField] private AudioClip[] playerLifeSeed;
        [SerializeField] private AudioClip[] playerMissile;
        [SerializeField] private AudioClip[] playerManaOrbExplosion;
        [SerializeField] private AudioClip[] playerStoneGaze;
        [SerializeField] private AudioClip[] playerDarkVeilOn;
        [SerializeField] private AudioClip[] playerDarkVeilGettingHit;
        [SerializeField] private AudioClip[] playerDarkVeilOff;
        [SerializeField] private AudioClip[] playerGarlicOn;
        [SerializeField] private AudioClip[] playerGarlicGettingHit;
        [SerializeField] private AudioClip[] playerLightningField;
        [SerializeField] private AudioClip[] playerStarfall;
        [SerializeField] private AudioClip[] playerMetalBladeAppears;
        [SerializeField] private AudioClip[] playerSummonMelee;
        [SerializeField] private AudioClip[] playerWispIn;
        [SerializeField] private AudioClip[] playerWispOut;
        [SerializeField] private AudioClip[] playerGroundShaking;
        [SerializeField] private AudioClip[] playerAbsoluteZero;
        [SerializeField] private AudioClip[] playerMagicList;

        #endregion

        #region Menu

        [Header("Menu")]
        [SerializeField] private AudioClip[] menuHover;
        [SerializeField] private AudioClip[] menuEnter;
        [SerializeField] private AudioClip[] menuExit;
        [SerializeField] private AudioClip[] menuToCharacterSelection;
        [SerializeField] private AudioClip[] menuToWeaponSelection;
        [SerializeField] private AudioClip[] menuToChapterSelection;
        [SerializeField] private AudioClip[] menuToGamePlay;
        [SerializeField] private AudioClip[] menuSelect;
        [SerializeField] private AudioClip[] menuUnselect;

        // Occurs when player try to press something that is disabled.
        [SerializeField] private AudioClip[] menuDisabled;

        #endregion
        
        #region Game

        /// <summary>
        /// Game-flow cues, registered last in the table under Globals.SfxGame54321 and
        /// Globals.SfxGameBossIncoming.
        /// </summary>
        [Header("Game")] 
        [SerializeField] private AudioClip[] game54321;
        [SerializeField] private AudioClip[] gameBossIncoming;

        #endregion

        /// <summary>
        /// Key-to-variants table. It is null until Awake runs, so a play call that reaches this
        /// component earlier throws. Its keys are Globals constants added one at a time by the
        /// collection initializer, so two constants with the same string would make Awake throw.
        /// </summary>
        private Dictionary<string, AudioClip[]> _sfxAudioClips;
        
        /// <summary>
        /// The shared source: it plays target-less one-shots itself and supplies the mixer group,
        /// volume, mute and minDistance that every pooled source copies at the moment it starts.
        /// </summary>
        private AudioSource _sfxPlayer;

        /// <summary>
        /// Needs an AudioSource on this GameObject with an output mixer group set; otherwise the
        /// mixer lookup throws before the table is built, and every later play call fails.
        /// </summary>
        private void Awake()
        {
            _sfxPlayer = GetComponent<AudioSource>();
            
            _audioMixer = _sfxPlayer.outputAudioMixerGroup.audioMixer;
            
            // Any new serialized array needs an entry here; without one, PlayOneShotSfx and
            // PlayLoopSfx return silently for its key.
            _sfxAudioClips = new Dictionary<string, AudioClip[]>
            {
                { Globals.SfxMenuHover, menuHover },
                { Globals.SfxMenuEnter, menuEnter },
                { Globals.SfxMenuExit, menuExit },
                { Globals.SfxMenuToCharacterSelection, menuToCharacterSelection },
                { Globals.SfxMenuToWeaponSelection, menuToWeaponSelection },
                { Globals.SfxMenuToChapterSelection, menuToChapterSelection },
                { Globals.SfxMenuToGamePlay, menuToGamePlay },
                { Globals.SfxMenuSelect, menuSelect },
                { Globals.SfxMenuUnselect, menuUnselect },
                { Globals.SfxMenuDisabled, menuDisabled },

                { Globals.SfxPlayerGetsHitMale, playerGetsHitMale },
                { Globals.SfxPlayerDiesMale, playerDiesMale },
                { Globals.SfxPlayerGetsHitFemale, playerGetsHitFemale },
                { Globals.SfxPlayerDiesFemale, playerDiesFemale },
                { Globals.SfxPlayerLevelUp, playerLevelUp },
                { Globals.SfxPlayerGetExp, playerGetExp },
                { Globals.SfxPlayerGetHealMale, playerGetHealMale },
                { Globals.SfxPlayerGetHealFemale, playerGetHealFemale },
                { Globals.SfxPlayerPickupWood, playerPickupWood },
                { Globals.SfxPlayerPickupIron, playerPickupIron },
                { Globals.SfxPlayerPickupCoin, playerPickupCoin },
                { Globals.SfxPlayerOpenChest, playerOpenChest },
                { Globals.SfxPlayerShieldOn, playerShieldOn },
                { Globals.SfxPlayerShieldGettingHit, playerShieldGettingHit },
                { Globals.SfxPlayerShieldOff, playerShieldOff },
                { Globals.SfxPlayerBoost, playerBoost },
                { Globals.SfxPlayerCannotBoost, playerCannotBoost },

                { Globals.SfxEnemiesGetsHit, enemyGetsHit },
                { Globals.SfxEnemiesDropHealth, enemyDropHealth },
                { Globals.SfxEnemiesRatDies, enemyRatDie },
                { Globals.SfxEnemiesChickenDies, enemyChickenDie },
                { Globals.SfxEnemiesAnthropomorphDies, enemyAnthropomorphDies },
                { Globals.SfxEnemiesGraveDiggerDies, enemyGraveDiggerDies },
                { Globals.SfxEnemiesSkeletonDies, enemySkeletonDies },
                { Globals.SfxEnemiesSkullDies, enemySkullDies },
                { Globals.SfxEnemiesChickenBossDies, enemyChickenBossDie },
                { Globals.SfxAvengerBossGetsHit, enemyAvengerBossGetsHit },
                { Globals.SfxAvengerBossDies, enemyAvengerBossDies },
                { Globals.SfxAvengerBossChargeAttack, enemyAvengerBossChargeAttack },
                { Globals.SfxLichBossGetsHit, enemyLichBossGetsHit },
                { Globals.SfxLichBossDies, enemyLichBossDies },
                { Globals.SfxBossSlamsTheFloor, enemyBossSlamsTheFloor },
                { Globals.SfxMassOfMadnessFarts, enemyMassOfMadnessFarts },
                { Globals.SfxVampireBossSpawnsBats, enemyVampireBossSpawnsBats },
                { Globals.SfxVampireBossShoots, enemyVampireBossShoots },
                { Globals.SfxVampireBossGetsHit, enemyVampireBossGetsHit },
                { Globals.SfxVampireBossDies, enemyVampireBossDies },
                { Globals.SfxVampireBossParades, enemyVampireBossParades },
                { Globals.SfxEnemiesExplosion, enemyExplosion },
                { Globals.SfxEnemiesStartExplodingSequence, enemyStartExplodingSequence },
                { Globals.SfxPuppeteerBossGetsHit, enemyPuppeteerBossGetsHit },
                { Globals.SfxPuppeteerBossDies, enemyPuppeteerBossDies },
                { Globals.SfxPuppeteerBossParades, enemyPuppeteerBossParades },
                { Globals.SfxPuppeteerBossSmallFireball, enemyPuppeteerBossSmallFireball },
                { Globals.SfxPuppeteerBossBigFireball, enemyPuppeteerBossBigFireball },
                { Globals.SfxPuppeteerBossFirebeam, enemyPuppeteerBossFirebeam },
                { Globals.SfxPuppeteerBossShoots, enemyPuppeteerBossShoots },
                { Globals.SfxAntQueenBossPopup, enemyAntQueenBossPopup },
                { Globals.SfxAntQueenBossBlinks, enemyAntQueenBossBlinks },
                { Globals.SfxAntQueenBossShockwave, enemyAntQueenBossShockwave },
                { Globals.SfxAntQueenBossGetsHit, enemyAntQueenBossGetsHit },
                { Globals.SfxAntQueenBossDies, enemyAntQueenBossDies },
                { Globals.SfxAntQueenBossLaysEggs, enemyAntQueenBossLaysEggs },
                { Globals.SfxAntQueenBossToxicGas, enemyAntQueenBossToxicGas },
                { Globals.SfxMassOfMadnessDash, enemyMassOfMadnessDash },
                { Globals.SfxMassOfMadnessFinishDashing, enemyMassOfMadnessFinishDashing },
                { Globals.SfxMassOfMadnessTentacle, enemyMassOfMadnessTentacle },
                { Globals.SfxMassOfMadnessTentacleBursts, enemyMassOfMadnessTentacleBurst },
                { Globals.SfxMassOfMadnessVanishes, enemyMassOfMadnessVanishes },
                { Globals.SfxMassOfMadnessGetsHit, enemyMassOfMadnessGetsHit },
                { Globals.SfxMassOfMadnessDies, enemyMassOfMadnessDies },

                { Globals.SfxPlayerShootsBow, playerShootsBow },
                { Globals.SfxPlayerShootsWand, playerShootsWand },
                { Globals.SfxPlayerShootsShield, playerShootsShield },
                { Globals.SfxPlayerShootsKnife, playerShootsKnife },
                { Globals.SfxPlayerIceBlast, playerIceBlast },
                { Globals.SfxPlayerFireRun, playerFireRun },
                { Globals.SfxPlayerFireMagic, playerFireMagic },
                { Globals.SfxPlayerWindMagic, playerWindMagic },
                { Globals.SfxPlayerWindSpinMagic, playerWindSpinMagic },
                { Globals.SfxPlayerThunderMagic, playerThunderMagic },
                { Globals.SfxPlayerTornadoMagic, playerTornadoMagic },
                { Globals.SfxPlayerThrowMagic, playerThrowMagic },
                { Globals.SfxPlayerPuddleMagic, playerPuddleMagic },
                { Globals.SfxPlayerGravityField, playerGravityField },
                { Globals.SfxPlayerAlchemist, playerAlchemist },
                { Globals.SfxPlayerFrontSlash, playerFrontSlash },
                { Globals.SfxPlayerSpirit, playerSpirit },
                { Globals.SfxPlayerLifeSeed, playerLifeSeed },
                { Globals.SfxPlayerMissile, playerMissile },
                { Globals.SfxPlayerManaOrbExplosion, playerManaOrbExplosion },
                { Globals.SfxPlayerStoneGaze, playerStoneGaze },
                { Globals.SfxPlayerDarkVeilOn, playerDarkVeilOn },
                { Globals.SfxPlayerDarkVeilGettingHit, playerDarkVeilGettingHit },
                { Globals.SfxPlayerDarkVeilOff, playerDarkVeilOff },
                { Globals.SfxPlayerGarlicOn, playerGarlicOn },
                { Globals.SfxPlayerGarlicGettingHit, playerGarlicGettingHit },
                { Globals.SfxPlayerLightningField, playerLightningField },
                { Globals.SfxPlayerStarfall, playerStarfall },
                { Globals.SfxPlayerMetalBladeAppears, playerMetalBladeAppears },
                { Globals.SfxPlayerSummonMelee, playerSummonMelee },
                { Globals.SfxPlayerWispIn, playerWispIn },
                { Globals.SfxPlayerWispOut, playerWispOut },
                { Globals.SfxPlayerGroundShaking, playerGroundShaking },
                { Globals.SfxPlayerAbsoluteZero, playerAbsoluteZero },
                { Globals.SfxPlayerMagic, playerMagicList },
                
                {Globals.SfxGame54321, game54321},
                {Globals.SfxGameBossIncoming, gameBossIncoming}
            };
        }

        /// <summary>
        /// Maps a normal enemy type to its death key and routes it through the AudioController
        /// singleton rather than calling PlayOneShotSfx here directly, with targetParent passed on
        /// unchanged. A type not covered by the switch only logs an error, with this component as
        /// context, and plays nothing. Adding a type means adding a case here as well as a key and
        /// an array in the table.
        /// </summary>
        public void PlayOneShotDeadSfx(EnemiesSystem.NormalEnemyType normalEnemyType, Transform targetParent)
        {
            switch (normalEnemyType)
            {
                case EnemiesSystem.NormalEnemyType.Skull:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesSkullDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.Rat:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesRatDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.Chicken:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesChickenDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.ChickenBoss:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesChickenBossDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.Anthropomorph:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesAnthropomorphDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.GraveDigger:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesGraveDiggerDies, targetParent);
                    return;
                }
                case EnemiesSystem.NormalEnemyType.Skeleton:
                {
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesSkeletonDies, targetParent);
                    return;
                }
                default:
                {
                    Debug.LogError("PLEASE ADD " + normalEnemyType + " TO LIST FIRST, IN SFXController.", this); break;
                }
            }
        }

        /// <summary>
        /// Plays one random variant once. A missing key, a null array or an empty array returns
        /// silently, with no log. Without a target the clip plays on the shared source; with a
        /// target it plays in 3D from a pooled source placed at the target's position.
        /// </summary>
        public void PlayOneShotSfx(string sfxName, Transform targetParent)
        {
            /*
             * Key will be checked in here.
             * If there is no key, there is noting to do. Just exit.
             */
            if (!_sfxAudioClips.ContainsKey(sfxName))
            {
                return;
            }
            
            /*
             * If we have a key, then I will check the length of the array.
             * If there is no clips in the array, then nothing to do.
             */
            if(_sfxAudioClips[sfxName] == null || _sfxAudioClips[sfxName].Length == 0)
            {
                return;
            }

            /*
             * Now, I have a key. I have a array.
             * Then I'll play the sfx.
             */
            var sfxClips = _sfxAudioClips[sfxName];
            // Defaulting to the first variant lets the one-clip case skip the random call.
            var randomClip = sfxClips[0];

            // If there are only one element, I don't need to perform getting random.
            if (_sfxAudioClips[sfxName].Length > 1)
            {
                // The integer overload of Random.Range excludes its upper bound: with 3 variants
                // it returns 0, 1 or 2, so the index always stays in range.
                var randInt = Random.Range(0, sfxClips.Length);
                randomClip = sfxClips[randInt];
            }

            /*
             * Now I have clip to play.
             * I'll play the clip from a targetSfxPlayer.
             */
             
             /*
              * We have a target sfx player here.
              * We want to play one shot audio.
              */
            if (targetParent != null)
            {
                // Taken from the same pool that loops use, keyed by the prefab's name.
                var newOneShotSfx = MasterObjectPooler.Instance.GetObject(sfxLoopingSource.name).GetComponent<AudioSource>();
                // Parented to this controller, not to the target, so the sound stays where the
                // target was when it started and does not follow it; destroying the target
                // mid-clip does not take the pooled object with it.
                newOneShotSfx.transform.SetParent(transform);
                
                newOneShotSfx.gameObject.name = sfxName;
                newOneShotSfx.outputAudioMixerGroup = _sfxPlayer.outputAudioMixerGroup;
                newOneShotSfx.transform.position = targetParent.transform.position;
                newOneShotSfx.loop = false;
                // Volume and mute are copied once here, so a later ToggleMute does not reach a
                // clip that is already playing; mixer-level changes still apply through the group
                // set above.
                newOneShotSfx.volume = _sfxPlayer.volume;
                newOneShotSfx.mute = _sfxPlayer.mute;
                newOneShotSfx.clip = randomClip;
                // A blend of 1 makes the source fully 3D, so distance from the listener attenuates
                // it beyond the copied minDistance.
                newOneShotSfx.spatialBlend = 1f;
                newOneShotSfx.minDistance = _sfxPlayer.minDistance;
                newOneShotSfx.Play();

                // Returns the source to the pool after the clip's length in seconds; for example,
                // a 1.5 s clip is released 1.5 s after Play. One-shots are never added to
                // _allPlayingSfx, so neither stop method can cut them short.
                LeanTween.delayedCall(newOneShotSfx.clip.length, () => { newOneShotSfx.gameObject.GetComponent<PoolableMonoBehaviour>().Release(); });
                
                return;
            }
            
            // PlayOneShot lets several target-less sounds overlap on the single shared source,
            // using that source's own spatial settings.
            _sfxPlayer.PlayOneShot(randomClip);
        }

        /// <summary>
        /// Starts a looping random variant attached to targetParent and returns its GameObject as
        /// the handle for StopLoopSfx, or null when the key is missing or has no variants.
        /// targetParent is dereferenced, so it must not be null. The loop runs until one of the
        /// stop methods releases it.
        /// </summary>
        public GameObject PlayLoopSfx(string sfxName, bool isAffectByDistance, Transform targetParent)
        {
            /*
             * Key will be checked in here.
             * If there is no key, there is noting to do. Just exit.
             */
            if (!_sfxAudioClips.ContainsKey(sfxName))
            {
                return null;
            }
            
            /*
             * If we have a key, then I will check the length of the array.
             * If there is no clips in the array, then nothing to do.
             */
            if(_sfxAudioClips[sfxName] == null || _sfxAudioClips[sfxName].Length == 0)
            {
                return null;
            }

            /*
             * Now, I have a key. I have a array.
             * Then I'll play the sfx.
             */
            var sfxClips = _sfxAudioClips[sfxName];
            var randomClip = sfxClips[0];

            // If there are only one element, I don't need to perform getting random.
            if (_sfxAudioClips[sfxName].Length > 1)
            {
                var randInt = Random.Range(0, sfxClips.Length);
                randomClip = sfxClips[randInt];
            }

            var newLoopSfx = MasterObjectPooler.Instance.GetObject(sfxLoopingSource.name).GetComponent<AudioSource>();
            newLoopSfx.gameObject.name = sfxName;
            newLoopSfx.outputAudioMixerGroup = _sfxPlayer.outputAudioMixerGroup;
            // Parented to the target with no local offset, so the loop moves with the target.
            newLoopSfx.transform.SetParent(targetParent.transform);
            newLoopSfx.transform.localPosition = Vector3.zero;
            newLoopSfx.loop = true;
            newLoopSfx.volume = _sfxPlayer.volume;
            newLoopSfx.mute = _sfxPlayer.mute;
            newLoopSfx.clip = randomClip;
            // When isAffectByDistance is false the blend is 0, a 2D sound heard at the same level
            // wherever the listener is; when it is true the blend is 1, giving full 3D falloff.
            newLoopSfx.spatialBlend = isAffectByDistance ? 1f : 0f;
            newLoopSfx.minDistance = _sfxPlayer.minDistance;
            newLoopSfx.Play();
            
            // Registering the loop under its own GameObject is what lets the stop methods find it;
            // Dictionary.Add throws if that GameObject is already registered.
            _allPlayingSfx.Add(newLoopSfx.gameObject, newLoopSfx);
            
            return newLoopSfx.gameObject;
        }

        /// <summary>
        /// Stops a loop by the handle that PlayLoopSfx returned. Unknown handles, including ones
        /// already stopped, do nothing. A null handle, which PlayLoopSfx returns when nothing
        /// played, makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public void StopLoopSfx(GameObject sfxInstance)
        {
            if (!_allPlayingSfx.ContainsKey(sfxInstance))
            {
                // There are no sfx playing currently. Nothing to do.
                return;
            }
            
            // The steps run in order: stop, clear the clip, hand the source back to the pool, then
            // forget the handle so a second stop call does nothing.
            _allPlayingSfx[sfxInstance].Stop();
            _allPlayingSfx[sfxInstance].clip = null;
            _allPlayingSfx[sfxInstance].GetComponent<PoolableMonoBehaviour>().Release();
            _allPlayingSfx.Remove(sfxInstance);
        }

        public void StopAllLoopSfx()
        {
            // Walks by index from the end, because removing entries inside a foreach over the
            // dictionary would throw. ElementAt walks the dictionary again on every step, so the
            // cost grows with the square of the number of live loops.
            for (var i = _allPlayingSfx.Count - 1; i >= 0; i--)
            {
                var playingSfx = _allPlayingSfx.ElementAt(i);
                
                playingSfx.Value.Stop();
                playingSfx.Value.clip = null;
                playingSfx.Value.GetComponent<PoolableMonoBehaviour>().Release();
                _allPlayingSfx.Remove(playingSfx.Key);
            }
        }
        
        /// <summary>
        /// Live loops keyed by their GameObject handle. Only PlayLoopSfx adds to it and only the
        /// two stop methods remove from it. It is initialized at construction, so it exists before
        /// Awake.
        /// </summary>
        private Dictionary<GameObject, AudioSource> _allPlayingSfx = new Dictionary<GameObject, AudioSource>();
        
        #region Settings & PlayerPref
        
        /// <summary>
        /// Returns the shared source's own volume, which is the value copied onto pooled sources;
        /// it is not the mixer parameter that SetSfxVolume writes.
        /// </summary>
        public float GetSfxVolume() => _sfxPlayer.volume;
        public void SetSfxVolume(float volume)
        {
            // Converts a linear level to decibels: 1 gives 0 dB, 0.5 about −6 dB, and 0.1 gives
            // −20 dB. A volume of 0 gives negative infinity and a negative volume gives NaN, and
            // both are passed to the mixer as they are.
            _audioMixer.SetFloat(_mixerLabel, Mathf.Log10(volume) * 20f); 
        }
        
        #endregion

        /// <summary>
        /// Flips mute only on the shared source. New pooled sources copy the value when they start,
        /// while sources already playing keep the value they had.
        /// </summary>
        public void ToggleMute()
        {
            _sfxPlayer.mute = !_sfxPlayer.mute;
        }
    }
}
