/*
 * Every menu screen type, plus a serializable entry that pairs one type with whether its start
 * animation plays.
 */
using System;
using UnityEngine;

namespace MenuSystem
{
    public enum UIType 
    {
        Non = 0, MainMenu, BuildingHub, TownHall, Blacksmith, Marketplace, Temple, Tavern, Bestiary, Option, Prepare, GameplayHUD, ItemSelection, ChestOpenMenu, PauseMenu, SummaryScreen, CharacterSelection, WeaponSelection, Windmill, StageSelection, Confirmation,
        /// <summary>
        /// Values are implicit, so Tutorial is 23; inserting a name earlier renumbers every later
        /// one and changes stored UIType values.
        /// </summary>
        OK, Credits, Tutorial // Add a new UI type name here.
        
    }

    [Serializable]
    public struct UiQueueStruct
    {
        public UIType uiType;
        public bool isPlayStartAnimation;
    }
}
