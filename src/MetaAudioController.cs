using UnityEngine;

/// <summary>
/// Plays an explosion sound where a particle hit: each call spawns the big or the small sound
/// object at that point, which picks its own clip and removes itself when done.
/// </summary>
public class MetaAudioController : MonoBehaviour {

    public GameObject bigExplosionSound;
    public GameObject smallExplosionSound;

    public void EmitParticleExplosion(Vector3 position, bool big) {
        Instantiate(big ? bigExplosionSound : smallExplosionSound, position, Quaternion.identity);
    }
}
