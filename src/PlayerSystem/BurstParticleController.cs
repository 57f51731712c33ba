/*
 * Shows a burst particle effect for the current character, taking it from the shared object pool
 * when switched on and releasing it when switched off. Awake fills the prefab list in Adventurer,
 * Hunter, Knight order and builds a parent-constraint reference. SetActiveParticle indexes that
 * list with the integer value of the current character enum and adds or removes the constraint
 * source along with the particle.
 */
using System.Collections.Generic;
using System.Linq;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    public class BurstParticleController : MonoBehaviour
    {
        [SerializeField] private GameObject adventureBurstParticlePrefab;
        [SerializeField] private GameObject hunterBurstParticlePrefab;
        [SerializeField] private GameObject knightBurstParticlePrefab;
        /// <summary>
        /// The order here must match the enum's integer values, because SetActiveParticle indexes
        /// this list with the cast enum.
        /// </summary>
        private readonly List<GameObject> _particleList = new List<GameObject>();
        private readonly PlayerCharacterEnum[] _characterEnumList = {PlayerCharacterEnum.Adventurer, PlayerCharacterEnum.Hunter, PlayerCharacterEnum.Knight};
        private RefStruct _refStruct;
        private bool _isActive;
        private GameObject _currentParticle;
        private void Awake()
        {
            _particleList.Add(adventureBurstParticlePrefab);
            _particleList.Add(hunterBurstParticlePrefab);
            _particleList.Add(knightBurstParticlePrefab);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void SetActiveParticle(bool isActive)
        {
            // Characters other than these three are ignored completely, and _isActive is left
            // unchanged for them.
            if (!_characterEnumList.Contains(ConstantData.CharacterEnum))
                return;
            var characterIndex = (int) ConstantData.CharacterEnum;
            // A repeated call with the same state does nothing, so the constraint source is added
            // or removed once per change.
            if (isActive == _isActive)
                return;
            _isActive = isActive;
            if (isActive)
            {
                ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
                // The pool is looked up by the prefab's name, not by the prefab reference.
                _currentParticle = MasterObjectPooler.Instance.GetObject(_particleList[characterIndex].name);
                _currentParticle.transform.SetParent(_refStruct.refGameObject.transform);
                // Zeroing the local position after parenting puts the particle exactly on the
                // reference object.
                _currentParticle.transform.localPosition = Vector3.zero;
            }
            else
            {
                ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
                // Covers switching off when no particle was ever taken.
                if (_currentParticle != null)
                {
                    _currentParticle.GetComponent<PoolableMonoBehaviour>().Release();
                    _currentParticle = null;
                }
            }
        }

        public void Reset()
        {
            SetActiveParticle(false);
        }
    }
}
