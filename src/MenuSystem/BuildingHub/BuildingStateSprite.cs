/*
 * Serializable set of three sprites for one building state: normal, highlight and shadow.
 */
using System;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    [Serializable]
    public struct BuildingStateSprite
    {
        public Sprite buildingSprite;
        public Sprite buildingHighlightSprite;
        public Sprite buildingShadowSprite;
    }
}
