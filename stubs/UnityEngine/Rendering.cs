// Stand-in for Unity's rendering side (renderers, Sprite, Material, Camera, Animator): state only, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Returns the Material that was set, while Unity's renderer.material makes and returns a
        /// copy for that renderer on first read.
        /// </summary>
        public Material material { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object { }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds { get; private set; }
        /// <summary>
        /// Null until OverrideGeometry is called, while Unity always gives the sprite's generated
        /// mesh vertices and triangles.
        /// </summary>
        public Vector2[] vertices { get; private set; }
        public ushort[] triangles { get; private set; }

        // rect in pixels, pivot normalised; bounds in world units (pixels / pixelsPerUnit).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = rect.size / pixelsPerUnit;
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "",
                bounds = new Bounds(Vector2.Scale(size, new Vector2(0.5f, 0.5f) - pivot), new Vector3(size.x, size.y, 0.2f))
            };
        }

        public void OverrideGeometry(Vector2[] vertices, ushort[] triangles) { this.vertices = vertices; this.triangles = triangles; }
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        // Orthographic projection through the camera's viewport rect.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float ph = rect.height * Screen.height, unit = 2 * orthographicSize / ph;
            float cx = (rect.x + rect.width / 2) * Screen.width, cy = (rect.y + rect.height / 2) * Screen.height;
            return transform.position + transform.rotation * new Vector3((p.x - cx) * unit, (p.y - cy) * unit, p.z);
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == fullPathHash;
    }

    // Holds the state it is told; there is no controller, so triggers and parameters change no state.
    public sealed class Animator : Behaviour
    {
        [NonSerialized] int state;
        readonly HashSet<string> triggers = new();
        readonly Dictionary<string, bool> bools = new();

        public bool isInitialized => isActiveAndEnabled;
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => state = StringToHash(stateName);
        /// <summary>
        /// Ignores layer and normalizedTime, while Unity starts the state at that normalised time
        /// on that layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { if (stateNameHash != 0) state = stateNameHash; }
        /// <summary>
        /// Switches at once with no blend, unlike Unity, which fades over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { fullPathHash = state };
    }
}
