/*
 * Serializable list of link entries that together make up one arena pattern.
 */
using UnityEngine;

namespace EnemiesSystem.Boss.Puppeteer
{
    [System.Serializable]
    public class PuppeteerArenaGroupPatternStruct
    {
        public PuppeteerArenaGroupLinkStruct[] groupLinkStruct;
    }
}
