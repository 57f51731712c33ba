// Stand-in for Unity's UnityEngine.Camera and AudioListener (plain engine replacement; no Unity code).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>
    /// A camera (nothing is drawn): projection settings and the conversions between world, viewport and screen
    /// points, computed from its transform, its orthographicSize (or field of view) and the aspect
    /// Screen.width / Screen.height.
    /// </summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_All = new List<Camera>();

        [SerializeField] private float m_OrthographicSize = 5f;
        /// <summary>
        /// A new camera here starts orthographic, while a Camera component added in Unity starts
        /// with perspective projection.
        /// </summary>
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_Depth = -1f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.SolidColor;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        private float m_Aspect = -1f;

        public Camera()
        {
            s_All.Add(this);
        }

        static Camera()
        {
            Host.WorldReset += () => s_All.RemoveAll(c => c.m_Destroyed);
        }

        private bool IsLive => !m_Destroyed && gameObject != null && isActiveAndEnabled;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                return s_All.FirstOrDefault(c => c.IsLive && c.gameObject.CompareTag("MainCamera"));
            }
        }

        /// <summary>
        /// Unity gives the camera that is rendering at that moment, which is null outside
        /// rendering; this stub always gives main.
        /// </summary>
        public static Camera current => main;

        public static int allCamerasCount => allCameras.Length;

        public static Camera[] allCameras
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                return s_All.Where(c => c.IsLive).ToArray();
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }

        public float depth { get => m_Depth; set => m_Depth = value; }

        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }

        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }

        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }

        /// <summary>Viewport rectangle, normalized (0..1) on the screen.</summary>
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
            set => m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }

        public int pixelWidth => Mathf.RoundToInt(m_Rect.width * Screen.width);

        public int pixelHeight => Mathf.RoundToInt(m_Rect.height * Screen.height);

        /// <summary>
        /// No dynamic resolution scaling is applied here, so the scaled sizes always equal
        /// pixelWidth and pixelHeight, as they do in Unity only while that scale is 1.
        /// </summary>
        public int scaledPixelWidth => pixelWidth;

        public int scaledPixelHeight => pixelHeight;

        /// <summary>Width over height of the view (pixelWidth / pixelHeight unless set).</summary>
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f;
            set => m_Aspect = value;
        }

        public void ResetAspect() => m_Aspect = -1f;

        /// <summary>Half the view's height at the given distance in front of the camera.</summary>
        private float HalfHeight(float distance) =>
            m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Viewport (0..1, z = distance in front of the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight(position.z);
            float halfW = halfH * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>World to viewport (0..1, z = distance in front of the camera).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z);
            float halfW = halfH * aspect;
            if (halfH == 0f || halfW == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        internal override void DestroyNow()
        {
            base.DestroyNow();
            s_All.Remove(this);
        }
    }

    /// <summary>The listener (no sound): the global volume and pause.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        /// <summary>Pauses every AudioSource that doesn't ignore the listener pause.</summary>
        public static bool pause { get; set; }
    }
}
