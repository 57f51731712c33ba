// Stand-in for Live2D Cubism's renderer components, namespace Live2D.Cubism.Rendering (own replacement written from the game's calls; plain components, no model is drawn).
using UnityEngine;

namespace Live2D.Cubism.Rendering
{
    /// <summary>One drawable of a Cubism model: the material it is drawn with.</summary>
    public class CubismRenderer : MonoBehaviour
    {
        [SerializeField] private Material _material;

        public Material Material
        {
            get => _material;
            set => _material = value;
        }
    }

    /// <summary>The render settings of a whole Cubism model: its opacity (0..1).</summary>
    public class CubismRenderController : MonoBehaviour
    {
        [SerializeField] private float _opacity = 1f;

        public float Opacity
        {
            get => _opacity;
            set => _opacity = Mathf.Clamp01(value);
        }
    }
}
