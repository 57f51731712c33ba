/*
 * Handles one flying sword launched by SwordAttackController. Setup stores the target and timings
 * and starts a coroutine that turns the sword toward the target and then moves it there. On
 * arrival the sword reports back, so the controller spawns the swing effect and pairs it with an
 * in-use static sword through HandleBack. HandleBack shows that static sword again, re-randomises
 * its place, marks it Ready after the prepare animation and releases this object. On disable, the
 * coroutine and tweens stop, the fields are cleared and the sword leaves the controller's list of
 * flying swords.
 */
using System.Collections;
using System.Collections.Generic;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace WeaponSystem
{
    public class SwordMoveController : PoolableMonoBehaviour
    {
        [SerializeField] private AnimationClip swordPrepareAnimation;
        private Vector2 _targetPosition;
        private SwordAttackController _swordAttackController;
        private SwordAttackStruct _swordAttackStruct;
        private Coroutine _attackCoroutine;
        private float _swordRotateDuration;
        private float _swordMoveDuration;
        private int _rotateTowardEnemyLeanTweenId;
        private int _swordMoveLeanTweenId;

        public void Setup(Vector2 targetPosition, float swordRotateDuration, float swordMoveDuration, SwordAttackController swordAttackController)
        {
            _targetPosition = targetPosition;
            _swordAttackController = swordAttackController;
            _swordRotateDuration = swordRotateDuration;
            _swordMoveDuration = swordMoveDuration;
            _attackCoroutine = StartCoroutine(HandleAttackCoroutine());
        }
        
        private IEnumerator HandleAttackCoroutine()
        {
            var direction = _targetPosition - (Vector2)gameObject.transform.position;
            // Atan2 gives the target's angle from the x axis, in degrees. Subtracting 90 points
            // the sword's up axis at the target, so a target straight to the right gives -90.
            var rotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * (180 / Mathf.PI) - 90, transform.forward);
            _rotateTowardEnemyLeanTweenId = LeanTween.rotate(gameObject, rotation.eulerAngles, _swordRotateDuration).id;
            // The extra 0.1 s lets the rotation tween finish before the move starts.
            yield return new WaitForSeconds(_swordRotateDuration + 0.1f);
            _swordMoveLeanTweenId = LeanTween.move(gameObject, _targetPosition, _swordMoveDuration).setEase(LeanTweenType.easeInQuint).id;
            yield return new WaitForSeconds(_swordMoveDuration);
            _swordAttackController.OnArriveAtTarget(_targetPosition);
            _swordAttackController.HandleAssignSwordBack(this);
        }

        public void HandleBack(SwordAttackStruct swordAttackStruct)
        {
            // The delayed callback uses this local because ResetVariable clears the field when the
            // object is disabled, before the callback fires.
            var targetStruct = swordAttackStruct;
            _swordAttackStruct = swordAttackStruct;
            _swordAttackStruct.SwordStaticGameObject.SetActive(true);
            _swordAttackController.UpdateRefPosition(_swordAttackStruct.SwordStaticGameObject);
            // Until the prepare animation's length has passed, the entry stays in Back and cannot
            // be launched.
            LeanTween.delayedCall(swordPrepareAnimation.length, () =>
            {
                targetStruct.CurrentSwordState = SwordState.Ready;
            });
            Release();
        }
        
        private void ResetVariable()
        {
            if (_swordAttackController)
                _swordAttackController.RemoveSwordMoveFromList(this);
            if (_attackCoroutine is not null)
            {
                StopCoroutine(_attackCoroutine);
                _attackCoroutine = null;
            }
            LeanTweenHelper.CheckAndCancelLeanTween(_rotateTowardEnemyLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_swordMoveLeanTweenId);
            _swordRotateDuration = 0;
            _swordMoveDuration = 0;
            _targetPosition = Vector2.zero;
            _swordAttackStruct = null;
        }

        private void OnDisable()
        {
            ResetVariable();
        }
    }
}
