/*
 * Creates a child "Ref" object with an active ParentConstraint that does not constrain rotation,
 * and manages its one source, the player's transform. The object's name is the target's type name
 * with "Controller" replaced by "Ref", so EnemyController gives EnemyRef. HandleAddSource adds the
 * player only when one exists and no source is set yet. HandleRemoveSource removes the source at
 * index 0 when there is one.
 */
using CombatSystem;
using UnityEngine;
using UnityEngine.Animations;
using Object = System.Object;

namespace Utilities
{
    public static class ParentConstraintHelper
    {
        public static RefStruct SetupRefParentConstraint(MonoBehaviour target) {
            var refGameObject = new GameObject();
            refGameObject.name = target.GetType().Name.Replace("Controller", "Ref");
            refGameObject.transform.SetParent(target.transform);
            
            var parentConstraint = refGameObject.AddComponent<ParentConstraint>();
            // With rotationAxis set to Axis.None, the ref object follows the source without
            // copying its rotation.
            parentConstraint.constraintActive = true;
            parentConstraint.rotationAxis = Axis.None;

            var refStruct = new RefStruct {
                refGameObject = refGameObject,
                parentConstraint = parentConstraint
            };
            return refStruct;
        }

        public static void HandleAddSource(ParentConstraint parentConstraint) {
            // Checking sourceCount keeps repeated calls from adding the player more than once.
            if (CombatHelper.GetIsHavePlayer() && parentConstraint.sourceCount < 1) {
                parentConstraint.AddSource(new ConstraintSource {
                    sourceTransform = ConstantData.player.transform,
                    weight = 1f
                });
            }
        }
        
        public static void HandleRemoveSource(ParentConstraint parentConstraint) {
            if (parentConstraint != null && parentConstraint.sourceCount > 0) {
                parentConstraint.RemoveSource(0);
            }
        }
    }
}
