/*
 * Builds the stage floor from the MapGenerationData chosen by ConstantData.StageIndex. CreateMap
 * lays a grid of random floor tiles inside a ring of border tiles around the origin, publishes map
 * and camera sizes through ConstantData, and schedules the nav mesh build. The arena is spawned
 * separately by CreateArena, and ClearMap destroys both the tiles and the arena.
 */
using System.Collections.Generic;
using Utilities;
using CameraSystem;
using FactorySystem;
using UnityEngine;

namespace MapSystem
{
    public class MapGenerator : MonoBehaviour
    {
        [SerializeField] private MapGenerationData[] mapGenerationDatas;

        private List<GameObject> _mapGameObjectList = new List<GameObject>();
        private GameObject _currentArena;

        private int _currentRowCount;
        private int _currentColumnCount;
        
        [SerializeField] private MapNavController navController;

        public MapGenerationData GetStageData(int index)
        {
            return mapGenerationDatas[index];
        }

        public void SetArenaSize()
        {
            // The sizes come from the prefab asset, not from a spawned arena. Both colliders must
            // be BoxCollider2D, or the casts throw.
            var arenaCollider = (BoxCollider2D)mapGenerationDatas[ConstantData.StageIndex].arenaPrefab.GetComponent<ArenaDamageZoneController>().BaseCollider;
            var arenaSafeZoneCollider = (BoxCollider2D)mapGenerationDatas[ConstantData.StageIndex].arenaPrefab.GetComponent<ArenaDamageZoneController>().SafeZoneCollider;
            
            BoundHelper.SetupArenaSize(arenaCollider.size.x, arenaCollider.size.y);
            BoundHelper.SetupArenaSafeZone(arenaSafeZoneCollider.size.x, arenaSafeZoneCollider.size.y);
        }

        public void CreateMap()
        {
            CreateTile();
            SetupNavMesh();
        }

        private void CreateTile()
        {
            var currentMapData = mapGenerationDatas[ConstantData.StageIndex];
            // Tile spacing uses the sprite size of the first floor prefab for every tile, border
            // pieces included.
            var size = currentMapData.mapPrefab[0].GetComponent<SpriteRenderer>();
            float sizeX = size.size.x;
            float sizeY = size.size.y;
            ConstantData.tileRow = currentMapData.rowCount;
            ConstantData.tileColumn = currentMapData.columnCount;
            ConstantData.cameraBoundXPerRow = sizeX;
            ConstantData.cameraBoundYPerColumn = sizeY;
            // mapSize covers only the inner floor tiles, not the border ring added below.
            ConstantData.mapSizeX = sizeX * currentMapData.rowCount;
            ConstantData.mapSizeY = sizeY * currentMapData.columnCount;

            var sideBorderType = 2;

            // Here a row count is the number of tiles along X and a column count the number along
            // Y. Adding 2 leaves room for one border tile on each side.
            _currentRowCount = currentMapData.rowCount + sideBorderType;
            _currentColumnCount = currentMapData.columnCount + sideBorderType;

            float startPositionX = 0;

            // Example: rowCount 3 gives 5 tiles across, so startPositionX is -2 × sizeX and the
            // centres run from -2 to +2 tile widths. A count of 4 also gives -2 × sizeX, so the
            // centres run from -2 to +1, one tile off centre.
            if (_currentRowCount % 2 == 0)
            {
                startPositionX = -sizeX * (_currentRowCount / 2);
            }
            else
            {
                startPositionX = -sizeX * ((_currentRowCount - 1) / 2);
            }

            float startPositionY = 0;

            if (_currentColumnCount % 2 == 0)
            {
                // Y starts at the top and goes down. columnCount 2 gives 4 tiles and
                // startPositionY 2 × sizeY, so the centres run from +2 down to -1 tile heights.
                startPositionY = sizeY * (_currentColumnCount / 2);
            }
            else
            {
                startPositionY = sizeY * ((_currentColumnCount - 1) / 2);
            }

            // x walks the tiles from top to bottom and y from left to right, matching the position
            // formulas below.
            for (int x = 0; x < _currentColumnCount; x++)
            {
                for (int y = 0; y < _currentRowCount; y++)
                {
                    var mapPrefab = currentMapData.mapPrefab[Random.Range(0, currentMapData.mapPrefab.Length)];
                    
                    // Later checks overwrite earlier ones, and the corner check runs last, so
                    // corners always get the blank prefab.
                    if (x == 0)
                    {
                        mapPrefab = currentMapData.topBorderPrefab;
                    }

                    if (y == 0)
                    {
                        mapPrefab = currentMapData.leftBorderPrefab;
                    }

                    if (y == _currentRowCount - 1)
                    {
                        mapPrefab = currentMapData.rightBorderPrefab;
                    }

                    if (x == _currentColumnCount - 1)
                    {
                        mapPrefab = currentMapData.bottomBorderPrefab;
                    }
                    
                    if ((x == 0 && y == 0) ||
                        (x == 0 && y == _currentRowCount - 1) ||
                        (x == _currentColumnCount - 1 && y == 0) ||
                        (x == _currentColumnCount - 1 && y == _currentRowCount - 1))
                    {
                        mapPrefab = currentMapData.blankPrefab;
                    }
                    
                    GameObject mapGameObject = Instantiate(mapPrefab, transform);
                    
                    float currentPositionX = startPositionX + (sizeX * y);
                    float currentPositionY = startPositionY - (sizeY * x);

                    mapGameObject.transform.position = new Vector2(currentPositionX, currentPositionY);
                    
                    _mapGameObjectList.Add(mapGameObject);
                }
            }
        }

        public void CreateArena()
        {
            _currentArena = Instantiate(mapGenerationDatas[ConstantData.StageIndex].arenaPrefab, transform);
            _currentArena.transform.position = new Vector3(
                BoundHelper.GetArenaPosition().x, 
                BoundHelper.GetArenaPosition().y, 
                0);
        }

        private void SetupNavMesh()
        {
            // Runs 0.2 seconds later through LeanTween, so the nav mesh build and the camera reset
            // happen after CreateMap has returned.
            LeanTween.delayedCall(0.2f, () =>
            {
                navController.SetupNavMesh();
                CameraController.Instance.ResetCamera();
            });
        }

        public void ClearMap()
        {
            for (int i = 0; i < _mapGameObjectList.Count; i++)
            {
                Destroy(_mapGameObjectList[i]);
            }
            
            _mapGameObjectList.Clear();

            ClearArena();
        }

        public void ClearArena()
        {
            if (_currentArena != null)
            {
                Destroy(_currentArena);
                _currentArena = null;
            }
        }
    }
}
