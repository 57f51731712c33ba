/*
 * Pooled chest that stores the drop group it was given and nudges itself away from the player
 * while it touches obstacle-tagged colliders. Awake links the child detector back to this
 * controller, and OnEnable resets the stored group on each reuse. The detector later reads that
 * group through GetChestGroupStruct when the chest is opened.
 */
using Assets.Scripts.CollectSystem;
using CombatSystem;
using ItemSystem;
using MenuSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace ChestSystem
{
    public class ChestController : PoolableMonoBehaviour
    {
        [SerializeField]
        private ChestDetector chestDetector;
        
        private ChestGroupStruct _chestGroupStruct;

        private float _moveDistance = 0.1f;
        
        private void Awake()
        {
            chestDetector.Setup(this);
        }

        private void OnEnable()
        {
            // A reused pooled chest starts with a fresh group until Setup runs, rather than
            // keeping the previous chest's group.
            _chestGroupStruct = new ChestGroupStruct();
        }

        public void Setup(ChestGroupStruct chestGroupStruct)
        {
            UIController.instance.ShowTutorial(TutorialEnum.Chest, false);
            _chestGroupStruct = chestGroupStruct;
        }

        public ChestGroupStruct GetChestGroupStruct()
        {
            return _chestGroupStruct;
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            HandleMoveChest(other.gameObject);
        }

        private void OnCollisionStay2D(Collision2D other)
        {
            HandleMoveChest(other.gameObject);
        }

        private void HandleMoveChest(GameObject otherGameObject)
        {
            if(otherGameObject.tag != Globals.ObstacleTag) return;
            // Unit vector from chest to player; the chest is moved against it.
            var direction = (CombatHelper.GetPlayerPositionVector2() - (Vector2)transform.position).normalized;
            // Moves 0.1 units away from the player on every stay callback. Example: chest (2,0),
            // player (0,0) gives direction (-1,0), so the new position is (2.1,0).
            gameObject.transform.position = (Vector2)transform.position - direction * _moveDistance;
        }
    }
}
