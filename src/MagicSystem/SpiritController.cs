/*
 * Keeps a ring of pooled summons parented to a reference object that a parent constraint ties to
 * the player. On each cast, every summon pushes out spikes that grow and shrink before going back
 * to the pool. UpdateSkillAttribute adds both constraint sources, stores the attribute and
 * rebuilds the summons when their count differs from Amount. ExecuteSkill then runs HandleSkill as
 * a coroutine, which also shows a level-dependent particle on a second reference object. Live
 * spikes, their scale tween ids and the particle are tracked in fields, so ResetVariable can
 * cancel and release them all.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class SpiritController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] GameObject skillPrefab;
        [SerializeField] GameObject[] particlePrefabs;
        [SerializeField] float startDistance;
        [SerializeField] float startAngle;
        /// <summary>
        /// Number of summons SpawnSummons places. It is a float, so the loop runs once for each
        /// whole index below it.
        /// </summary>
        [SerializeField] float summonCount;
        [SerializeField] GameObject spawnObjectPrefab;
        [SerializeField] float spawnObjectStartDistance;
        /// <summary>
        /// Spikes per summon per round; the spike at index 1 points along the summon's own angle.
        /// </summary>
        [SerializeField] float spawnObjectSummonCount;
        [SerializeField] float spawnObjectAngle;
        [SerializeField] float delayBetweenRound;
        [SerializeField] float maxSize;
        [SerializeField] float changeSizeDuration;
        
        /// <summary>
        /// Summons currently taken from the pool; SpawnSummons fills it and only ClearSummons
        /// empties it.
        /// </summary>
        List<PoolableMonoBehaviour> _currentSummonList = new();
        /// <summary>
        /// Spikes whose grow-and-shrink tween has not finished; each one removes itself when its
        /// second tween completes.
        /// </summary>
        List<PoolableMonoBehaviour> _spikeList = new();
        /// <summary>
        /// Ids of scale tweens in flight, in start order, so ResetVariable can cancel any that are
        /// still running.
        /// </summary>
        Queue<int> _changeSizeLeanTweenId = new();
        EffectOnCollideController _effectOnCollideController;
        SkillAttribute _skillAttribute;
        /* COOLDOWN VARIABLE */
        int _cooldownLeanTweenId;
        bool _isOnCooldown;
        /* PARENT CONSTRAINT VARIABLE */
        RefStruct _refStruct;
        /// <summary>
        /// A second, separate reference object, used only as the parent of the cast particle.
        /// </summary>
        RefStruct _particleRefStruct;
        /* PARTICLE VARIABLE */
        PoolableMonoBehaviour _currentParticle;
        Coroutine _coroutine;
        
        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
            _particleRefStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            ParentConstraintHelper.HandleAddSource(_particleRefStruct.parentConstraint);

            
            var oldSkillAttribute = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (oldSkillAttribute)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }

            // A rebuild releases every current summon and spawns summonCount new ones. It runs
            // whenever the list size is not Amount.
            if (_currentSummonList.Count != _skillAttribute.MainAttribute.Amount)
            {
                UpdateSummon();
            }
        }

        void UpdateSummon()
        {
            ClearSummons();
            SpawnSummons();
        }
        
        void ClearSummons()
        {
            // Returns each summon to the pool before the list is cleared, so no active summon is
            // left without a reference here.
            foreach (var poolableMonoBehaviour in _currentSummonList)
            {
                poolableMonoBehaviour.Release();
            }
            _currentSummonList.Clear();
        }

        void SpawnSummons()
        {
            // angle between summons
            float anglePerRound = 360f / summonCount;
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            // summonCount 3 gives summons 120 degrees apart, starting at startAngle.
            for (int roundIndex = 0; roundIndex < summonCount; roundIndex++)
            {
                var newMagic = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, playerPosition);
                // Parenting to the reference object makes the summons follow it. The local
                // position is reset so each summon starts at the centre before startDistance
                // pushes it out along its rotated up axis.
                newMagic.transform.SetParent(_refStruct.refGameObject.transform);
                newMagic.transform.localPosition = new Vector3(0, 0, 0);
                newMagic.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, startAngle + (roundIndex * anglePerRound)));
                newMagic.transform.position += newMagic.transform.up * startDistance;
                _currentSummonList.Add(newMagic.GetComponent<PoolableMonoBehaviour>());
            }
        }
        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            // A cast while the previous run is still going stops that run and releases its
            // particle. Spikes already spawned keep their own tweens and release themselves.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                if (_currentParticle != null) _currentParticle.Release();
            }
            _coroutine = StartCoroutine(HandleSkill());
        }

        void StartCooldown(float duration = -1)
        {
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        IEnumerator HandleSkill()
        {
            // The skill level picks the particle prefab, so particlePrefabs needs an entry for
            // every level the player can reach.
            var currentLevel = (int)ConstantData.OwnSkillLevels[(int)SkillTypeEnum.Spirit];
            
            _currentParticle = MasterObjectPooler.Instance.GetObject(particlePrefabs[currentLevel].name, Vector2.zero).GetComponent<PoolableMonoBehaviour>();
            _currentParticle.transform.SetParent(_particleRefStruct.refGameObject.transform);
            // Levels 5, 7 and 8 centre the particle on its reference object; every other level
            // offsets it by (-0.75, 0.75).
            if (currentLevel == 8 || currentLevel == 7 || currentLevel == 5)
            {
                _currentParticle.transform.localPosition = new Vector2(0, 0);
            }
            else
            {
                _currentParticle.transform.localPosition = new Vector2(-0.75f, 0.75f);
            }
            
            // do the spell for however many rounds
            for (int roundIndex = 0; roundIndex < _skillAttribute.MainAttribute.Amount; roundIndex++)
            {
                // spawn magics on each summoned object
                foreach (var poolableMonoBehaviour in _currentSummonList)
                {
                    for (int summonIndex = 0; summonIndex < spawnObjectSummonCount; summonIndex++)
                    {
                        var newMagic = MasterObjectPooler.Instance.GetObject(spawnObjectPrefab.name, poolableMonoBehaviour.transform.position);
                        newMagic.transform.SetParent(poolableMonoBehaviour.transform);
                        newMagic.transform.localPosition = new Vector3(0, 0, 0);
                        // Adds (summonIndex - 1) * spawnObjectAngle to the summon's own z angle.
                        // With 3 spikes and spawnObjectAngle 20, the offsets are -20, 0 and +20
                        // degrees.
                        newMagic.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, poolableMonoBehaviour.transform.rotation.eulerAngles.z + ((summonIndex - 1) * spawnObjectAngle)));
                        newMagic.transform.position += newMagic.transform.up * spawnObjectStartDistance;
                        // update size
                        newMagic.transform.localScale *= _skillAttribute.MainAttribute.Size;
                        _spikeList.Add(newMagic.GetComponent<PoolableMonoBehaviour>());
                        var currentController = newMagic.GetComponent<DamageEffectController>();
                        currentController.Setup(this);
                        // Grows the spike's y scale to maxSize times Size over changeSizeDuration.
                        // A chained tween then shrinks it back to Size over the same time and
                        // releases it. Each completion dequeues the oldest id and enqueues the
                        // next tween's id; because all tweens share one duration and start in
                        // order, the oldest id belongs to the tween that just ended.
                        _changeSizeLeanTweenId.Enqueue(LeanTween.scaleY(newMagic, maxSize * _skillAttribute.MainAttribute.Size, changeSizeDuration)
                            .setOnComplete(()=>
                            {
                                _changeSizeLeanTweenId.Dequeue();
                                _changeSizeLeanTweenId.Enqueue(LeanTween.scaleY(newMagic, 1 * _skillAttribute.MainAttribute.Size,
                                    changeSizeDuration).setOnComplete(()=>
                                {
                                    _changeSizeLeanTweenId.Dequeue();
                                    // Drops the spike from _spikeList before release, so
                                    // ResetVariable does not release it a second time.
                                    _spikeList.Remove(currentController.gameObject.GetComponent<PoolableMonoBehaviour>());
                                    currentController.Release();
                                }).id);
                            }).id);
                    }
                    
                }
                // play sfx
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerSpirit, ConstantData.player.transform);
                // delay between rounds
                yield return new WaitForSeconds(changeSizeDuration * 2 + delayBetweenRound);
            }

            // Reached after each round has waited changeSizeDuration * 2 + delayBetweenRound (0.5
            // and 0.3 give 1.3 seconds), which lets that round's spikes finish growing and
            // shrinking before the next round. The particle is then released and both handles are
            // cleared, so a later ExecuteSkill does not release the particle again.
            _currentParticle.GetComponent<PoolableMonoBehaviour>().Release();
            _currentParticle = null;
            _coroutine = null;
        }
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            ParentConstraintHelper.HandleRemoveSource(_particleRefStruct.parentConstraint);

            // The coroutine is stopped before anything it uses is released or cleared.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            // Cancels every tween still queued, so no completion callback runs after the spikes
            // below are released and the lists are cleared.
            foreach (int id in _changeSizeLeanTweenId)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(id);
            }
            // release particle
            if (_currentParticle != null)
                _currentParticle.Release();
            
            // clear list
            foreach (var poolableMonoBehaviour in _spikeList)
            {
                poolableMonoBehaviour.Release();
            }
            _spikeList.Clear();
            _changeSizeLeanTweenId.Clear();
            // Summon
            ClearSummons();
            
            // Clearing the attribute makes the next UpdateSkillAttribute arm the start-up cooldown
            // again.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
