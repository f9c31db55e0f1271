// Stand-in for the Unity engine's rendering components: nothing is drawn; they keep their state, and Camera maps screen and world orthographically.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;
        [NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // As in the engine, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    mat = mat == null ? new Material() : new Material(mat);
                    instanced = true;
                }
                return mat;
            }
            set
            {
                mat = value;
                instanced = true;
            }
        }

        public Material sharedMaterial
        {
            get { return mat; }
            set
            {
                mat = value;
                instanced = false;
            }
        }

        public Bounds bounds
        {
            get
            {
                // A unit box scaled by the transform, whatever the sprite, mesh or line, unlike
                // Unity, whose bounds enclose what the renderer draws.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length)
                points[index] = position;
        }

        public Vector3 GetPosition(int index) { return points[index]; }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera (in creation order) on an active object, tagged MainCamera or named "Main Camera".
        public static Camera main
        {
            get
            {
                // The "Main Camera" name also qualifies here, unlike Unity, which goes only by the
                // MainCamera tag.
                foreach (Camera c in Engine.cameras)
                    if (!c.destroyed && c.enabled && (c.gameObject.CompareTag("MainCamera") || c.gameObject.name == "Main Camera")
                        && c.gameObject.activeInHierarchy && !c.gameObject.InPrefab)
                        return c;
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask;
            depth = other.depth;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Orthographic, looking along +z: screen (0,0) is the bottom left corner.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The orthographic flag and the camera's rotation are ignored, so a perspective or
            // turned camera maps as if it were orthographic and unrotated, unlike Unity.
            Vector3 c = transform.position;
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3(c.x + (position.x / pixelWidth - 0.5f) * w, c.y + (position.y / pixelHeight - 0.5f) * h, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3(((position.x - c.x) / w + 0.5f) * pixelWidth, ((position.y - c.y) / h + 0.5f) * pixelHeight, position.z - c.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "DrawingHidden", 8 }
        };

        // Unknown names get the next free layer from 9, the same for the whole run.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                // Unity returns -1 for a name not defined in the project; here the name is always
                // given a layer instead.
                layer = 9;
                while (layers.ContainsValue(layer))
                    layer++;
                layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                mask |= 1 << NameToLayer(n);
            return mask;
        }
    }
}
