// Stand-in for Unity's rendering components: Renderer, MeshRenderer, TrailRenderer, MeshFilter,
// Camera, Canvas, CanvasGroup and Gizmos. Nothing is drawn; they hold the values src sets.
using UnityEngine.UI;

namespace UnityEngine {
    public class Renderer : Component {
        public Material material { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer {
        public float time { get; set; } = 5f;
    }

    public sealed class MeshFilter : Component {
        public Mesh mesh { get; set; }
    }

    /// An orthographic camera looking down +z.
    public sealed class Camera : Behaviour {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// The first camera in the loaded scenes; one is made if there is none.
        public static Camera main {
            get {
                Camera c = FindObjectOfType<Camera>();
                if (c == null) {
                    GameObject go = new GameObject("Main Camera");
                    go.tag = "MainCamera";
                    c = go.AddComponent<Camera>();
                }
                return c;
            }
        }

        /// (0,0) is the bottom-left of the view, (1,1) the top-right; z is the distance in front.
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float h = orthographicSize, w = h * aspect;
            Quaternion r = transform.rotation;
            return transform.position + r * Vector3.right * ((position.x - 0.5f) * 2f * w)
                + r * Vector3.up * ((position.y - 0.5f) * 2f * h) + r * Vector3.forward * position.z;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// A root screen-space canvas is sized to the screen divided by its CanvasScaler's factor.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour {
        RenderMode m_RenderMode;

        public RenderMode renderMode {
            get { return m_RenderMode; }
            set { m_RenderMode = value; if (isActiveAndEnabled) CanvasUpdateRegistry.DriveCanvas(this); }
        }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;

        public bool isRootCanvas {
            get {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        void OnEnable() { CanvasUpdateRegistry.DriveCanvas(this); }
    }

    public sealed class CanvasGroup : Behaviour {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    /// Editor drawing: does nothing here.
    public sealed class Gizmos {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter, MiddleRight }

    [System.Serializable]
    public class RectOffset {
        public int left, right, top, bottom;
        public RectOffset() { }
    }
}
