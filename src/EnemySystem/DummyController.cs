/*
 * Pooled training dummy that takes hits and shows three running readouts: total damage, how long
 * the current burst has lasted and damage per second. Each hit fills a bar and restarts a tween
 * that shrinks it to zero over resetDamageTimer. If no new hit arrives before the tween finishes,
 * the totals, timers and HP reset. Update advances the timer that measures burst length. When HP
 * reaches zero the GameObject is destroyed, not released to the pool.
 */
using CombatSystem;
using EnemySystem.Default;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace EnemySystem
{
    public class DummyController : PoolableMonoBehaviour, IActor
    {
        [Header("Dummy Status")] [SerializeField]
        private float baseHp;

        [Header("Dummy Text")] [SerializeField]
        private Text damageTakenText;

        [SerializeField] private Text damagePerSecondText;
        [SerializeField] private Text damageTakenDurationText;
        [SerializeField] private float resetDamageTimer;

        [Header("Dummy Bar")] [SerializeField] private SpriteRenderer damageDurationBar;
        
        private float _currentHp;
        private float _currentDamageTaken;
        /// <summary>
        /// The "?" in each template is replaced with the current value.
        /// </summary>
        private string _defaultDamageTakenText = "Take ? damage.";
        private string _defaultDamageTakenPerSecondText = "Take ? damage per second.";
        private string _defaultDamageTakenDurationText = "Take damage ? second.";
        private int _takeDamageDurationLeanTweenId;
        private float _timer;
        private float _startTimer;
        private float _currentTimer;
        /// <summary>
        /// Bar width when full, in sprite size units. The tween shrinks it from here to 0.
        /// </summary>
        private float _maxWidthDurationBar = 2;
        private EnemySpriteController _spriteController;

        private void Awake()
        {
            _spriteController = GetComponent<EnemySpriteController>();
        }

        private void OnEnable()
        {
            _currentHp = baseHp;
            // The bar stays empty until the first hit.
            damageDurationBar.size = new Vector2(0, damageDurationBar.size.y);
        }

        public void ReceiveDamage(float damage)
        {
            // Hits are ignored once HP is at or below zero.
            if (_currentHp <= 0) return;
            _currentHp = CombatHelper.CalculateHpAfterDamaged(damage, _currentHp, EntityType.Enemy);
            // The total adds the damage passed in, not the HP actually lost.
            _currentDamageTaken += damage;
            AfterReceiveDamage();
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        private void AfterReceiveDamage()
        {
            _spriteController.PlayTakeDamageFlash();
            damageTakenText.text = _defaultDamageTakenText.Replace("?", _currentDamageTaken.ToString());
            damageDurationBar.size = new Vector2(_maxWidthDurationBar, damageDurationBar.size.y);
            // Only the latest hit's countdown can trigger the reset.
            LeanTweenHelper.CheckAndCancelLeanTween(_takeDamageDurationLeanTweenId);
            _takeDamageDurationLeanTweenId = LeanTween.value(gameObject, _maxWidthDurationBar, 0,
                    resetDamageTimer)
                .setOnUpdate(UpdateDurationBarWith)
                .setOnComplete(ResetCurrentDamageTaken)
                .id;
            // A start time of zero means no burst is running, so the first hit records the current
            // timer.
            if (_startTimer == 0)
            {
                _startTimer = _timer;
            }

            _currentTimer = _timer;
            // Clamped to at least 1 second. Example: 300 damage within 0.4 s gives duration 1 and
            // 300 DPS; 300 damage over 3 s gives 100 DPS.
            var damageTakenDurationAmount =
                Mathf.Clamp(Mathf.Abs(_currentTimer - _startTimer), 1, float.PositiveInfinity);
            damageTakenDurationText.text =
                _defaultDamageTakenDurationText.Replace("?", damageTakenDurationAmount.ToString());
            damagePerSecondText.text = _defaultDamageTakenPerSecondText.Replace("?",
                (_currentDamageTaken / damageTakenDurationAmount).ToString());
            if (IsDead())
            {
                // Destroy removes the dummy for good instead of returning it to the pool.
                Destroy(gameObject);
            }
        }

        private void UpdateDurationBarWith(float value)
        {
            damageDurationBar.size = new Vector2(value, damageDurationBar.size.y);
        }

        private void Update()
        {
            _timer += Time.deltaTime;
        }

        public bool IsBoss()
        {
            return false;
        }

        /// <summary>
        /// Runs when the bar empties. It also refills HP, so an idle dummy is back at full health.
        /// </summary>
        private void ResetCurrentDamageTaken()
        {
            _currentDamageTaken = 0;
            _startTimer = 0;
            _currentTimer = 0;
            _timer = 0;
            _currentHp = baseHp;
            damageTakenText.text = _defaultDamageTakenText.Replace("?", "0");
            damageTakenDurationText.text = _defaultDamageTakenDurationText.Replace("?", "0");
            damagePerSecondText.text = _defaultDamageTakenPerSecondText.Replace("?", "0");
        }

        public bool IsDead()
        {
            return _currentHp <= 0;
        }
    }
}
