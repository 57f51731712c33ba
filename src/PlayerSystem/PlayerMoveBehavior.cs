/*
 * Moves the player in the direction last set by SetInput, keeps the player inside the current map
 * bounds, tracks a facing for GetCurrentRotation and plays knock-back tweens. Setup must run
 * first, because it stores the sibling controllers and shares the sprite renderer through
 * ConstantData. PlayerStateController calls HandlePlayerMove each frame while the state is Move.
 * After a knock-back tween ends, a 0.1 s window lets stay contacts with obstacles or borders nudge
 * the player back toward where the bounce began. OnDisable cancels the tween and closes that
 * window.
 */
using UnityEngine;

namespace PlayerSystem
{
    public class PlayerMoveBehavior : MonoBehaviour
    {
        #region Private Variables
        private PlayerStateController _playerStateController;
        private PlayerStatusController _playerStatusController;
        private PlayerAnimationController _playerAnimationController;

        private float _baseMoveSpeed;
        /// <summary>
        /// World units the player is nudged per contact callback while the post-bounce window is
        /// open.
        /// </summary>
        private float _moveDistance = 0.025f;
        private float _horizontalDirection;
        private float _verticalDirection;
        private int _bounceLeanTweenId;
        /// <summary>
        /// Facing used by GetCurrentRotation; diagonals are taken at once, single-axis directions
        /// only after being held past updateCheckRotationTime.
        /// </summary>
        private Vector2 _lastRotation;

        /// <summary>
        /// Seconds a single-axis input must persist before it replaces the stored facing;
        /// lastCheckRotation accumulates that time.
        /// </summary>
        private float updateCheckRotationTime = 0.01f;
        private float lastCheckRotation = 0;

        /// <summary>
        /// True only during the short window after a bounce tween completes; it gates
        /// HandleMoveOffObstacle.
        /// </summary>
        private bool _isEnableFixPosition;

        /// <summary>
        /// Position where the last bounce started; contacts push the player back toward it.
        /// </summary>
        private Vector3 _startBouncePosition;

        #endregion

        #region Public Functions

        public void Setup(PlayerStateController playerStateController, PlayerStatusController playerStatusController, PlayerAnimationController playerAnimationController)
        {
            _playerStateController = playerStateController;
            _playerStatusController = playerStatusController;
            _playerAnimationController = playerAnimationController;

            Utilities.ConstantData.playerCheckPosition = playerAnimationController.GetSpriteRenderer();

            // This is a snapshot taken at setup; movement itself reads the live speed each frame.
            _baseMoveSpeed = PlayerDataManager.Instance.GetCurrentMoveSpeed();
            _lastRotation = Vector2.zero;
        }

        public void SetInput(Vector2 input)
        {
            _horizontalDirection = input.x;
            _verticalDirection = input.y;

            // The sprite flips only on horizontal input, so pure vertical movement keeps the last
            // facing side.
            if (_horizontalDirection != 0)
            {
                _playerAnimationController.SetFlipX(_horizontalDirection > 0);
            }
        }

        /// <summary>
        /// Applies a short debounce to facing. A diagonal input is stored immediately. A straight
        /// input is stored only once lastCheckRotation exceeds 0.01 s; a diagonal or zero input
        /// resets that timer. Example at 60 fps, going from (1,1) to (1,0): the first call adds
        /// about 0.0167 and stores nothing, and the second call sees 0.0167 &gt; 0.01 and stores
        /// (1,0).
        /// </summary>
        public void SetRotation(Vector2 input)
        {
            if (input.x != 0 && input.y != 0)
                _lastRotation = input;
            if ((input.x == 0 && input.y != 0) || (input.x != 0 && input.y == 0))
            {
                if (lastCheckRotation > updateCheckRotationTime)
                {
                    _lastRotation = input;
                    lastCheckRotation = 0;
                }
                else
                {
                    lastCheckRotation += Time.deltaTime;
                }
            }
            else
                lastCheckRotation = 0;
        }

        public float GetBaseMoveSpeed()
        {
            return _baseMoveSpeed;
        }

        public void HandlePlayerMove()
        {
            // Any out-of-bounds position is first clamped back onto the map edge, and only then is
            // the step taken.
            Vector2 targetMovePosition = CheckMapBound(_horizontalDirection, _verticalDirection);

            MovePlayer(targetMovePosition);
        }

        public Quaternion GetCurrentRotation()
        {
            // Adding and then subtracting the position leaves just _lastRotation as the direction.
            Vector3 direction = transform.position + new Vector3(_lastRotation.x, _lastRotation.y, 0f) - transform.position;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // The 90 degree offset makes the sprite's up axis point along the facing. For example,
            // (0,1) gives 0, and (1,0) gives atan2 = 0 and so a Z of -90. With no facing stored,
            // (0,0) also gives -90.
            return Quaternion.Euler(0, 0, angle - 90);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// The parameters are direction offsets, not positions. The player is snapped onto the
        /// nearest bound edge if outside, and the return value is that position plus the offset.
        /// </summary>
        private Vector2 CheckMapBound(float targetPositionX, float targetPositionY)
        {
            float currentPositionX = transform.position.x;
            float currentPositionY = transform.position.y;

            Bounds currentMapBound = CameraSystem.BoundHelper.GetCurrentMapBound();

            bool isOutsideBounds = false;

            if (currentPositionX > currentMapBound.max.x)
            {
                currentPositionX = currentMapBound.max.x;
                isOutsideBounds = true;
            }
            else if (currentPositionX < currentMapBound.min.x)
            {
                currentPositionX = currentMapBound.min.x;
                isOutsideBounds = true;
            }

            if (currentPositionY > currentMapBound.max.y)
            {
                currentPositionY = currentMapBound.max.y;
                isOutsideBounds = true;
            }
            else if (currentPositionY < currentMapBound.min.y)
            {
                currentPositionY = currentMapBound.min.y;
                isOutsideBounds = true;
            }

            // Position is written only when clamping happened; assigning a Vector2 also sets z to
            // 0.
            if (isOutsideBounds)
            {
                transform.position = new Vector2(currentPositionX, currentPositionY);
            }

            // Example: at (5,2) with input (1,0), the target is (6,2).
            float newTargetPositionX = transform.position.x + targetPositionX;
            float newTargetPositionY = transform.position.y + targetPositionY;
            return new Vector2(newTargetPositionX, newTargetPositionY);
        }

        private void MovePlayer(Vector3 targetPosition)
        {
            // The step is capped at the live speed × deltaTime and MoveTowards never overshoots. A
            // diagonal target about 1.41 away therefore moves no faster than a straight one, as
            // long as the step is shorter than that distance.
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, PlayerDataManager.Instance.GetCurrentMoveSpeed() * Time.deltaTime);
        }

        #endregion

        #region Knock Back

        /// <summary>
        /// Tweens the player bounceDistance away from startPoint, along the line from startPoint
        /// through the player, with an ease-out-back overshoot. A duration of 0 is replaced by
        /// Globals.DefaultKnockBackDistance, which is passed as the tween time. If the player
        /// stands exactly on startPoint, normalized gives zero and the tween does not move the
        /// player. Nothing happens while the object is inactive.
        /// </summary>
        public void HandleBounce(Vector2 startPoint, float bounceDistance = 1, float duration = 0)
        {
            if (!gameObject.activeSelf)
                return;

            Vector2 bounceDirection = ((Vector2)transform.position - startPoint).normalized;
            Vector2 targetPosition = (Vector2)transform.position + bounceDirection * bounceDistance;

            if (duration == 0)
                duration = Utilities.Globals.DefaultKnockBackDistance;

            _startBouncePosition = transform.position;

            // The stored id is the move tween until it completes, then the delayed call's id, so
            // OnDisable cancels whichever stage is pending.
            _bounceLeanTweenId = LeanTween.move
            (
                gameObject,
                targetPosition,
                duration
            )
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() =>
            {
                // Opens a 0.1 s window in which obstacle contacts push the player back; the
                // delayed call then closes it.
                _isEnableFixPosition = true;
                _bounceLeanTweenId = LeanTween.delayedCall(0.1f, () => { _isEnableFixPosition = false; }).id;
            })
            .id;
        }


        private void OnTriggerStay2D(Collider2D other)
        {
            HandleMoveOffObstacle(other.gameObject);
        }
        private void OnCollisionStay2D(Collision2D other)
        {
            HandleMoveOffObstacle(other.gameObject);
        }

        /// <summary>
        /// Acts only inside the post-bounce window and only for obstacle or border tags. Each stay
        /// callback moves the player 0.025 units toward _startBouncePosition. An overshoot into a
        /// wall is thus undone over the frames the contact lasts.
        /// </summary>
        private void HandleMoveOffObstacle(GameObject otherGameObject)
        {
            if (!_isEnableFixPosition)
                return;

            if (otherGameObject.tag != Utilities.Globals.ObstacleTag &&
                otherGameObject.tag != Utilities.Globals.BorderTag)
            {
                return;
            }

            Vector2 bounceDirection = ((Vector2)_startBouncePosition - (Vector2)transform.position).normalized;
            transform.position = (Vector2)transform.position + bounceDirection * _moveDistance;
        }

        #endregion

        /// <summary>
        /// Clearing the bounce state here means a player enabled again later does not resume an old
        /// knock-back or window.
        /// </summary>
        private void OnDisable()
        {
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_bounceLeanTweenId);

            _startBouncePosition = new Vector3();
            _isEnableFixPosition = false;
        }
    }
}
