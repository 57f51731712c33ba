/*
 * Shows and hides enemies, map tiles and collectable items based on 2D trigger contact. While one
 * of them stays inside this object's trigger, its HandleRender is switched on, and when it leaves,
 * it is switched off. Objects with other tags or without a HandleRender are ignored.
 */
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    public class PlayerBorderController : MonoBehaviour
    {
        /// <summary>
        /// This runs every physics step during overlap. HandleRender's guard turns repeat calls
        /// into no-ops, and it re-shows objects whose delayed hide from OnEnable fired while they
        /// were inside.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (!gameObject.activeSelf)
                return;
            if (!(other.gameObject.CompareTag(Globals.EnemyTag) || other.gameObject.CompareTag(Globals.MapTileTag) || other.gameObject.CompareTag(Globals.CollectableItemTag)))
                return;
            // Only the collider's own object is searched, so HandleRender must sit on the same
            // object as the collider.
            var handleRender = other.GetComponent<HandleRender>();
            if ( handleRender == null)
                return;
            handleRender.OnEnterRender();
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!gameObject.activeSelf)
                return;
            if (!(other.gameObject.CompareTag(Globals.EnemyTag) || other.gameObject.CompareTag(Globals.MapTileTag) || other.gameObject.CompareTag(Globals.CollectableItemTag)))
                return;
            var handleRender = other.GetComponent<HandleRender>();
            if ( handleRender == null)
                return;
            handleRender.OnExitRender();
        }
    }
}
