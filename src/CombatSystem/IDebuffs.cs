/*
 * Contract for applying stun, bounce, slow and speed effects; SetSlow is the only one that takes
 * both a power and a duration.
 */
namespace CombatSystem
{
    public interface IDebuffs
    {
        void SetStun(float stunDuration);
        
        void SetBounce(float setBounceDistance);
        
        void SetSlow(float setSlowPower, float duration);
        
        void SetSpeed(float setSpeed);
    }
}
