// Stand-in for the rest of UnityEngine that the scripts call: Debug, Time, Input, KeyCode,
// attributes, coroutine yields, Application, Resources and assets, renderers, audio, CanvasGroup,
// Camera and Physics (a top-down camera and box colliders), Gizmos, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to standard error rather than to the Unity console.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, A = 97, B = 98 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new();
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only the left button (0) can ever read as pressed here, whereas Unity also reports the
        /// other buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        readonly TaskCompletionSource<bool> done = new();
        internal bool isDone => done.Task.IsCompleted;
        internal Task Completion => done.Task;
        internal void Finish() => done.TrySetResult(true);
    }

    public static class Application
    {
        /// <summary>The game's data folder: by default the copy of src/Assets beside the build output.</summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes" };
        static readonly string[] imageExtensions = { ".png", ".jpg" };

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>Reads Application.dataPath/Resources/path: text files as TextAsset, images as a blank Sprite; a missing asset gives null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var basePath = Path.Combine(Application.dataPath, "Resources", path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                var file = textExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
                if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
            }
            if (typeof(T).IsAssignableFrom(typeof(Sprite)) && imageExtensions.Any(e => File.Exists(basePath + e)))
                return new Sprite { name = Path.GetFileName(path) } as T;
            return null;
        }
    }

    public class Renderer : Component
    {
        Material instance;
        /// <summary>
        /// On first read this makes and keeps a fresh white Material, whereas Unity copies the
        /// renderer's shared material.
        /// </summary>
        public Material material { get => instance ??= new Material(); set => instance = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Stand-in: nothing is heard; what plays stays observable.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip PlayOneShot was given, in order.</summary>
        public List<AudioClip> oneShots { get; } = new();
        /// <summary>The volume the last one-shot played at: the source's volume times its scale.</summary>
        public float oneShotVolume { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, because nothing plays; in Unity it turns false
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); oneShotVolume = volume * volumeScale; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>Stand-in: a camera looking straight down; screen point (x, y) is world (x, z).</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, transform.position.y, pos.y), Vector3.down);
    }

    public static class Physics
    {
        /// <summary>The nearest active box collider the ray enters (boxes are axis-aligned).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            // Only enabled box colliders on active objects count here, and each box ignores
            // rotation and parent scale, whereas Unity's Raycast tests every collider type in
            // world orientation. A ray that starts inside a box hits it here at distance 0, while
            // Unity does not detect a collider that contains the ray's origin.
            foreach (var box in Engine.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(b => b.enabled))
            {
                var s = box.transform.localScale;
                var half = new Vector3(box.size.x * s.x, box.size.y * s.y, box.size.z * s.z) * 0.5f;
                var c = box.transform.position + box.center;
                float tMin = 0, tMax = float.MaxValue;
                bool miss = false;
                foreach (var (o, d, lo, hi) in new[] {
                    (ray.origin.x, ray.direction.x, c.x - half.x, c.x + half.x),
                    (ray.origin.y, ray.direction.y, c.y - half.y, c.y + half.y),
                    (ray.origin.z, ray.direction.z, c.z - half.z, c.z + half.z) })
                {
                    if (d == 0) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (miss || tMin > tMax || tMin >= best) continue;
                best = tMin;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>Stand-in: gizmos are editor drawings; nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class JsonUtility
    {
        // Public and [SerializeField] fields, as Unity serialises them.
        static readonly JsonSerializerOptions options = new()
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { AddSerializeFields } },
        };
        static readonly JsonSerializerOptions indented = new(options) { WriteIndented = true };

        static void AddSerializeFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            foreach (var f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
            {
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        /// <summary>
        /// Unlike Unity's JsonUtility, which writes only serialisable fields, this also writes
        /// public properties, because System.Text.Json's default resolver includes them.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? indented : options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
