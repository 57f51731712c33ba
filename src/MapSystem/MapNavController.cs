using UnityEngine;
using UnityEngine.AI;

namespace MapSystem
{
    /// <summary>
    /// Bakes the navigation mesh over the map that MapGenerator has just laid, so enemy agents can
    /// find paths on the new tiles.
    /// </summary>
    public class MapNavController : MonoBehaviour
    {
        [SerializeField] private NavMeshSurface navMeshSurface;

        public void SetupNavMesh()
        {
            navMeshSurface.BuildNavMesh();
        }
    }
}
