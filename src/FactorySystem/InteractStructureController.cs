/*
 * Pooled structure that the player triggers by interacting, since it never auto-interacts, and
 * that can be used once. Setup supplies a detail saying what it does. OnInteract applies a heal,
 * experience or stat buff through PlayerDataManager, asks the factory to spawn a new structure
 * from the same detail, then releases itself. While it touches or overlaps an obstacle it is
 * pushed away from the player. OnDisable clears the detail and the used flag so a reused instance
 * starts fresh.
 */
using ItemSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;

namespace FactorySystem
{
    public class InteractStructureController : PoolableMonoBehaviour, IInteractable
    {
        private InteractStructureDetail _interactStructureDetail;
        private bool _isAlreadyInteract;
        private float _moveDistance = 0.1f;

        public bool GetIsInteractable()
        {
            return !_isAlreadyInteract;
        }

        public bool GetIsAutoInteract()
        {
            return false;
        }

        public void Setup(InteractStructureDetail interactStructureDetail)
        {
            _interactStructureDetail = interactStructureDetail;
        }

        public void OnInteract()
        {
            if (_isAlreadyInteract)
            {
                return;
            }

            // Set before acting, so any later call returns at the guard above.
            _isAlreadyInteract = true;

            // A type outside these three cases applies nothing, but the structure is still
            // replaced and released.
            switch (_interactStructureDetail.interactStructureType)
            {
                case InteractStructureType.Heal:
                    HandleHeal();
                    break;
                case InteractStructureType.Exp:
                    HandleExp();
                    break;
                case InteractStructureType.StatBuff:
                    HandleStatBuff();
                    break;
            }

            Debug.LogError(_interactStructureDetail.interactStructureType);
            // The same detail is passed on, so the new structure has the same type, value and
            // buffs.
            FactoryController.instance.SpawnNewStructure(_interactStructureDetail);
            base.Release();
        }

        private void HandleHeal()
        {
            PlayerDataManager.Instance.AddHealPlayer(_interactStructureDetail.value);
        }

        private void HandleExp()
        {
            PlayerDataManager.Instance.AddExpPlayer(_interactStructureDetail.value);
        }

        private void HandleStatBuff()
        {
            PlayerDataManager.Instance.AddBuffStat(_interactStructureDetail.playerStatBuff);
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
            if (otherGameObject.tag != Utilities.Globals.ObstacleTag) return;
            var playerPosition = CombatSystem.CombatHelper.GetPlayerPositionVector2();
            // Unit vector from this structure toward the player.
            var direction = (playerPosition - (Vector2) transform.position).normalized;
            // Subtracting moves it 0.1 units away from the player per callback. Example: with the
            // player to the right it moves 0.1 left.
            gameObject.transform.position = (Vector2) transform.position - direction * _moveDistance;
        }

        private void OnDisable()
        {
            // A default detail leaves the type at its default value and the buff array null until
            // the next Setup.
            _interactStructureDetail = new InteractStructureDetail();
            _isAlreadyInteract = false;
        }
    }
}
