/*
 * Destroys its GameObject timeToDestroy seconds after Start, two by default.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour {

    public float timeToDestroy = 2f;

    void Start () {
        Destroy(this.gameObject, timeToDestroy);
    }
}
