/*
 * Serializable pairing of a chest GameObject with its indicator GameObject.
 */
using System;
using UnityEngine;

namespace ItemSystem
{
  [Serializable]
  public struct ChestGroupStruct 
  {
    public GameObject chestGameObject;
    public GameObject indicatorGameObject;
  }
}
