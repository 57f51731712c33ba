/*
 * Holds two scene references for a Puppeteer base: a point whose position is handed out as the
 * link reference, and a link group object. The link group is hidden in Awake and returned for
 * callers to show.
 */
using CombatSystem;
using PlayerSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerBaseManager : MonoBehaviour
    {
        [SerializeField] private GameObject positionLaserRef;
        [SerializeField] private GameObject linkGroupGameObject;

        private void Awake()
        {
            linkGroupGameObject.SetActive(false);
        }

        public Vector2 GetLinkRefPosition()
        {
            return positionLaserRef.transform.position;
        }

        public GameObject GetLinkGroupGameObject()
        {
            return linkGroupGameObject;
        }
    }
}
