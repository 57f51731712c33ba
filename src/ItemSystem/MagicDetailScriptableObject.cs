/*
 * Asset describing one magic type, the magic types listed as its unlock requirement, and its
 * attribute entries.
 */
using UnityEngine;
using MagicSystem;

namespace ItemSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/MagicDetailScriptableObject", order = 3)]
    public class MagicDetailScriptableObject : ScriptableObject
    {
        public MagicTypeEnum MagicType;
        public MagicTypeEnum[] MagicUnlockRequire;
        public MagicAttribute[] MagicAttribute;
    }
}
