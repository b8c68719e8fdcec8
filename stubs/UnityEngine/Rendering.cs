// Stand-in for the Unity engine: cameras with their projections, meshes, materials, textures,
// colliders and ray casts, and the animation components. Nothing is drawn; each keeps the state
// the code sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        public bool isOrthoGraphic
        {
            get { return orthographic; }
            set { orthographic = value; }
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Half the view's height at distance z in front of the camera.</summary>
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float h = HalfHeight(viewport.z);
            Vector3 local = new Vector3((viewport.x * 2f - 1f) * h * Aspect, (viewport.y * 2f - 1f) * h, viewport.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * Aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 viewport)
        {
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 screen)
        {
            return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(screen));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(world));
        }

        public Ray ViewportPointToRay(Vector3 viewport)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return ViewportPointToRay(ScreenToViewportPoint(screen));
        }
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            if (source == null) return;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; } = 2000;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size from a PNG or JPEG image and takes it, as decoding would.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                byte marker = data[i + 1];
                int length = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = data[i + 5] << 8 | data[i + 6];
                    width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at)
        {
            return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
        }

        public void Apply()
        {
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public Color32[] colors32
        {
            get { return Array.ConvertAll(colors, c => (Color32)c); }
            set { colors = Array.ConvertAll(value, c => (Color)c); }
        }

        public void MarkDynamic()
        {
        }

        public void Optimize()
        {
        }

        /// <summary>The box around the vertices in the mesh's own space.</summary>
        public Bounds bounds
        {
            get { return LocalBounds(); }
        }

        internal Bounds LocalBounds()
        {
            if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (Vector3 v in vertices)
            {
                lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>The world box around the mesh as the transform places it.</summary>
        internal Bounds WorldBounds(Transform t)
        {
            Bounds local = LocalBounds();
            Vector3 lo = local.min, hi = local.max;
            Vector3 a = t.TransformPoint(lo), b = a;
            for (int i = 1; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                a = new Vector3(Math.Min(a.x, p.x), Math.Min(a.y, p.y), Math.Min(a.z, p.z));
                b = new Vector3(Math.Max(b.x, p.x), Math.Max(b.y, p.y), Math.Max(b.z, p.z));
            }
            return new Bounds((a + b) * 0.5f, b - a);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        private Material materialValue;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        public Material material
        {
            get { return materialValue ?? (materialValue = sharedMaterial = new Material(sharedMaterial)); }
            set { materialValue = sharedMaterial = value; }
        }

        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.WorldBounds(transform) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        internal virtual Bounds WorldBounds()
        {
            Renderer r = GetComponent<Renderer>();
            return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float distance;
            hitInfo = new RaycastHit();
            if (!gameObject.activeInHierarchy || !WorldBounds().IntersectRay(ray, out distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { distance = distance, transform = transform, point = ray.GetPoint(distance) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Mesh box = new Mesh { vertices = new[] { center - size * 0.5f, center + size * 0.5f } };
            return box.WorldBounds(transform);
        }
    }

    public class MeshCollider : Collider
    {
        private Mesh mesh;

        /// <summary>As the engine gives a collider added beside a mesh filter: the filter's mesh,
        /// unless another is set.</summary>
        public Mesh sharedMesh
        {
            get
            {
                MeshFilter filter = mesh == null ? GetComponent<MeshFilter>() : null;
                if (filter != null) mesh = filter.sharedMesh;
                return mesh;
            }
            set { mesh = value; }
        }

        internal override Bounds WorldBounds()
        {
            return sharedMesh != null ? sharedMesh.WorldBounds(transform) : base.WorldBounds();
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Collider c = go.GetComponent<Collider>();
                RaycastHit hit;
                if (c != null && c.Raycast(ray, out hit, float.PositiveInfinity)) hits.Add(hit);
            }
            return hits.ToArray();
        }
    }

    /// <summary>Layers 0 to 7 are the engine's own; the project's named layers take the next free
    /// numbers as they are first asked for.</summary>
    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            int index = names.IndexOf(layerName);
            if (index >= 0) return index;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Count ? names[layer] : "";
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Pause(bool withChildren = true)
        {
            isPlaying = false;
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Plays a clip for its length; the art's clips are not here, so they last no time.</summary>
    public class Animation : Behaviour
    {
        private float playingUntil = -1f;

        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return playingUntil >= Time.time; } }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            playingUntil = Time.time + (clip != null && clip.name == animation ? clip.length : 0f);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        public void Stop()
        {
            playingUntil = -1f;
        }

        public void Rewind()
        {
        }
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Material material { get; set; }
    }

    public class AudioClip : Object
    {
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys { get; set; }

        /// <summary>The curve's value at the time: cubic Hermite between the keys around it, the
        /// end keys' values outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
