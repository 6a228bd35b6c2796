// Stand-in for the Unity engine: renderers, materials, textures, shaders, the screen, cameras, gizmos and particles (state only, no drawing).
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored here, while Unity's Texture2D keeps them as the texture's
        /// size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        [SerializeField] private Texture _mainTexture;

        public Texture mainTexture
        {
            get { return _mainTexture; }
            set { _mainTexture = value; }
        }

        /// <summary>
        /// Values set here are dropped, while a Unity material stores them so that GetColor and
        /// GetFloat can read them back.
        /// </summary>
        public void SetColor(string propertyName, Color color) { }

        public void SetFloat(string propertyName, float value) { }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _material;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        public static void EnableKeyword(string keyword) { }

        public static void DisableKeyword(string keyword) { }

        public static void SetGlobalColor(string propertyName, Color color) { }

        public static void SetGlobalFloat(string propertyName, float value) { }

        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }

        public static void WarmupAllShaders() { }
    }

    public static class Screen
    {
        // Unknown, as Unity answers when the device does not tell.
        public static float dpi
        {
            get { return 0f; }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }

        public void Stop() { }

        public void Clear() { }
    }
}
