/*
 * Keeps static camera, arena and safe-zone sizes and turns them into world-space Bounds for camera
 * clamping, the playable map and a boss arena. Callers set the sizes first through
 * SetupCameraSize, SetupArenaSize and SetupArenaSafeZone, and SetupBossArena then places the arena
 * around the player. GetCurrentMapBound returns the total map, or, while ConstantData.IsBossAlive
 * is set, the arena clipped to the total map. GetCurrentCameraBound gives the rectangle the camera
 * center is clamped to, and each bound getter also draws its rectangle with Debug.DrawLine.
 */
using CombatSystem;
using Utilities;
using UnityEngine;

namespace CameraSystem
{
    public static class BoundHelper 
    {
        private static float _cameraWidth;
        private static float _cameraHeight;
        private static float _arenaWidth;
        private static float _arenaSafeZoneWidth;
        private static float _arenaHeight;
        private static float _arenaSafeZoneHeight;
        /// <summary>
        /// Padding is subtracted from the map size to get the playable area and added back in the
        /// camera bound, so the camera rectangle works from the raw map size.
        /// </summary>
        private static float _mapBoundPaddingX = 1;
        private static float _mapBoundPaddingY = 1.8f;

        /// <summary>
        /// Arena center in world space; z stays 0 and only x and y are ever shifted.
        /// </summary>
        private static Vector3 _arenaCenter = new Vector2(0, 0);
        
        /// <summary>
        /// Extra width added to the camera clamp rectangle, so the camera may travel further on x
        /// than the map alone allows; the height counterpart is 0.
        /// </summary>
        private static float _cameraAddWidth = 3.9f;
        private static float _cameraAddHeight = 0;
        private static float _offSetChestX = 9;
        private static float _offSetChestY = 11;
        
        public static void SetupCameraSize(Camera mainCamera)
        {
            // orthographicSize is half the visible height; e.g. size 5 with aspect 16/9 gives
            // height 10 and width about 17.78.
            _cameraHeight = mainCamera.orthographicSize * 2;
            _cameraWidth = _cameraHeight * mainCamera.aspect;
        }

        public static void SetupArenaSize(float arenaWidth, float arenaHeight)
        {
            _arenaWidth = arenaWidth;
            _arenaHeight = arenaHeight;
        }

        public static void SetupArenaSafeZone(float arenaWidth, float arenaHeight)
        {
            _arenaSafeZoneWidth = arenaWidth;
            _arenaSafeZoneHeight = arenaHeight;
        }

        /// <summary>
        /// Reads the safe-zone size, so SetupArenaSafeZone must run first. Centers the arena on the
        /// player, then shifts each axis just enough to bring the safe zone back inside
        /// GetCurrentMapBound, which is the total map while no boss is alive; only one side is
        /// corrected per axis. E.g. player x -18, safe width 10, map min x -20: the zone's min is
        /// -23, so the center moves 3 right to -15.
        /// </summary>
        public static void SetupBossArena()
        {
            _arenaCenter = CombatHelper.GetPlayerPositionVector2();

            Vector2 arenaSafeZoneMinWorldPosition = new Vector2(_arenaCenter.x - _arenaSafeZoneWidth / 2, _arenaCenter.y - _arenaSafeZoneHeight / 2);
            Vector2 arenaSafeZoneMaxWorldPosition = new Vector2(_arenaCenter.x + _arenaSafeZoneWidth / 2, _arenaCenter.y + _arenaSafeZoneHeight / 2);

            if (arenaSafeZoneMinWorldPosition.x < GetCurrentMapBound().min.x)
            {
                _arenaCenter.x += Mathf.Abs(arenaSafeZoneMinWorldPosition.x - GetCurrentMapBound().min.x);
            }
            else if(arenaSafeZoneMaxWorldPosition.x > GetCurrentMapBound().max.x)
            {
                _arenaCenter.x -= Mathf.Abs(arenaSafeZoneMaxWorldPosition.x - GetCurrentMapBound().max.x);
            }

            if (arenaSafeZoneMinWorldPosition.y < GetCurrentMapBound().min.y)
            {
                _arenaCenter.y += Mathf.Abs(arenaSafeZoneMinWorldPosition.y - GetCurrentMapBound().min.y);
            }
            else if (arenaSafeZoneMaxWorldPosition.y > GetCurrentMapBound().max.y)
            {
                _arenaCenter.y -= Mathf.Abs(arenaSafeZoneMaxWorldPosition.y - GetCurrentMapBound().max.y);
            }
        }
        
        public static float GetCameraWidth()
        {
            return _cameraWidth;
        }

        public static float GetCameraHeight()
        {
            return _cameraHeight;
        }
        
        /// <summary>
        /// The padding cancels out, leaving map size minus camera width: mapSizeX 40 and width
        /// 17.78 give 22.22, and adding _cameraAddWidth 3.9 makes 26.12, so the camera center
        /// ranges about 13.06 either side.
        /// </summary>
        private static float GetCurrentCameraBoundX()
        {
            return GetCurrentMapBoundX() + _mapBoundPaddingX - _cameraWidth;
        }
        
        private static float GetCurrentCameraBoundY()
        {
            return GetCurrentMapBoundY() + _mapBoundPaddingY - _cameraHeight;
        }
        
        private static float GetCurrentMapBoundX()
        {
            return ConstantData.mapSizeX - _mapBoundPaddingX;
        }
        
        private static float GetCurrentMapBoundY()
        {
            return ConstantData.mapSizeY - _mapBoundPaddingY;
        }
        
        /// <summary>
        /// Bounds takes a full size, so the clamped center may sit at most half of each extent away
        /// from GetCenterPosition.
        /// </summary>
        public static Bounds GetCurrentCameraBound()
        {
            Vector3 center = GetCenterPosition();
            Bounds bound = new Bounds(center, new Vector3(GetCurrentCameraBoundX() + _cameraAddWidth, GetCurrentCameraBoundY() + _cameraAddHeight,1));
            DrawBounds(bound, Color.green, 0.1f);
            return bound;
        }
        
        /// <summary>
        /// Total playable area, map size minus padding on each axis, centered on GetCenterPosition.
        /// </summary>
        public static Bounds GetTotalMapBound()
        {
            Vector3 center = GetCenterPosition();
            return new Bounds(center, new Vector3(GetCurrentMapBoundX(), GetCurrentMapBoundY(), 1));
        }

        //Teleport Logic
        public static Vector2 GetInBoundPosition(Vector2 targetPosition)
        {
            // Tries the target itself, then mirrors it through the camera position on x, then on
            // y, then on both, returning the first candidate inside the total map; the last
            // candidate is returned without a check. E.g. camera (0,0), target (25,5), map max x
            // 20: (25,5) fails, so (-25,5) is tried next.
            Bounds bound = GetTotalMapBound();

            Vector2 cameraPosition = Camera.main.transform.position;
            Vector2 direction = targetPosition - cameraPosition;

            Vector2 newPosition = targetPosition;
            
            if (IsInBound(newPosition, bound))
            {
                return newPosition;
            }
            
            //X
            newPosition = targetPosition - new Vector2(direction.x * 2, 0);
            if (IsInBound(newPosition, bound))
            {
                return newPosition;
            }
            
            //Y
            newPosition = targetPosition - new Vector2(0, direction.y  * 2);
            if (IsInBound(newPosition, bound))
            {
                return newPosition;
            }
            
            //X and Y
            newPosition = targetPosition - new Vector2(direction.x * 2, direction.y * 2);
            return newPosition;
        }

        /// <summary>
        /// The comparisons are strict, so a point exactly on an edge counts as outside.
        /// </summary>
        private static bool IsInBound(Vector2 position, Bounds bounds)
        {
            return position.x > bounds.min.x && position.x < bounds.max.x && position.y > bounds.min.y &&
                   position.y < bounds.max.y;
        }
        
        /// <summary>
        /// While a boss is alive, the arena rectangle is clipped to the total map, with only one
        /// side per axis because of the else-if. E.g. total min x -20 and arena spanning -24 to -4:
        /// min becomes -20 and max stays -4.
        /// </summary>
        public static Bounds GetCurrentMapBound()
        {
            Bounds currentMapBound = GetTotalMapBound();
            
            if (ConstantData.IsBossAlive == true)
            {
                currentMapBound = new Bounds(_arenaCenter, new Vector3(_arenaWidth, _arenaHeight, 1));

                if (currentMapBound.min.x < GetTotalMapBound().min.x)
                {
                    currentMapBound.SetMinMax(new Vector2(GetTotalMapBound().min.x, currentMapBound.min.y),
                        new Vector2(currentMapBound.max.x, currentMapBound.max.y));
                }
                else if(currentMapBound.max.x > GetTotalMapBound().max.x)
                {
                    currentMapBound.SetMinMax(new Vector2(currentMapBound.min.x, currentMapBound.min.y),
                        new Vector2(GetTotalMapBound().max.x, currentMapBound.max.y));
                }
                
                
                if (currentMapBound.min.y < GetTotalMapBound().min.y)
                {
                    currentMapBound.SetMinMax(new Vector2(currentMapBound.min.x, GetTotalMapBound().min.y),
                        new Vector2(currentMapBound.max.x, currentMapBound.max.y));
                }
                else if(currentMapBound.max.y > GetTotalMapBound().max.y)
                {
                    currentMapBound.SetMinMax(new Vector2(currentMapBound.min.x, currentMapBound.min.y),
                        new Vector2(currentMapBound.max.x, GetTotalMapBound().max.y));
                }
            }
            
            DrawBounds(currentMapBound, Color.red, 0.1f);
            return currentMapBound;
        }

        /// <summary>
        /// Starts at the origin with the default camera z. It shifts half a row width left when
        /// tileRow is even and half a column height up when tileColumn is even; an odd count leaves
        /// that axis at 0.
        /// </summary>
        public static Vector3 GetCenterPosition()
        {
            Vector3 center = new Vector3(0, 0, Globals.CameraDefaultPosition.z);
            
            if (ConstantData.tileRow % 2 == 0)
            {
                center += new Vector3(ConstantData.cameraBoundXPerRow / 2 * -1, 0);
            }
            
            if (ConstantData.tileColumn % 2 == 0)
            {
                center += new Vector3(0, ConstantData.cameraBoundYPerColumn / 2);
            }
            
            return center;
        }

        public static Vector2 GetArenaPosition()
        {
            return _arenaCenter;
        }

        /// <summary>
        /// differenceX and differenceY are 0, so this is a strict inside test on the safe-zone
        /// rectangle centered on the arena; the rectangle is also drawn in black.
        /// </summary>
        public static bool GetIsInArenaSafeZone(Vector2 position)
        {
            Bounds arenaSafeZoneBound = new Bounds(_arenaCenter, new Vector2(_arenaSafeZoneWidth, _arenaSafeZoneHeight));
            float differenceX = 0;
            float differenceY = 0;

            DrawBounds(arenaSafeZoneBound, Color.black, 0.1f);
            return position.x < arenaSafeZoneBound.max.x - differenceX && 
                   position.x > arenaSafeZoneBound.min.x + differenceX && 
                   position.y < arenaSafeZoneBound.max.y - differenceY && 
                   position.y > arenaSafeZoneBound.min.y + differenceY;
        }
        
        /// <summary>
        /// Draws all twelve edges of the box; delay is how long the lines stay visible.
        /// </summary>
        private static void DrawBounds(Bounds b, Color color, float delay=0.1f)
        {
            // bottom
            var p1 = new Vector3(b.min.x, b.min.y, b.min.z);
            var p2 = new Vector3(b.max.x, b.min.y, b.min.z);
            var p3 = new Vector3(b.max.x, b.min.y, b.max.z);
            var p4 = new Vector3(b.min.x, b.min.y, b.max.z);
 
            Debug.DrawLine(p1, p2, color, delay);
            Debug.DrawLine(p2, p3, color, delay);
            Debug.DrawLine(p3, p4, color, delay);
            Debug.DrawLine(p4, p1, color, delay);
 
            // top
            var p5 = new Vector3(b.min.x, b.max.y, b.min.z);
            var p6 = new Vector3(b.max.x, b.max.y, b.min.z);
            var p7 = new Vector3(b.max.x, b.max.y, b.max.z);
            var p8 = new Vector3(b.min.x, b.max.y, b.max.z);
 
            Debug.DrawLine(p5, p6, color, delay);
            Debug.DrawLine(p6, p7, color, delay);
            Debug.DrawLine(p7, p8, color, delay);
            Debug.DrawLine(p8, p5, color, delay);
 
            //sides
            Debug.DrawLine(p1, p5, color, delay);
            Debug.DrawLine(p2, p6, color, delay);
            Debug.DrawLine(p3, p7, color, delay);
            Debug.DrawLine(p4, p8, color, delay);
        }
    }
}
