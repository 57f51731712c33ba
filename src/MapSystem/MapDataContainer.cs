/*
 * A ScriptableObject asset, made from the editor asset menu, that holds a list of map generation
 * data assets.
 */
using UnityEngine;

namespace MapSystem
{
    [CreateAssetMenu(fileName = "Map Data", menuName = "ScriptableObjects/MapData/MapDataContainer", order = 2)]
    public class MapDataContainer : ScriptableObject
    {
        public MapGenerationData[] dataList;
    }
}
