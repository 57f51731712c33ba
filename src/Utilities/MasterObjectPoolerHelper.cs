/*
 * Takes an object by name from the MOP2 master pool, places it at a 2D position with z set to 0,
 * and parents it under ConstantData.entityHolder.
 */
using QFSW.MOP2;
using UnityEngine;

namespace Utilities
{
    public static class MasterObjectPoolerHelper
    {
        public static GameObject GetNewObject(string objectName, Vector2 position)
        {
            var newObject = MasterObjectPooler.Instance.GetObject(objectName);
            
            newObject.transform.position = position;
            // SetParent keeps the world position by default, so the position set above survives
            // re-parenting.
            newObject.transform.SetParent(ConstantData.entityHolder);

            return newObject;
        }
    }
}
