using System;

namespace SkillSystem
{
    /// <summary>
    /// Serializable so extra skill effects can be set in the Inspector.
    /// </summary>
    [Serializable]
    public struct AdditionAttribute
    {
        public bool isDestroyOtherBullet;
        public bool _isChain;
        public int pierceCount;  // -1 is infinity 
        public float knockBackDistance;
        /// <summary>
        /// Stun chance, read alongside stunDuration.
        /// </summary>
        public float stunPercent;
        public float stunDuration; // this value is the second that the enemy will wait before start moving.
        /// <summary>
        /// Used together with slowDuration.
        /// </summary>
        public float slowPower;
        public float slowDuration;
        public float spawnObjectDamageFrequency; // damage by spawn object per second
    }
}
