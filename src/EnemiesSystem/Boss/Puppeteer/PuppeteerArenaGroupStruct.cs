/*
 * Serializable pair: a parent whose children are the arena positions, and that group's patterns.
 */
using System;
using UnityEngine;

namespace EnemiesSystem.Boss.Puppeteer
{
    [Serializable]
    public struct PuppeteerArenaGroupStruct
    {
        public GameObject groupParentGameObject;
        public PuppeteerArenaGroupPatternStruct[] patternStructList;
    }
}
