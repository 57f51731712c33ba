/*
 * A singleton MonoBehaviour that eases the camera toward a target clamped to BoundHelper's camera
 * bound and derives spawn radii from the camera size. Start calls RecalculateCameraSize, which
 * feeds the camera size into BoundHelper before size and bound queries give useful values. The
 * other methods read those sizes for visibility tests, resets and random positions around the
 * view.
 */
using Utilities;
using UnityEngine;

namespace CameraSystem
{
    public class CameraController : MonoBehaviour
    {
        public static CameraController Instance;
        
        [SerializeField] private Camera cameraObj;
        [SerializeField] private AudioListener audioListener;
        [SerializeField] private float spawnRadiusExtends = 2;
        [SerializeField] private float differenceBetweenMinAndMax = 3;
        [SerializeField, Range(1f,10f)] private float smoothFactor;
        
        private void Awake()
        {
            // A duplicate destroys only this component, not its GameObject, and the first Instance
            // stays.
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
        }
        
        private void Start()
        {
            RecalculateCameraSize();
        }

        public void RecalculateCameraSize()
        {
            BoundHelper.SetupCameraSize(cameraObj);
            // Half the larger view dimension plus spawnRadiusExtends: a 17.78 by 10 view with
            // extends 2 gives 10.89, and the max radius adds differenceBetweenMinAndMax, giving
            // 13.89 with the default 3.
            ConstantData.spawnRadius = (BoundHelper.GetCameraWidth() > BoundHelper.GetCameraHeight() ? BoundHelper.GetCameraWidth() / 2 : BoundHelper.GetCameraHeight() / 2) + spawnRadiusExtends;
            ConstantData.maxSpawnRadius = ConstantData.spawnRadius + differenceBetweenMinAndMax;
        }

        public void MoveCamera(Vector3 playerPosition)
        {
            Vector3 clampPosition = CheckCameraBound(playerPosition);
            // Each frame the camera covers a fraction smoothFactor*deltaTime of the remaining
            // distance, so it eases in; the audio listener jumps to the clamped target at once
            // instead.
            transform.position = Vector3.Lerp(transform.position,clampPosition,smoothFactor * Time.deltaTime);
            audioListener.transform.position = clampPosition;
        }
        
        /// <summary>
        /// Clamps each axis to the bounds independently and forces the default camera z.
        /// </summary>
        private Vector3 CheckCameraBound(Vector3 targetPosition)
        {
            float x = targetPosition.x;
            float y = targetPosition.y;
            Bounds bounds = BoundHelper.GetCurrentCameraBound();

            if (targetPosition.x > bounds.max.x)
            {
                x = bounds.max.x;
            }

            if (targetPosition.x < bounds.min.x)
            {
                x = bounds.min.x;
            }

            if (targetPosition.y > bounds.max.y)
            {
                y = bounds.max.y;
            }

            if (targetPosition.y < bounds.min.y)
            {
                y = bounds.min.y;
            }
            
            return new Vector3(x, y, Globals.CameraDefaultPosition.z);
        }
        
        public bool IsInsideCamera(GameObject targetObj, float extendsX = 0, float extendsY = 0)
        {
            float x = targetObj.transform.position.x;
            float y = targetObj.transform.position.y;
            
            // Strict test against the view rectangle around the camera's current position, widened
            // by extendsX and extendsY on each side.
            return (x < transform.position.x + BoundHelper.GetCameraWidth() / 2 + extendsX && x > transform.position.x - BoundHelper.GetCameraWidth() / 2 - extendsX) && (y < transform.position.y + BoundHelper.GetCameraHeight() / 2  + extendsY && y > transform.position.y - BoundHelper.GetCameraHeight() / 2 - extendsY);
        }

        public void ResetCamera()
        {
            transform.position = new Vector3(BoundHelper.GetCenterPosition().x, BoundHelper.GetCenterPosition().y,
                Globals.CameraDefaultPosition.z);
            audioListener.transform.position = transform.position;
        }
        
        public Vector2 GetRandomPositionAroundCameraCenter(float minDistance, float maxDistance)
        {
            Vector3 center = transform.position;
            float radius = Random.Range(minDistance, maxDistance);
            if (minDistance == maxDistance) radius = minDistance;
            // Angle is in degrees; with Sin for x and Cos for y, 0 points straight up and angles
            // run clockwise.
            float angle = Random.value * 360;
            Vector2 result;
            result.x = center.x + radius * Mathf.Sin(angle*Mathf.Deg2Rad);
            result.y = center.y + radius * Mathf.Cos(angle*Mathf.Deg2Rad);

            // A point leaving the total map on an axis moves to the center plus or minus a full
            // view size and the Globals offset, toward the side away from the crossed edge, with
            // no second bound check.
            if (result.x <= BoundHelper.GetTotalMapBound().min.x)
            {
                result.x = center.x + BoundHelper.GetCameraWidth() + Globals.AddTeleportPositionX;
            }
            else if (result.x >= BoundHelper.GetTotalMapBound().max.x)
            {
                result.x = center.x - BoundHelper.GetCameraWidth() - Globals.AddTeleportPositionX;
            }
            
            if (result.y <= BoundHelper.GetTotalMapBound().min.y)
            {
                result.y = center.y + BoundHelper.GetCameraHeight() + Globals.AddTeleportPositionY;
            }
            else if (result.y >= BoundHelper.GetTotalMapBound().max.y)
            {
                result.y = center.y - BoundHelper.GetCameraHeight() - Globals.AddTeleportPositionY;
            }
            
            return result;
        }
    }
}
