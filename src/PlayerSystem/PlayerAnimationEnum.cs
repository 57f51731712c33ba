/*
 * Player animation states, numbered from Idle = 0 through Resurrect = 3.
 */
namespace PlayerSystem
{
    public enum PlayerAnimationEnum
    {
        Idle = 0, Move, Death, Resurrect
    }
}
