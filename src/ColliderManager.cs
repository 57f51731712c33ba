/*
 * Tracks whether an object tagged as the player is inside this 2D trigger. Entering sets the flag
 * and exiting clears it. Awake and OnDisable also clear it, so a re-enabled object starts with no
 * hit.
 */
using UnityEngine;
using Utilities;

public class ColliderManager : MonoBehaviour
{
    private bool _isPlayerHit = false;

    private void Awake()
    {
        _isPlayerHit = false;
    }

    public bool GetIsPlayerHit()
    {
        return _isPlayerHit;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == Globals.PlayerTag)
            _isPlayerHit = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == Globals.PlayerTag)
            _isPlayerHit = false;
    }

    private void OnDisable()
    {
        _isPlayerHit = false;
    }
}
