/*
 * Particle effect identifiers; Non = 0 is the default value.
 */
namespace Utilities
{
    public enum ParticleEnum
    {
        Non = 0, Dust, Shied, Rock, PlayerGetHit, EnemyExplosion
    }
}
