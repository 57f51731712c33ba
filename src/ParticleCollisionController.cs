/*
 * At each point where this object's particles hit another object, triggers an explosion through
 * the assigned MetaAudioController, passing the big flag along.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleCollisionController : MonoBehaviour {

    public MetaAudioController mac; // attach your MetaAudioController to this
    public bool big;
    ParticleSystem ps;
    List<ParticleCollisionEvent> colEvents;

    void Start() {
        ps = GetComponent<ParticleSystem>();
        colEvents = new List<ParticleCollisionEvent>();
    }

    void OnParticleCollision(GameObject other) {

        // Fills the reused list with the collision events against other, so a single callback can
        // trigger several explosions.
        ParticlePhysicsExtensions.GetCollisionEvents(ps, other, colEvents);
        for (int i = 0; i < colEvents.Count; i++) {
            mac.EmitParticleExplosion(colEvents[i].intersection, big);
        }
           
    }
}
