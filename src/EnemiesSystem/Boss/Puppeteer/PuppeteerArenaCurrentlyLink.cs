/*
 * Holds one link between two PuppeteerBaseManager objects along with its stage-line controller and
 * LineRenderer; not Serializable.
 */
using UnityEngine;

namespace EnemiesSystem.Boss.Puppeteer
{
    public struct PuppeteerArenaCurrentlyLink
    {
        public  PuppeteerBaseManager linkGameObject1;
        public PuppeteerBaseManager linkGameObject2;
        
        public PuppeteerStageLineController areaGameObject;
        public LineRenderer particleGameObject;
    }
}
