/*
 * An editor-made asset that describes one map. It holds the grid's row and column counts, the
 * candidate tile prefabs, the prefabs for the four borders and for blank and arena cells, and the
 * name, sprite and description the bestiary shows for the map.
 */
using UnityEngine;

namespace MapSystem
{
    [CreateAssetMenu(fileName = "Map Data", menuName = "ScriptableObjects/MapData/MapGenerationData", order = 1)]
    public class MapGenerationData : ScriptableObject
    {
        public int rowCount;
        public int columnCount;

        public GameObject[] mapPrefab;

        public GameObject topBorderPrefab;
        public GameObject leftBorderPrefab;
        public GameObject rightBorderPrefab;
        public GameObject bottomBorderPrefab;
        public GameObject blankPrefab;
        public GameObject arenaPrefab;

        [Header("Bestiary")]
        public string mapName;
        public Sprite mapBestiarySprite;
        [TextArea] public string mapDescription;
    }
}
