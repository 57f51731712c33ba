/*
 * When a collectable-tagged collider enters this trigger, an EXPGemController on it, if present,
 * starts following the player.
 */
using EXPSystem;
using Utilities;
using UnityEngine;

namespace PlayerSystem
{
    public class PlayerICollectableDetectionController : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Globals.CollectableItemTag)) return;
            
            var gemController = other.GetComponent<EXPGemController>();
            gemController?.StartFollowPlayer();
        }
    }
}
