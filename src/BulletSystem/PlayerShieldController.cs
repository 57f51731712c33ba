/*
 * Overrides the player bullet's Update to throw along a quadratic Bezier curve from the player's
 * position to a target point. Once the curve finishes or DisableCurve is called, it hands off to
 * normal bullet movement.
 */
using UnityEngine;
using Utilities;

namespace BulletSystem
{
    public class PlayerShieldController : PlayerBulletController
    {
        [SerializeField] private AnimationCurve speedCurve;
        [SerializeField] private float throwSpeed = 2;
        private Vector2 _targetPosition;
        private Vector2 _startPoint;
        private float _currentTime;
        private bool _isCurving;

        public void SetupShield(Vector2 targetPosition)
        {
            _isCurving = true;
            _currentTime = 0;
            _startPoint = ConstantData.player.transform.position;
            _targetPosition = targetPosition;
        }

        public void DisableCurve()
        {
            _isCurving = false;
        }
        
        public override void Update()
        {
            CalculateCurve();
        }

        private void CalculateCurve()
        {
            // Time is normalised to 0..1; with throwSpeed 2, the curve takes 0.5 s.
            _currentTime += Time.deltaTime * throwSpeed;

            if (_currentTime >= 1f || !_isCurving)
            {
                // base.Update moves the bullet only once a setup call has given it a nonzero
                // duration.
                base.Update();
                return;
            }
            Vector2 A1 = new Vector2(_targetPosition.x - _startPoint.x, _targetPosition.y - _startPoint.y);
            Vector2 normA1 = new Vector2(-A1.y, A1.x);
            // The perpendicular is as long as the throw and is flipped toward +y. Start (0,0) and
            // target (4,0) give normal (0,4) and control point (0,4).
            if (normA1.y < 0)
            {
                normA1 = new Vector2(-normA1.x, -normA1.y);
            }

            Vector2 point = new Vector2(_startPoint.x + 1 * normA1.x, _startPoint.y + 1 * normA1.y);
            
            transform.position = Bezier(_startPoint, point, _targetPosition, _currentTime);
        }
        
        private Vector2 Bezier(Vector2 a, Vector2 b, Vector2 c, float t)
        {
            // De Casteljau steps: two lerps along the control polygon, then a lerp between them.
            var ab = Vector2.Lerp(a, b, t);
            var bc = Vector2.Lerp(b, c, t);
            return Vector2.Lerp(ab, bc, t);
        }
    }
}
