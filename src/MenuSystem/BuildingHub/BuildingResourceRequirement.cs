/*
 * Serializable amounts of wood, iron and gold that a building requires.
 */
using System;

namespace MenuSystem.BuildingHub
{
    [Serializable]
    public struct BuildingResourceRequirement
    {
        public int RequiredWood;
        public int RequiredIron;
        public int RequiredGold;
    }
}
