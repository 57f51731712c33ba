/*
 * Places a pooled Puppeteer arena and answers position queries about the group that arena chose.
 * SpawnArena must run first, because every query reads _currentArena.
 * GetRandomPositionInCurrentArena remembers the child it picked in _currentIndex.
 * GetOtherPositionInCurrentArena leaves that child out, and GetCurrentIndex reports it. OnDisable
 * returns the arena to its pool and clears that state.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerArenaController : MonoBehaviour
    {
        [SerializeField] private GameObject arena;
        private PuppeteerArenaManager _currentArena;

        /// <summary>
        /// Index of the last child chosen by GetRandomPositionInCurrentArena.
        /// </summary>
        private int _currentIndex;

        public void SpawnArena()
        {
            // Takes an object from the pooler by the prefab's name and places it at the arena
            // position from BoundHelper.
            var newArena = Utilities.MasterObjectPoolerHelper.GetNewObject(arena.name, CameraSystem.BoundHelper.GetArenaPosition());
            _currentArena = newArena.GetComponent<PuppeteerArenaManager>();
        }
        
        public PuppeteerArenaManager GetCurrentArenaManager()
        {
            return _currentArena;
        }
        
        public Vector3 GetRandomPositionInCurrentArena(int ignoreIndex = -1)
        {
            var arenaTransform = _currentArena.GetGroupStruct().groupParentGameObject;
            int childIndex = 0;
            // Random.Range with ints excludes the upper bound, so with 4 children the result is 0
            // to 3.
            if (ignoreIndex == -1)
            {
                childIndex = Random.Range(0, arenaTransform.transform.childCount);
            }
            else
            {
                // With an index to skip, the helper is asked for one value with ignoreIndex in its
                // exclusion list, and the first entry of the result is used.
                childIndex = Utilities.RandomHelper.GetRandomIntList(0, arenaTransform.transform.childCount, 1, new List<int>() { ignoreIndex })[0];
            }
            _currentIndex = childIndex;
            return arenaTransform.transform.GetChild(childIndex).transform.position;
        }

        public PuppeteerArenaGroupStruct GetGroupStruct()
        {
            return _currentArena.GetGroupStruct();
        }
        
        public List<GameObject> GetMultipleRandomBaseGameObjectInCurrentArena(int count)
        {
            var arenaTransform = _currentArena.GetGroupStruct().groupParentGameObject;
            // Picks count child indices from 0 up to the child count and returns those children.
            var randomIntArray = Utilities.RandomHelper.GetRandomIntList(0, arenaTransform.transform.childCount, count);

            var gameObjectList = new List<GameObject>();
            foreach (var index in randomIntArray)
            {
                gameObjectList.Add(arenaTransform.transform.GetChild(index).gameObject);
            }
            
            return gameObjectList;
        }

        public Vector3[] GetOtherPositionInCurrentArena()
        {
            var arenaTransform = _currentArena.GetGroupStruct().groupParentGameObject;
            List<Vector3> gameObjectList = new List<Vector3>();
            // With 4 children and _currentIndex 1, this returns the positions of children 0, 2 and
            // 3 in shuffled order.
            for (var index = 0; index < arenaTransform.transform.childCount; index++)
            {
                if (_currentIndex != index)
                {
                    gameObjectList.Add(arenaTransform.transform.GetChild(index).transform.position);
                }
            }
            Utilities.RandomHelper.Shuffle(gameObjectList);
            return gameObjectList.ToArray();
        }
        
        public int GetCurrentIndex()
        {
            return _currentIndex;
        }
        
        #region SCENE_MANAGEMENT

        public void OnDisable()
        {
            // Outside play mode there is no pooled arena to release.
            if (!Application.isPlaying)
            {
                return;
            }

            if (_currentArena != null)
            {
                _currentArena.Release();
            }

            _currentArena = null;
            _currentIndex = 0;
        }

        #endregion
    }
}
