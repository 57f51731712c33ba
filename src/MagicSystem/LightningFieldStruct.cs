/*
 * Serializable pairing of a QFSW.MOP2 PoolableMonoBehaviour with an integer tween id.
 */
using System;
using QFSW.MOP2;

namespace MagicSystem
{
  [Serializable]
  public struct LightningFieldStruct
  {
    public PoolableMonoBehaviour poolableMonoBehaviour;
    public int skillLeanTweenId;
  }
}
