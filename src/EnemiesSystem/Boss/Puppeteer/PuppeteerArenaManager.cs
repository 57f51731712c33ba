/*
 * A pooled arena that shows one randomly chosen position group at a time. Awake and OnDisable hide
 * the children of every group. OnEnable runs only during gameplay; it picks one group and shows
 * its children, so each reuse from the pool can show a different layout. GetGroupStruct returns
 * the chosen group, which stays default until OnEnable has run in the gameplay state.
 */
using QFSW.MOP2;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerArenaManager : PoolableMonoBehaviour
    {
        [SerializeField] private PuppeteerArenaGroupStruct[] positionGroupListGameObject;
        private PuppeteerArenaGroupStruct _currentPositionGroup;
        private int _currentPatternIndex;

        private void Awake()
        {
            DeActiveAllChild();
        }

        private void OnEnable()
        {
            if (Utilities.ConstantData.currentGameState != Utilities.GameState.GameplayState)
            {
                return;
            }
            
            // Random.Range with ints excludes the upper bound, so any group in the array can be
            // chosen.
            var randomIndex = Random.Range(0, positionGroupListGameObject.Length);
            _currentPositionGroup = positionGroupListGameObject[randomIndex];
            
            var allChild = _currentPositionGroup.groupParentGameObject.transform;
            foreach (Transform child in allChild)
            {
                child.gameObject.SetActive(true);
            }
        }

        public PuppeteerArenaGroupStruct GetGroupStruct()
        {
            return _currentPositionGroup;
        }

        private void DeActiveAllChild()
        {
            foreach(var positionList in positionGroupListGameObject)
            {
                var allChild = positionList.groupParentGameObject.transform;
                foreach (Transform child in allChild)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        private void OnDisable()
        {
            DeActiveAllChild();
        }
        
    }
}
