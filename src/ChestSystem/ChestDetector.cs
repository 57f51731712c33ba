/*
 * Opening sequence for a chest. OnInteract plays the open animation, sets Time.timeScale to 0, and
 * registers this detector with UIController as the current chest. It also schedules unscaled
 * tweens that grow a glowing ball, fly it along a curve to the screen centre, and show the chest
 * menu. OnFinishInteract hands the controller's group to ItemDropController, releases the pooled
 * controller, and restores interactability and time scale. Setup must have run first, as
 * ChestController.Awake does, because both paths use _chestController.
 */
using AchievementSystem;
using Assets.Scripts.CollectSystem;
using AudioSystem;
using ItemSystem;
using MenuSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace ChestSystem
{
    public class ChestDetector : MonoBehaviour, IInteractable
    {
        [SerializeField]
        private bool isAutoInteract;
        
        private ChestController _chestController;
        
        /// <summary>
        /// Collider on this object; it is disabled while the chest is open so it cannot be
        /// triggered again.
        /// </summary>
        private Collider2D chestInteractHitBox;
        
        private bool _isChestOpened;
        
        [Header("Animations")]
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private AnimationClip openAnimationClip;
        [SerializeField]
        private GameObject glowingBall;
        private void Awake()
        {
            chestInteractHitBox = GetComponent<Collider2D>();
        }

        public void Setup(ChestController chestController)
        {
            _chestController = chestController;
        }
        
        public void OnInteract()
        {
            UIController.instance.CloseTutorial(TutorialEnum.Chest);
            OpenChest();
        }
        
        private void OpenChest()
        {
            // Plays from normalized time 0 on layer 0, so the clip restarts even on a reused
            // chest.
            animator.Play(openAnimationClip.name, 0, 0f);


            // Every tween here ignores time scale because timeScale is set to 0 below; scaled
            // tweens would never advance. Delays are frame counts converted to seconds.
            LeanTween.delayedCall(16f.ConvertFrameToSeconds(), () =>
            {
                glowingBall.transform.localScale = Vector3.one* 0.02f;
                // Ball grows from 0.02 to 0.2 over 12 frames, then shrinks to zero over 2 frames.
                LeanTween.scale(glowingBall, Vector3.one * 0.2f, 12f.ConvertFrameToSeconds()).setEase(LeanTweenType.easeInExpo).setOnComplete(() =>
                {
                    LeanTween.scale(glowingBall, Vector3.zero, 2f.ConvertFrameToSeconds()).setEase(LeanTweenType.easeInExpo).setIgnoreTimeScale(true);
                }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);

            // Flight starts at frame 22, while the grow begun at frame 16 is still running.
            LeanTween.delayedCall(22f.ConvertFrameToSeconds(), () =>
            {
                var startPoint = gameObject.transform.position;
                var endPoint = Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f,0));

                var slopeVector = new Vector2(endPoint.x - startPoint.x, endPoint.y - startPoint.y);

                // Perpendicular to the start-to-end line, rotated 90 degrees counter-clockwise.
                var controlPointVector = new Vector2(-slopeVector.y, slopeVector.x);

                // Flipping keeps y non-negative so the arc bows upward. Example: start (0,0), end
                // (4,0) gives slope (4,0), perpendicular (0,4), control point (0,4).
                if (controlPointVector.y < 0)
                {
                    controlPointVector = new Vector2(-controlPointVector.x, -controlPointVector.y);
                }


                var controlPoint =  new Vector2(startPoint.x + 1f * controlPointVector.x, startPoint.y + 1f * controlPointVector.y);

                // Drives t from 0 to 1 over 6 frames along the curve.
                LeanTween.value(0f, 1f, 6f.ConvertFrameToSeconds()).setOnUpdate((passedTime) => { glowingBall.transform.position = Bezier(startPoint,controlPoint,endPoint, passedTime); }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);

            LeanTween.delayedCall(16f.ConvertFrameToSeconds(), () =>
            {
                UIController.instance.ShowMenu(UIType.ChestOpenMenu);
            }).setIgnoreTimeScale(true);
            
            // Pauses scaled time until OnFinishInteract sets it back to 1.
            Time.timeScale = 0f;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerOpenChest, gameObject.transform);

            UIController.instance.SetCurrentInteractChest(this);

            chestInteractHitBox.enabled = false;
            // Makes GetIsInteractable return false until OnFinishInteract.
            _isChestOpened = true;

            ConstantData.OpenChestCount ++;
            AchievementHelper.CheckOpenChest();
        }

        /// <summary>
        /// Quadratic Bezier by nested lerps: t=0 gives a, t=1 gives c, and t=0.5 gives
        /// 0.25a+0.5b+0.25c.
        /// </summary>
        private Vector2 Bezier(Vector2 a, Vector2 b, Vector2 c, float t)
        {
            var ab = Vector2.Lerp(a, b, t);
            var bc = Vector2.Lerp(b, c, t);

            return Vector2.Lerp(ab, bc, t);
        }

        public bool GetIsInteractable()
        {
            return !_isChestOpened;
        }

        public bool GetIsAutoInteract()
        {
            return isAutoInteract;
        }

        public void OnFinishInteract()
        {
            // Returns the ball to the chest's origin for the next use.
            glowingBall.transform.localPosition = Vector3.zero;
            // Reads the group before Release returns the controller to the pool.
            ItemDropController.instance.OnGetChest(_chestController.GetChestGroupStruct());
            _chestController.Release();

            chestInteractHitBox.enabled = true;
            _isChestOpened = false;
            
            Time.timeScale = 1f;
        }
    }
}
