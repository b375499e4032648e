// Stand-in for UnityEngine (rendering): Camera with the engine's projection formulas over Screen; Screen defaults to 1920x1080.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The new size applies at once and fullscreen is ignored in this stub, unlike Unity, where
        /// the switch takes effect when the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f, m_NearClipPlane = 0.3f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float m_Aspect = -1f;   // below 0: follows the pixel rect

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }
        public float aspect { get { return m_Aspect >= 0f ? m_Aspect : pixelRect.width / pixelRect.height; } set { m_Aspect = value; } }

        // Half the view's extent at distance 1 (a perspective camera).
        private Vector2 HalfExtent()
        {
            float h = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent();
            return new Vector3((local.x / (local.z * half.x) + 1f) * 0.5f, (local.y / (local.z * half.y) + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector2 half = HalfExtent();
            float nx = (position.x * 2f - 1f) * half.x, ny = (position.y * 2f - 1f) * half.y;
            Quaternion r = transform.rotation;
            Vector3 dir = new Vector3(nx, ny, 1f);
            return new Ray(transform.position + r * (dir * m_NearClipPlane), r * dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect p = pixelRect;
            return ViewportPointToRay(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
        }
    }
}
