/*
 * Contract for player magic: execute it, report its type, take new attributes and reset state.
 */
using ItemSystem;
using MagicSystem;

namespace SkillSystem
{
    public interface IPlayerMagic
    {
        void ExecuteMagic();
        MagicTypeEnum MagicType();
        void UpdateMagicAttribute( MagicAttribute magicAttribute );
        void ResetVariable();
    }
}
