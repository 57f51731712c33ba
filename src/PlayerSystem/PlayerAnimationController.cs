/*
 * Drives the player's visuals by taking the selected character's Live2D Cubism prefab from the
 * object pool, placing and scaling it, playing its clips, and swapping materials on its Cubism
 * renderers for the immortal-frame and glow effects. Setup must run before the animation and
 * material calls, because it sets the animator, the renderer list and the saved default materials
 * that ResetMaterial restores. Every per-character array is indexed by the integer value of the
 * current character enum. LeanTween ids are kept so later effects and ClearCubism can cancel
 * pending tweens, and ClearCubism returns the prefab to the pool and drops the cached references.
 */
using CombatSystem;
using Live2D.Cubism.Rendering;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace PlayerSystem
{
    public class PlayerAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Used for both the glow ramp-up and the ramp-down.
        /// </summary>
        private float _changeGlowDuration = 0.35f;
        private PlayerMoveBehavior _moveBehavior;
        /// <summary>
        /// There are five entries, one per character index. Setup reads this array and the scale
        /// array with the same index as playerPrefabList.
        /// </summary>
        private readonly Vector3[] _prefabTransformPosition = { new Vector3(0.065f,-0.080f,0), new Vector3(0.008f,-0.143f,0), new Vector3(0.086f, -0.163f, 0), new Vector3(0f, -0.182f, 0), new Vector3(0, -0.163f, 0)};
        private readonly Vector3[] _prefabTransformScale = { new Vector3(0.5067131f,0.5067131f,1f), new Vector3(0.6009607f,0.6009607f,1f), new Vector3(1.228427f,1.228427f,1f), new Vector3(1.228294f,1.228294f,1f), new Vector3(0.7194999f,0.7194999f,1f)};

        [SerializeField] private SpriteRenderer playerSpriteRenderer;
        [SerializeField] private Material alphaMaterial;
        [SerializeField] private Material glowMaterial;
        [SerializeField] private GameObject[] playerPrefabList;
        [SerializeField] private AnimationClip[] idle;
        [SerializeField] private AnimationClip[] walk;
        [SerializeField] private AnimationClip[] death;
        [SerializeField] private AnimationClip[] resurrect;

        private Animator _playerAnimator;
        private Material _defaultMaterial;

        private int _glowLeanTweenId;
        private GameObject _currentCharacterPrefab;
        private GameObject _currentPlayerGameObject;
        private CubismRenderer[] _cubismRendererList;
        private Material[] _defaultMaterialList;
        private int _immortalFrameAlphaLeanTweenId;

        private void Awake()
        {
            if (playerSpriteRenderer != null)
            {
                // Until Setup runs, SetFlipX flips the sprite renderer's object.
                _defaultMaterial = playerSpriteRenderer.sharedMaterial;
                _currentPlayerGameObject = playerSpriteRenderer.gameObject;
            }
        }

        public void Setup(PlayerMoveBehavior moveBehavior)
        {
            _moveBehavior = moveBehavior;
            var characterIndex = (int) ConstantData.CharacterEnum;
            // The pool is looked up by the prefab's name.
            _currentCharacterPrefab = MasterObjectPooler.Instance.GetObject(playerPrefabList[characterIndex].name);
            _currentCharacterPrefab.transform.SetParent(transform);
            _currentCharacterPrefab.transform.localPosition = _prefabTransformPosition[characterIndex];
            _currentCharacterPrefab.transform.localScale = _prefabTransformScale[characterIndex];
            _playerAnimator = _currentCharacterPrefab.GetComponent<Animator>();
            // From here on SetFlipX flips the pooled prefab instead of the sprite renderer.
            _currentPlayerGameObject = _currentCharacterPrefab;
            SetupDefaultMaterial();
        }

        private void SetupDefaultMaterial()
        {
            _cubismRendererList = _currentCharacterPrefab.GetComponentsInChildren<CubismRenderer>();
            // Default materials are saved in the same order as the renderers, so ResetMaterial can
            // restore them by index.
            _defaultMaterialList = new Material[_cubismRendererList.Length];
            for (var i = 0; i < _cubismRendererList.Length; i++)
            {
                _defaultMaterialList[i] = _cubismRendererList[i].Material;
            }
        }

        public SpriteRenderer GetSpriteRenderer()
        {
            return playerSpriteRenderer;
        }

        public void SetFlipX(bool isFlip)
        {
            var flipValue = 1;
            if (isFlip)
            {
                flipValue = -1;
            }
            // The absolute x keeps the size and sets only the sign. For example, an x of 1.228427
            // with isFlip true becomes -1.228427, and a second call with true leaves it at
            // -1.228427 instead of flipping back.
            _currentPlayerGameObject.transform.localScale = new Vector3(Mathf.Abs(_currentPlayerGameObject.transform.localScale.x) * flipValue, _currentPlayerGameObject.transform.localScale.y, _currentPlayerGameObject.transform.localScale.z);
        }

        public float GetAnimationLength(PlayerAnimationEnum animationName)
        {
            var characterIndex = (int) ConstantData.CharacterEnum;
            switch (animationName)
            {
                case PlayerAnimationEnum.Idle:
                    return idle[characterIndex].length;
                case PlayerAnimationEnum.Move:
                    return walk[characterIndex].length;
                case PlayerAnimationEnum.Death:
                    return death[characterIndex].length;
                case PlayerAnimationEnum.Resurrect:
                    return resurrect[characterIndex].length;
                default:
                    // Unlisted animations report zero length, and PlayAnimation plays nothing for
                    // them.
                    return 0;
            }
        }

        public void PlayAnimation(PlayerAnimationEnum animationName)
        {
            var characterIndex = (int) ConstantData.CharacterEnum;
            switch (animationName)
            {
                case PlayerAnimationEnum.Idle:
                    OnPlayAnimation(idle[characterIndex]);
                    break;
                case PlayerAnimationEnum.Move:
                    OnPlayAnimation(walk[characterIndex]);
                    break;
                case PlayerAnimationEnum.Death:
                    OnPlayAnimation(death[characterIndex]);
                    break;
                case PlayerAnimationEnum.Resurrect:
                    OnPlayAnimation(resurrect[characterIndex]);
                    break;
            }
        }

        public void StartImmortalFrameAnimation(float frameDuration)
        {
            // Cancelling the earlier timer makes overlapping calls restart the effect from now.
            LeanTweenHelper.CheckAndCancelLeanTween(_immortalFrameAlphaLeanTweenId);

            SetCubismMaterial(alphaMaterial);
            // The alpha material is removed after three quarters of the duration: a duration of 2
            // seconds restores the defaults after 1.5 seconds.
            _immortalFrameAlphaLeanTweenId = LeanTween.delayedCall(frameDuration * 0.75f, StopImmortalFrameAnimation).id;
        }

        public void StopImmortalFrameAnimation()
        {
            ResetMaterial();
        }

        public void ResetMaterial()
        {
            // Does nothing before Setup or after ClearCubism, when the renderer list is null.
            if (_cubismRendererList == null)
                return;
            for (var i = 0; i < _cubismRendererList.Length; i++)
            {
                _cubismRendererList[i].Material = _defaultMaterialList[i];
            }
        }

        public void StartGlowMaterial()
        {
            // Cancels a pending immortal-frame restore so it cannot swap the defaults back in
            // while the glow runs.
            LeanTweenHelper.CheckAndCancelLeanTween(_immortalFrameAlphaLeanTweenId);
            SetCubismMaterial(glowMaterial);
            // The glow ramps up over _changeGlowDuration and then DelayEndGlow holds it before the
            // ramp-down.
            _glowLeanTweenId = LeanTween.value(0, 1, _changeGlowDuration).setOnUpdate(OnGlowChange).setOnComplete(DelayEndGlow).id;
        }

        private void DelayEndGlow()
        {
            // The hold is BurstDuration minus both ramps, so the glow lasts BurstDuration in
            // total. With 0.35-second ramps and a burst of 3 seconds, the hold would be 2.3
            // seconds.
            _glowLeanTweenId = LeanTween.delayedCall(Globals.BurstDuration - _changeGlowDuration * 2, StopGlowMaterial).id;
        }

        private void OnGlowChange(float value)
        {
            // At value 0 both properties are 1, and at value 1 they are 3 and 1.5. The serialized
            // material is written directly, so every renderer using it changes together.
            glowMaterial.SetFloat("_Threshold_W", 1 + 2 * value);
            glowMaterial.SetFloat("_Saturation", 1 + 0.5f * value);
        }

        public void StopGlowMaterial()
        {
            // Ramps back down and then restores each renderer's default material.
            _glowLeanTweenId = LeanTween.value(1, 0, _changeGlowDuration).setOnUpdate(OnGlowChange).setOnComplete(ResetMaterial).id;
        }

        private void SetCubismMaterial(Material material)
        {
            // Relies on Setup having filled _cubismRendererList.
            foreach (var cubismRenderer in _cubismRendererList)
            {
                cubismRenderer.Material = material;
            }
        }

        private void OnPlayAnimation(AnimationClip animationClip)
        {
            // Animator.Play takes a state name, so the animator's state must be named after the
            // clip.
            _playerAnimator.Play(animationClip.name);
        }

        public void ClearCubism()
        {
            if (_currentCharacterPrefab != null)
            {
                ResetMaterial();
                // Materials are restored before release so the pooled prefab goes back with its
                // defaults.
                _currentCharacterPrefab.GetComponent<PoolableMonoBehaviour>().Release();
                _currentCharacterPrefab = null;
                _playerAnimator = null;
                _cubismRendererList = null;
                _defaultMaterialList = null;
            }
            // Cancelling the pending tweens stops their callbacks from reapplying materials after
            // the references are cleared.
            LeanTweenHelper.CheckAndCancelLeanTween(_immortalFrameAlphaLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_glowLeanTweenId);
            ResetMaterial();
        }
    }
}
