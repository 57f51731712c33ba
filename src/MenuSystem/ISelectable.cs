using UnityEngine;

namespace MenuSystem
{
    /// <summary>
    /// Implemented by menu items that a menu can highlight and pick by index.
    /// </summary>
    public interface ISelectable
    {
        GameObject GameObject();
        /// <summary>
        /// This function also use when creating the "ISelectable" object to setup specific value
        /// </summary>
        void Setup( int index, IButtonOwner buttonOwner );
        void SetSelected();
        void SetUnSelected();
    }
}
