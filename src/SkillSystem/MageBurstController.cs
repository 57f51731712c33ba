/*
 * Spins a ring of pooled damage areas around the player. A reference object, kept on the player
 * through a parent constraint, receives the projectiles as children. Update turns that object
 * while _isRotating is set, carrying the ring with it. Each projectile reports hits back here, and
 * every hit on a target that can take damage deals the flat Globals.BurstMageDamage.
 * OnFinishRotate tears the ring down, and it also runs on its own whenever no player is present.
 */
using System.Collections.Generic;
using UnityEngine;
using CombatSystem;
using Utilities;

namespace SkillSystem
{
    public class MageBurstController : MonoBehaviour, IBulletOwner
    {
        [SerializeField]
        private float baseAngle;
        [SerializeField]
        private Vector2 baseSizeVector2;
        [SerializeField]
        private float distanceFromPlayer;
        [SerializeField]
        private GameObject skillPrefab;
        [SerializeField]
        private float rotateSpeed;

        private RefStruct _refStruct;
        
        private bool _isRotating;
        private int _rotateLeanTweenId;

        private List<DamageEffectController> _damageEffectControllerList = new List<DamageEffectController>();

        private void Awake()
        {
            // Creates the reference object and its constraint once; ExecuteSkill adds the
            // constraint source that ties it to the player.
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void ExecuteSkill()
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            HandleSkill();
        }

        private void Update()
        {
            if (CombatHelper.GetIsHavePlayer() == false)
            {
                // Without a player, the ring is released every frame. On an empty list,
                // OnFinishRotate only resets the rotation.
                OnFinishRotate();
                return;
            }
            
            if (_isRotating == false)
            {
                return;
            }
            
            // Turns by rotateSpeed degrees per second about the reference object's forward axis,
            // so 180 gives a half turn each second.
            _refStruct.refGameObject.transform.Rotate(_refStruct.refGameObject.transform.forward * rotateSpeed * Time.deltaTime);
        }

        private void HandleSkill()
        {
            // A ring that is already spinning blocks a new one.
            if (_isRotating == true)
            {
                return;
            }
            
            var player = _refStruct.refGameObject.transform;
            // This is the angular step between projectiles, computed with integer division: 6
            // projectiles sit 60 degrees apart, while 7 sit 51 degrees apart.
            var numberOfProjectiles = 360 / Globals.BurstMageProjectileCount;
            
            for (var index = 0; index < Globals.BurstMageProjectileCount; index++)
            {
                var newProjectile = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, player.position);
                newProjectile.transform.position = player.position;
                newProjectile.transform.rotation = player.rotation * Quaternion.Euler(new Vector3(0, 0, baseAngle + (numberOfProjectiles * index)));
                // Each projectile is pushed out along its own up direction, placing it on a circle
                // of radius distanceFromPlayer.
                newProjectile.transform.position += newProjectile.transform.up * distanceFromPlayer;
                
                // Parenting to the reference object makes the rotation in Update move the whole
                // ring.
                newProjectile.transform.SetParent(_refStruct.refGameObject.transform);

                var damageEffectController = newProjectile.GetComponent<DamageEffectController>();

                damageEffectController.SetSlicedSpriteRendererSizeVector2(baseSizeVector2);
                // The default Setup starts the area's phases right away, with this controller as
                // owner.
                damageEffectController.Setup(this);
                _damageEffectControllerList.Add(damageEffectController);
            }
            
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);
            _isRotating = true;
        }

        public void OnFinishRotate()
        {
            _isRotating = false;

            foreach (var damageEffectController in _damageEffectControllerList)
            {
                damageEffectController.Release();
            }
            
            _damageEffectControllerList = new List<DamageEffectController>();
            // Rotation is zeroed so the next ring starts again from baseAngle.
            _refStruct.refGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var enemyScript = targetGameObject.GetComponent<IActor>();

            if (enemyScript.CanTakeDamage() == false)
            {
                return;
            }
            
            enemyScript.ReceiveDamage(Globals.BurstMageDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            
        }

        public void ResetVariable()
        {
            // Removes the player constraint source, then cancels the stored tween and tears down
            // the ring.
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            LeanTweenHelper.CheckAndCancelLeanTween(_rotateLeanTweenId);
            OnFinishRotate();
        }
    }
}
