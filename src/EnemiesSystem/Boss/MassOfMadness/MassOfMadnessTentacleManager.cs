/*
 * Controls one tentacle that, once triggered, turns into an explosion. SetupExplode stores the
 * prefabs, scales, bullet owner and an optional trap. StartExplode waits an optional delay, hides
 * the trigger area, spawns a scaled warning indicator and starts the tentacle's own end animation.
 * At 83% of that end duration it spawns the damaging explosion, plays its sound and releases the
 * tentacle. Disabling cancels pending calls, takes the tentacle off the trap's list, clears the
 * setup and re-shows the trigger area so a pooled reuse starts fresh.
 */
using AudioSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness
{
    public class MassOfMadnessTentacleManager : MonoBehaviour, IParentCollider
    {
        [SerializeField] private GameObject triggerAreaGameObject;
        
        /// <summary>
        /// Makes StartExplode run once per use; it is cleared in OnDisable.
        /// </summary>
        private bool _isActivated;

        private GameObject _explodeIndicatorPrefab;
        private Vector2 _explodeIndicatorScale;
        private GameObject _explodePrefab;
        private Vector2 _explodeScale;
        private IBulletOwner _bulletOwner;
        /// <summary>
        /// Optional; when set, the tentacle removes its DamageEffectController from this trap's
        /// list on disable.
        /// </summary>
        private MassOfMadnessTentacleTrap _tentacleTrap;

        private DamageEffectController _damageEffectController;
        private CombatSystem.CombatIndicatorController _currentIndicator;

        private int _delayBeforeExplodeLeanTweenId;
        private int _explodeLeanTweenId;

        /// <summary>
        /// Fraction of the end duration used as the delay between the indicator and the explosion.
        /// </summary>
        private float _animationScale = 0.83f;

        private void Awake()
        {
            // The DamageEffectController on the same object supplies the end animation timing and
            // is released after the explosion.
            _damageEffectController = GetComponent<DamageEffectController>();
        }

        public void SetupExplode(GameObject explodeIndicatorPrefab, Vector2 explodeIndicatorScale, GameObject explodePrefab, Vector2 explodeScale, IBulletOwner bulletOwner, MassOfMadnessTentacleTrap tentacleTrap = null)
        {
            _explodeIndicatorPrefab = explodeIndicatorPrefab;
            _explodeIndicatorScale = explodeIndicatorScale;
            _explodePrefab = explodePrefab;
            _explodeScale = explodeScale;
            _bulletOwner = bulletOwner;
            _tentacleTrap = tentacleTrap;
        }

        public void StartExplode(float delay = 0f)
        {
            // Repeated calls while activated are ignored, so only one explosion is scheduled.
            if (_isActivated)
                return;

            _isActivated = true;

            _delayBeforeExplodeLeanTweenId = LeanTween.delayedCall(delay, () =>
            {
                if (triggerAreaGameObject != null)
                {
                    triggerAreaGameObject.SetActive(false);
                }
                
                // Spawn indicator
                var indicatorGo = MasterObjectPoolerHelper.GetNewObject(_explodeIndicatorPrefab.name, transform.position);
                indicatorGo.transform.localScale = new Vector3(indicatorGo.transform.localScale.x * _explodeIndicatorScale.x,
                    indicatorGo.transform.localScale.y * _explodeIndicatorScale.y, indicatorGo.transform.localScale.z);

                // Example: an end duration of 1.2 s gives about 1.0 s for both the indicator
                // display and the explosion delay.
                var randomAnimTime = _damageEffectController.GetEndDuration() * _animationScale;
                _damageEffectController.OnEndAnimation();
                    
                _currentIndicator = indicatorGo.GetComponent<CombatSystem.CombatIndicatorController>();
                // The indicator gets the same duration so it lasts until the explosion spawns.
                _currentIndicator.SetupIndicator(randomAnimTime, true);

                _explodeLeanTweenId = LeanTween.delayedCall(randomAnimTime, () =>
                {
                    var effectGo = MasterObjectPoolerHelper.GetNewObject(_explodePrefab.name, transform.position);
                    effectGo.transform.localScale = new Vector3(effectGo.transform.localScale.x * _explodeScale.x, effectGo.transform.localScale.y * _explodeScale.y, effectGo.transform.localScale.z);

                    var damageEffectController = effectGo.GetComponent<DamageEffectController>();
                    // The stored bullet owner becomes the explosion's owner, so its hits are
                    // reported there.
                    damageEffectController.Setup(_bulletOwner, 2, true);
                    
                    AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessTentacleBursts, effectGo.transform);

                    // The tentacle's own effect is released only after the explosion object
                    // exists.
                    _damageEffectController.Release();
                }).id;
            }).id;
        }

        private void OnDisable()
        {
            if (_tentacleTrap != null)
            {
                _tentacleTrap.RemoveFromList(_damageEffectController);
            }

            // Either call may still be pending: the outer delay if the tentacle is disabled early,
            // or the inner one during the indicator phase.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayBeforeExplodeLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_explodeLeanTweenId);

            // Setup references are cleared so a reused tentacle cannot report to a stale owner or
            // trap.
            _isActivated = false;
            _explodePrefab = null;
            _explodeScale = Vector2.zero;
            _bulletOwner = null;
            _tentacleTrap = null;
            _currentIndicator = null;

            // StartExplode hid the trigger area, so it is shown again for the next use.
            if (!triggerAreaGameObject.activeSelf)
            {
                triggerAreaGameObject.SetActive(true);
            }
        }
    }
}
