/*
 * Serializable drop entry giving a building-hub resource type, an integer drop chance and an
 * amount.
 */
using System;
using MenuSystem;

namespace CollectSystem
{
  [Serializable]
  public struct ResourceDropAttribute
  {
    public MenuSystem.BuildingHub.ResourceTypeEnum ResourceType;

    public int DropChance;

    public int Amount;
  }
}
