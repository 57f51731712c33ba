/*
 * Each frame while the object is active, this checks whether the player stands inside the arena
 * safe zone. Outside it, a timer builds up, and each time it reaches baseDamageInterval the damage
 * level rises by one, up to 11, and the player takes baseDamage times that level. Going back
 * inside resets the level to zero, but the timer keeps its value.
 */
using PlayerSystem;
using UnityEngine;

namespace MapSystem
{
    public class ArenaDamageZoneController : MonoBehaviour
    {
        [SerializeField] private float baseDamageInterval;
        [SerializeField] private float baseDamage;
        public Collider2D BaseCollider;
        public Collider2D SafeZoneCollider;
        
        private float _damageInterval;
        private float _damageLevel;
        private float _maxLevel = 11;
        private bool _isPlayerInside;
        
        private void Update()
        {
            if (!this.gameObject.activeSelf)
                return;
            
            
            _isPlayerInside = CameraSystem.BoundHelper.GetIsInArenaSafeZone(Utilities.ConstantData.player.transform.position);
            
            if (!_isPlayerInside)
            {
                if (_damageInterval >= baseDamageInterval)
                {
                    _damageInterval = 0;
                    
                    // The level is raised before damage is dealt, so the first tick already uses
                    // level 1. With baseDamage 5, ticks deal 5, 10, 15 and so on, capping at 55
                    // once the level reaches 11.
                    if (_damageLevel < _maxLevel)
                    {
                        _damageLevel++;
                    }

                    DealDamagePlayer();
                }
                else
                {
                    // The timer only grows in frames where no tick fires. The tick itself happens
                    // on the first frame after the threshold is reached.
                    _damageInterval += Time.deltaTime;
                }
            }
            else
            {
                _damageLevel = 0;
            }
        }

        private void DealDamagePlayer()
        {
            Utilities.ConstantData.player.GetComponent<PlayerStatusController>().ReceiveDirectDamage(baseDamage * _damageLevel);
        }
    }
}
