/*
 * Drives a pooled damage area through start, stay and end phases timed by LeanTween delayed calls,
 * then returns it to the pool. Hits are gated by a trigger lock: while locked, tagged targets that
 * enter are queued and removed again if they leave. Unlocking at the stay phase hits every queued
 * target at once. Each hit goes to the IBulletOwner given in Setup with the stored damage index;
 * when there is no owner, it applies the flat damage set by SetupWithDamage. Child colliders
 * report their triggers here, so one area can span several shapes.
 */
using System.Collections.Generic;
using CombatSystem;
using EnemiesSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace SkillSystem
{
    public class DamageEffectController : PoolableMonoBehaviour, IParentCollider
    {
        [SerializeField]
        private float startDuration;
        [SerializeField]
        private float stayDuration;
        [SerializeField]
        private float endDuration;
        [SerializeField]
        private EntityType targetEntity;
        [SerializeField]
        private AnimationClip startAnimationClip;
        [SerializeField]
        private AnimationClip stayAnimationClip;
        [SerializeField]
        private AnimationClip endAnimationClip;
        [SerializeField]
        private bool isLoopAnimation;
        [SerializeField]
        private bool isDoDamageDuringEndAnimation = true;
        [SerializeField]
        private SpriteRenderer _slicedSpriteRenderer;

        private IBulletOwner _bulletOwner;
        private Vector3 _defaultTransformSize;
        private Vector2 _defaultSpriteRendererSizeVector2;
        private Animator _animator;
        private bool _isLockTrigger;
        private float _currentStartDuration;
        private float _currentStayDuration;
        private float _currentEndDuration;
        private int _startAnimationLeanTweenId;
        private int _stayAnimationLeanTweenId;
        private int _endAnimationLeanTweenId;
        private int _damageIndex;
        private float _currentDamage;
        
        /// <summary>
        /// Targets touched while the trigger is locked. Each appears once, and the list is flushed
        /// on unlock.
        /// </summary>
        private List<GameObject> _enemyHitQue = new List<GameObject>();
        private ChildColliderController[] _childColliderControllerList;
        private int _changeAlphaLeanTweenId;
        private SpriteRenderer[] _spriteRendererList;
        private float _defaultAlpha;
        private int _stayLeanTweenId;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            // Child colliders forward their trigger events to this object through IParentCollider.
            _childColliderControllerList = GetComponentsInChildren<ChildColliderController>();

            foreach (var childColliderController in _childColliderControllerList)
            {
                childColliderController.Setup(this);
            }
            
            // Each phase length starts from its clip length and is replaced by the inspector value
            // when that is non-zero. A 0.5 s clip with stayDuration 2 lasts 2 s; with stayDuration
            // 0 it lasts 0.5 s.
            if (startAnimationClip != null)
            {
                _currentStartDuration = startAnimationClip.length;
            }

            if (startDuration != 0)
            {
                _currentStartDuration = startDuration;
            }

            if (stayAnimationClip != null)
            {
                _currentStayDuration = stayAnimationClip.length;
            }

            if (stayDuration != 0)
            {
                _currentStayDuration = stayDuration;
            }

            if (endAnimationClip != null)
            {
                _currentEndDuration = endAnimationClip.length;
            }

            if (endDuration != 0)
            {
                _currentEndDuration = endDuration;
            }

            // The animator stays off until a phase plays a clip.
            if (_animator != null)
            {
                _animator.enabled = false;
            }

            // Default sizes are captured once so OnDisable can undo any scale or sliced-size
            // changes made by users of the pooled object.
            _defaultTransformSize = transform.localScale;
            _spriteRendererList = GetComponentsInChildren<SpriteRenderer>();

            if (_spriteRendererList.Length > 0)
            {
                // Only the first renderer's alpha is recorded; OnDisable later restores it to
                // every renderer.
                _defaultAlpha = _spriteRendererList[0].color.a;
            }

            if (_slicedSpriteRenderer == null)
            {
                return;
            }

            _defaultSpriteRendererSizeVector2 = new Vector2(_slicedSpriteRenderer.size.x, _slicedSpriteRenderer.size.y);
        }

        private void OnEnable()
        {
            // Each reuse starts without an owner and with the trigger locked, so contacts before
            // the stay phase are only queued.
            _bulletOwner = null;
            _isLockTrigger = true;
            _enemyHitQue.Clear();
        }

        /// <summary>
        /// With isRequiredPlayOnStart false, the area is registered but no phase starts. The caller
        /// later drives it through OnStayAnimation or OnEndAnimation, and until then contacts stay
        /// queued.
        /// </summary>
        public void Setup(IBulletOwner bulletOwner, int damageIndex = 0, bool isRequiredPlayOnStart = true)
        {
            _bulletOwner = bulletOwner;
            _damageIndex = damageIndex;
            FactoryController.instance.AddBulletToList(this);

            if (isRequiredPlayOnStart == false)
            {
                return;
            }

            OnStartAnimation();
        }

        public void SetStayDuration(float value)
        {
            _currentStayDuration = value;
        }

        public void StartChangeAlpha(float startAlpha, float targetAlpha, float duration)
        {
            // Any running fade is cancelled first so two tweens never set the alpha at once.
            LeanTweenHelper.CheckAndCancelLeanTween(_changeAlphaLeanTweenId);
            _changeAlphaLeanTweenId = LeanTween.value(startAlpha, targetAlpha, duration).setOnUpdate(ChangeAlpha).id;
        } 

        public void ChangeAlpha(float alpha)
        {
            foreach (var spriteRenderer in _spriteRendererList)
            {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
            }
        }

        /// <summary>
        /// Owner-less setup: hits apply this flat damage directly to the target's IActor.
        /// </summary>
        public void SetupWithDamage(float damage)
        {
            _currentDamage = damage;
            FactoryController.instance.AddBulletToList(this);
            OnStartAnimation();
        }

        private void CheckPlayAnimation(AnimationClip animationClip, float duration)
        {
            if (animationClip == null)
            {
                return;
            }

            // Toggling the animator off and on restarts it before the clip plays. Without a clip,
            // the animator state is left as it is.
            _animator.enabled = false;
            _animator.enabled = true;
            EnemyAnimationPlayer.PlayAnimation(_animator, animationClip, duration);
        }

        private void SetLockTrigger(bool isLockTrigger)
        {
            _isLockTrigger = isLockTrigger;

            if (_isLockTrigger == false)
            {
                // Iterates over a copy because a hit can release this object, whose OnDisable
                // replaces the queue. If the object becomes inactive partway through the flush,
                // the rest of the queue is dropped.
                foreach (var enemy in new List<GameObject>(_enemyHitQue))
                {
                    if (gameObject.activeSelf == false)
                    {
                        _enemyHitQue.Clear();
                        return;
                    }
                    
                    if (_bulletOwner != null)
                    {
                        _bulletOwner.OnHitTarget(enemy, gameObject, _damageIndex);
                    }
                    else
                    {
                        CheckDealDamage(enemy);
                    }
                }

                _enemyHitQue.Clear();
            }
        }

        private void CheckDealDamage(GameObject targetGameObject)
        {
            // No damage is applied when the damage is zero, which is its value after every
            // disable, or when the target has no IActor.
            if (_currentDamage == 0)
            {
                return;
            }

            var targetEntity = targetGameObject.GetComponent<IActor>();

            if (targetEntity == null)
            {
                return;
            }

            targetEntity.ReceiveDamage(_currentDamage);
        }

        private void OnStartAnimation()
        {
            ClearAnimationLeanTween();
            
            // A phase is timed when it has a positive length or a clip. Otherwise it is skipped at
            // once, so an area with no start settings unlocks immediately.
            if (_currentStartDuration > 0 || startAnimationClip != null)
            {
                CheckPlayAnimation(startAnimationClip, startDuration);
                _startAnimationLeanTweenId = LeanTween.delayedCall(_currentStartDuration, OnStayAnimation).id;
            }
            else
            {
                OnStayAnimation();
            }
        }

        public void OnStayAnimation()
        {
            ClearAnimationLeanTween();
            // Unlocking here flushes every queued target, so all contacts from the start phase
            // land together when the stay phase begins.
            SetLockTrigger(false);
            
            // A stay duration of -1, set through SetStayDuration, keeps the area in the stay phase
            // until something calls OnEndAnimation.
            if (_currentStayDuration == -1)
            {
                return;
            }
            
            if (_currentStayDuration > 0 || stayAnimationClip != null)
            {
                CheckPlayAnimation(stayAnimationClip, stayDuration);
                _stayAnimationLeanTweenId = LeanTween.delayedCall(_currentStayDuration, OnStayEnd).id;
            }
            else
            {
                OnStayEnd();
            }
        }

        private void OnStayEnd()
        {
            // With looping, the stay phase restarts and the area never reaches the end phase by
            // itself.
            if (isLoopAnimation)
            {
                OnStayAnimation();
            }
            else
            {
                OnEndAnimation();
            }
        }

        public void OnEndAnimation()
        {
            // If an end timer is already pending, a second call is ignored so the end phase is not
            // restarted.
            if (LeanTween.descr(_endAnimationLeanTweenId) != null)
            {
                return;
            }
            
            ClearAnimationLeanTween();
            // The lock for the end phase follows isDoDamageDuringEndAnimation. True leaves hits
            // active; false locks again, and new contacts are only queued.
            SetLockTrigger(!isDoDamageDuringEndAnimation);

            if (_currentEndDuration > 0 || endAnimationClip != null)
            {
                CheckPlayAnimation(endAnimationClip, endDuration);
                _endAnimationLeanTweenId = LeanTween.delayedCall(_currentEndDuration, OnDurationEnd).id;
            }
            else
            {
                OnDurationEnd();
            }
        }

        private void OnDurationEnd()
        {
            Release();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            CheckTrigger(other);
        }

        public void OnChildTriggerEnter2D(Collider2D other)
        {
            CheckTrigger(other);
        }
        
        public void CheckTrigger(Collider2D other)
        {
            // Targets are matched by tag against the name of the targetEntity enum value.
            if (other.gameObject.CompareTag(targetEntity.ToString()))
            {
                if (_isLockTrigger)
                {
                    if (_enemyHitQue.Contains(other.gameObject) == false)
                    {
                        _enemyHitQue.Add(other.gameObject);
                    }
                }
                else
                {
                    if (_bulletOwner != null)
                    {
                        _bulletOwner.OnHitTarget(other.gameObject, gameObject, _damageIndex);
                    }
                    else
                    {
                        CheckDealDamage(other.gameObject);
                    }
                }
            }

            // Objects tagged as bullets are passed to the owner regardless of the lock; owner-less
            // areas ignore them.
            if (other.gameObject.CompareTag(Globals.BulletTag))
            {
                if (_bulletOwner == null)
                {
                    return;
                }
                
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, _damageIndex);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            CheckExit(other);
        }
        
        public void OnChildTriggerExit2D(Collider2D other)
        {
            CheckExit(other);
        }

        private void CheckExit(Collider2D other)
        {
            if (other.gameObject.CompareTag(targetEntity.ToString()) == false)
            {
                return;
            }

            // While locked, or with no owner, a target leaving is only removed from the queue.
            // Otherwise the owner is told the target left.
            if (_isLockTrigger || _bulletOwner == null)
            {
                if (_enemyHitQue.Contains(other.gameObject))
                {
                    _enemyHitQue.Remove(other.gameObject);
                }
            }
            else
            {
                if (_bulletOwner == null)
                {
                    return;
                }
                
                _bulletOwner.OnTargetLeave(other.gameObject, gameObject);
            }
        }

        /// <summary>
        /// Ignored when no sliced renderer is assigned; OnDisable restores the captured size.
        /// </summary>
        public void SetSlicedSpriteRendererSizeVector2(Vector2 size)
        {
            if (_slicedSpriteRenderer == null)
            {
                return;
            }

            _slicedSpriteRenderer.size = size;
        }

        public void ResetSize()
        {
            transform.localScale = _defaultTransformSize;
        }

        /// <summary>
        /// These getters return the resolved phase lengths, so callers can time their own actions
        /// to this area's phases.
        /// </summary>
        public float GetStartDuration()
        {
            return _currentStartDuration;
        }

        public float GetStayDuration()
        {
            return _currentStayDuration;
        }

        public float GetEndDuration()
        {
            return _currentEndDuration;
        }

        private void ClearAnimationLeanTween()
        {
            // Every phase cancels all three timers before scheduling its own, so at most one phase
            // timer is pending.
            LeanTweenHelper.CheckAndCancelLeanTween(_startAnimationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_stayAnimationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_endAnimationLeanTweenId);
        }

        private void OnDisable()
        {
            // Without a factory instance, none of the reset below runs.
            if (FactoryController.instance == null)
            {
                return;
            }
            
            FactoryController.instance.RemoveBulletFromList(this);
            _damageIndex = 0;
            _currentDamage = 0;
            ClearAnimationLeanTween();
            LeanTweenHelper.CheckAndCancelLeanTween(_changeAlphaLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_stayLeanTweenId);

            // Restores the pooled defaults, so the next user starts from the captured alpha, scale
            // and sprite size with an empty queue.
            if (_spriteRendererList.Length > 0 && _spriteRendererList[0].color.a != _defaultAlpha)
            {
                ChangeAlpha(_defaultAlpha);
            }
            
            if (_animator != null)
            {
                _animator.enabled = false;
            }
            
            _enemyHitQue = new List<GameObject>();
            ResetSize();

            if (_slicedSpriteRenderer == null)
            {
                return;
            }
            
            _slicedSpriteRenderer.size = _defaultSpriteRendererSizeVector2;
        }
    }
}
