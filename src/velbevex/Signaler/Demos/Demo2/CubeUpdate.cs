/*
 * Serializable demo signal carrying a text label and a color for a cube.
 */
using System;
using UnityEngine;

namespace velbevex.Signaler.Demos.Demo2
{
    [Serializable]
    public struct CubeUpdate
    {
        public string text;
        public Color color;
    }
}
