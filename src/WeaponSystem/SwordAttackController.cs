/*
 * Player sword skill. Static swords hover on a reference object that follows the player through a
 * ParentConstraint. On each cast made off cooldown, every ready sword within reach of an enemy is
 * hidden and replaced by a flying SwordMoveController aimed at that enemy. Each sword cycles
 * through Prepare, Ready, InUse and Back, with the state kept in a shared SwordAttackStruct. A
 * flying sword calls back here on arrival and restores an in-use entry, which returns to Ready
 * after the prepare animation. Losing the player clears all swords.
 */
using System.Collections.Generic;
using CombatSystem;
using MapSystem;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;
using SkillSystem;
using PlayerSystem;
using AudioSystem;

namespace WeaponSystem
{
    public class SwordAttackController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private GameObject swordStaticPrefab;
        [SerializeField] private GameObject swingPrefab;
        /// <summary>
        /// swordDistanceX bounds the random horizontal offset, and swordDistanceXMin is a dead zone
        /// around zero. The Y pair bounds the vertical offset. Only X is later divided by 10.
        /// </summary>
        [SerializeField] private float swordDistanceX, swordDistanceXMin, swordDistanceYMin, swordDistanceYMax;
        [SerializeField] private float swordRotationDuration;
        [SerializeField] private float swordMoveDuration;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private bool _isUpdating;
        private RefStruct _refStruct;
        /// <summary>
        /// Holds one entry per static sword under the reference object, in creation order.
        /// </summary>
        private List<SwordAttackStruct> _swordAttackStructList = new();
        private List<SwordMoveController> _currentSwordMoveControllerList = new();
        /// <summary>
        /// Maps each static sword to its local-move tween id, which is -1 until its first move
        /// starts.
        /// </summary>
        private Dictionary<GameObject, int> _moveLeanTweenList = new();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            // A null attribute marks first use, including after ResetVariable. On first use the
            // Globals.DelaySkillWorking delay starts instead of allowing an immediate cast.
            var isInitialize = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isInitialize)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
            // Only a count mismatch triggers an update, and HandleRefCount can only add swords,
            // never remove extra ones.
            if (_refStruct.refGameObject.transform.childCount != skillAttribute.MainAttribute.Amount)
                UpdateSwordRef();
        }
        private void UpdateSwordRef()
        {
            // Blocks re-entry while swords are being added.
            if (_isUpdating)
                return;
            _isUpdating = true;
            HandleRefCount();
            _isUpdating = false;
        }

        public void Update()
        {
            if (CombatHelper.GetIsHavePlayer())
            {
                ParentConstraint freezeParentConstraint = _refStruct.parentConstraint;
                // When the constraint has no source, the player's transform is added at full
                // weight so the reference object follows the player again, for example after
                // ResetVariable removed its source.
                if (freezeParentConstraint.sourceCount < 1)
                {
                    freezeParentConstraint.AddSource(new ConstraintSource { sourceTransform = ConstantData.player.transform, weight = 1.0f });
                }
                return;
            }
            ClearSword();
        }

        private void HandleRefCount()
        {
            // Adds one static sword per call and recurses until the child count reaches Amount.
            // With Amount 3 and one existing child, two calls each add one sword.
            if (_refStruct.refGameObject.transform.childCount < _skillAttribute.MainAttribute.Amount)
            {
                var swordStaticNewObject = MasterObjectPoolerHelper.GetNewObject(swordStaticPrefab.name, _refStruct.refGameObject.transform.position);
                swordStaticNewObject.name = $"SwordPositionRef{_refStruct.refGameObject.transform.childCount}";
                swordStaticNewObject.transform.SetParent(_refStruct.refGameObject.transform);
                _swordAttackStructList.Add(new SwordAttackStruct
                {
                    SwordStaticGameObject = swordStaticNewObject,
                    CurrentSwordState = SwordState.Prepare
                });
                // The -1 is a placeholder; UpdateRefPosition replaces it right after.
                _moveLeanTweenList.Add(swordStaticNewObject, -1);
                UpdateRefPosition(swordStaticNewObject);
            }
            if (_refStruct.refGameObject.transform.childCount < _skillAttribute.MainAttribute.Amount)
                HandleRefCount();
        }

        public void UpdateRefPosition(GameObject targetRef)
        {
            var targetGameObject = targetRef;
            // Example with swordDistanceX 10 and swordDistanceXMin 3: a roll of 1.5 falls in the
            // dead zone, is non-negative, becomes 10 and then 1 after the division. A roll of -7
            // stays as it is and becomes -0.7.
            var randomVector = new Vector2(Random.Range(-swordDistanceX, swordDistanceX + 1), Random.Range(swordDistanceYMin, swordDistanceYMax));
            // A value inside the dead zone moves to an edge of the full range: negative values go
            // to -swordDistanceX, while zero and positive values go to +swordDistanceX.
            if (randomVector.x > -swordDistanceXMin && randomVector.x < swordDistanceXMin)
            {
                if (randomVector.x + swordDistanceXMin < swordDistanceXMin - randomVector.x)
                    randomVector.x = -swordDistanceX;
                else
                    randomVector.x = swordDistanceX;
            }
            randomVector.x /= 10;
            targetGameObject.transform.localPosition = Vector3.zero;
            _moveLeanTweenList[targetRef] = LeanTween.moveLocal(targetRef, randomVector, 0.4f).id;
            targetGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            // Promotes every sword still in Prepare, not only the one moved here, and leaves Back
            // entries to their own delayed callback. The list holds class references, so changing
            // an element of the copy changes the shared entry.
            var listStructCopy = new List<SwordAttackStruct>(_swordAttackStructList);
            foreach (var swordAttackStruct in listStructCopy)
            {
                if (swordAttackStruct.CurrentSwordState == SwordState.Prepare)
                    swordAttackStruct.CurrentSwordState = SwordState.Ready;
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        private void StartCooldown(float duration = -1)
        {
            // The bonus is a fraction of the base: a 2 s cooldown with a 0.25 bonus gives 1.5 s.
            // The default of -1 keeps this computed value; any other duration replaces it.
            var cooldown = _skillAttribute.MainAttribute.Cooldown -
                           _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) cooldown = duration;
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldown, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        private void HandleSkill()
        {
            var readySwordCount = 0;
            var isAttacking = false;
            GameObject targetSword = null;
            var listStructCopy = new List<SwordAttackStruct>(_swordAttackStructList);
            foreach (var swordAttackStruct in listStructCopy)
            {
                if (swordAttackStruct.CurrentSwordState == SwordState.Ready)
                    readySwordCount += 1;
            }
            // Asks for as many enemies as there are ready swords. One sword is then sent at each
            // enemy within visionRadius of the player.
            var nearestEnemyVector2Array = CombatHelper.GetMultipleNearestEnemyVector2(readySwordCount);
            for (var index = 0; index < nearestEnemyVector2Array.Count; index++)
            {
                if (Vector2.Distance(nearestEnemyVector2Array[index], CombatHelper.GetPlayerPositionVector2()) <=
                    ConstantData.visionRadius)
                {
                    isAttacking = true;
                    // Takes the first Ready entry in list order. The InUse mark set below stops
                    // the next enemy from picking the same sword.
                    var findSwordAttackRef = _swordAttackStructList[0];
                    foreach (var swordAttackStruct in listStructCopy)
                    {
                        if (swordAttackStruct.CurrentSwordState == SwordState.Ready)
                        {
                            findSwordAttackRef = swordAttackStruct;
                            break;
                        }
                    }
                    findSwordAttackRef.SwordStaticGameObject.SetActive(false);
                    findSwordAttackRef.CurrentSwordState = SwordState.InUse;
                    // The flying sword spawns where the static one stood, and the static one stays
                    // hidden while it flies.
                    var hitBulletController = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, findSwordAttackRef.SwordStaticGameObject.transform.position);
                    var swordMoveController = hitBulletController.GetComponent<SwordMoveController>();
                    targetSword = hitBulletController;
                    swordMoveController.Setup(nearestEnemyVector2Array[index],
                        swordRotationDuration, swordMoveDuration, this);
                    _currentSwordMoveControllerList.Add(swordMoveController);
                }
            }
            // The sound is delayed by the move time plus 0.3 s and plays at the last sword
            // launched in this cast.
            if (isAttacking)
                LeanTween.delayedCall(swordMoveDuration + 0.3f,
                    () =>
                    {
                        AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerShootsBow,
                            targetSword.transform);
                    });
        }

        public void HandleAssignSwordBack(SwordMoveController swordMoveController)
        {
            // Pairs the returning sword with the first InUse entry in list order, not with the
            // entry it was launched from. That entry is marked Back and handed to the flying sword
            // to restore.
            var listCopy = new List<SwordAttackStruct>(_swordAttackStructList);
            foreach (var swordAttackStruct in listCopy)
            {
                if (swordAttackStruct.CurrentSwordState != SwordState.InUse) continue;
                swordAttackStruct.CurrentSwordState = SwordState.Back;
                swordMoveController.HandleBack(swordAttackStruct);
                break;
            }
        }

        public void OnArriveAtTarget(Vector2 targetPosition)
        {
            var newDamageEffect = MasterObjectPooler.Instance.GetObject(swingPrefab.name);
            newDamageEffect.transform.position = targetPosition;
            // The swing effect reports its hits back to this object as its owner.
            newDamageEffect.GetComponent<DamageEffectController>().Setup(this, 0, true);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // The given damageIndex is not passed on; index 0 is always used.
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void RemoveSwordMoveFromList(SwordMoveController swordMoveController)
        {
            if (_currentSwordMoveControllerList.Contains(swordMoveController))
                _currentSwordMoveControllerList.Remove(swordMoveController);
        }

        private void ClearSword()
        {
            // Static swords are set back to Prepare, marked with dust and released to the pool,
            // and then the list is replaced. A flying sword removes itself from its list when
            // disabled, which is why the loops run over copies.
            var allSwordAttackCopy = new List<SwordAttackStruct>(_swordAttackStructList);
            foreach (var swordAttackStruct in allSwordAttackCopy)
            {
                swordAttackStruct.CurrentSwordState = SwordState.Prepare;
                MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.Dust, swordAttackStruct.SwordStaticGameObject.transform.position);
                swordAttackStruct.SwordStaticGameObject.GetComponent<PoolableMonoBehaviour>().Release();
            }
            _swordAttackStructList = new();
            var allSwordMoveControllerCopy = new List<SwordMoveController>(_currentSwordMoveControllerList);
            foreach (var swordMoveController in allSwordMoveControllerCopy)
            {
                if (!swordMoveController.gameObject.activeSelf) return;
                MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.Dust, swordMoveController.transform.position);
                swordMoveController.Release();
            }
            _currentSwordMoveControllerList = new();
            foreach (var leanTweenTarget in _moveLeanTweenList)
                LeanTweenHelper.CheckAndCancelLeanTween(leanTweenTarget.Value);
            _moveLeanTweenList = new();
        }
        
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            ClearSword();
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }

    /// <summary>
    /// This is a class rather than a struct, so the list copies and SwordMoveController all share
    /// and change the same entry.
    /// </summary>
    [System.Serializable] public class SwordAttackStruct
    {
        public GameObject SwordStaticGameObject;
        public SwordState CurrentSwordState;
    }
}
