/*
 * Serializable pair of PuppeteerBaseManager endpoints, set in the inspector, that names two
 * objects to link.
 */
using System;
using UnityEngine;

namespace EnemiesSystem.Boss.Puppeteer
{
    [Serializable]
    public struct PuppeteerArenaGroupLinkStruct
    {
        public PuppeteerBaseManager linkGameObject1;
        public PuppeteerBaseManager linkGameObject2;
    }
}
