// Stand-in for the Unity player loop: object registry, life cycle (Awake/OnEnable/Start/Update),
// coroutines, end-of-frame Destroy, scene loading with builders the host registers, and a
// SynchronizationContext whose posts run between frames (so `await` resumes on the loop's thread).
// The example program and the tests drive it: AddScene, LoadScene, Frame, Run, PressKey, MouseDown.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        class FrameContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<(SendOrPostCallback, object)> posts = new();
            public override void Post(SendOrPostCallback d, object state) => posts.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        class RunningCoroutine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new();
            public object waitingOn;
            public Coroutine handle;
        }

        static FrameContext context = new();
        static readonly List<GameObject> objects = new();
        static readonly List<RunningCoroutine> coroutines = new();
        static readonly List<Object> destroyQueue = new();
        static readonly Dictionary<string, Action> builders = new();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int suspendAwake;
        static string pendingScene;
        static double lastFrame;

        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad");
        internal static Scene ActiveScene = new Scene("");
        internal static IEnumerable<GameObject> Live => objects.Where(g => !g.destroyed);

        static Engine()
        {
            TaskScheduler.UnobservedTaskException += (_, e) => Debug.LogException(e.Exception);
        }

        /// <summary>Registers the builder that creates a scene's objects (the scene file's part).</summary>
        public static void AddScene(string name, Action build) => builders[name] = build;

        /// <summary>Loads a scene now, as the player does for its first scene.</summary>
        public static void LoadScene(string name)
        {
            Enter();
            var build = builders[name];
            var old = ActiveScene;
            foreach (var go in objects.Where(g => g.scene == old && g.transform.parent == null).ToList()) DestroyNow(go);
            ActiveScene = new Scene(name);
            suspendAwake++;
            int first = objects.Count;
            try { build(); }
            finally { suspendAwake--; }
            foreach (var go in objects.Skip(first).ToList()) Awaken(go);
            SceneManager.RaiseLoaded(old, ActiveScene);
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Starts anew, as a new run of the player: every object, tween, coroutine, pending
        /// continuation and scene-event handler of the last run is dropped.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            coroutines.Clear();
            destroyQueue.Clear();
            DG.Tweening.DOTween.running.Clear();
            SceneManager.ClearHandlers();
            Input.EndFrame();
            pendingScene = null;
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs one frame: posted continuations, a pending scene load, Start, Update, coroutines, tweens, Destroy.</summary>
        public static void Frame()
        {
            Enter();
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, 0.333);
            Time.time = (float)now;
            lastFrame = now;

            RunPosts();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            foreach (var b in Behaviours().Where(b => b.awoken && !b.started).ToList())
            {
                if (!b.isActiveAndEnabled || b.pendingDestroy || b.destroyed) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which no behaviour receives here.
            foreach (var b in Behaviours().Where(b => b.started).ToList())
            {
                if (b.isActiveAndEnabled && !b.pendingDestroy && !b.destroyed) Call(b, "Update");
            }
            StepCoroutines();
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            RunPosts();
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of real time (about 60 a second).</summary>
        public static void Run(float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
                Thread.Sleep(15);
            } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Frame();
                if (condition()) return true;
                Thread.Sleep(15);
            }
            return condition();
        }

        /// <summary>Key down for the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>Left button down for the next frame at a screen point (the top-down camera maps it to world x, z).</summary>
        public static void MouseDown(Vector3 screenPosition)
        {
            Input.mousePosition = screenPosition;
            Input.mouseDown = true;
        }

        /// <summary>Takes an object out of the scene: an asset (prefab) that only Instantiate copies.</summary>
        public static GameObject MakeAsset(GameObject root)
        {
            root.isAsset = true;
            objects.Remove(root);
            foreach (Transform child in root.transform) MakeAsset(child.gameObject);
            return root;
        }

        static void Enter()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        static void RunPosts()
        {
            int n = context.posts.Count;
            while (n-- > 0 && context.posts.TryDequeue(out var post))
            {
                try { post.Item1(post.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() => Live.SelectMany(g => g.components.OfType<MonoBehaviour>());

        static object Call(MonoBehaviour b, string message)
        {
            try { return b.SendMessageByName(message); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Register(GameObject go)
        {
            go.scene = ActiveScene;
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (suspendAwake == 0 && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Awaken(c.gameObject);
        }

        /// <summary>Awake then OnEnable for every not yet awoken behaviour active in this hierarchy.</summary>
        internal static void Awaken(GameObject go)
        {
            if (suspendAwake > 0 || go.isAsset || go.destroyed || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Call(b, "Awake");
                if (b.enabled) Call(b, "OnEnable");
            }
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            MarkPending(obj);
            destroyQueue.Add(obj);
        }

        static void MarkPending(Object obj)
        {
            obj.pendingDestroy = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.components) c.pendingDestroy = true;
                foreach (Transform child in go.transform) MarkPending(child.gameObject);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c && obj is not Transform)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            // No OnDisable or OnDestroy is sent here, unlike Unity, which calls them on the
            // behaviours of a destroyed object that had been active.
            go.destroyed = true;
            foreach (var comp in go.components) comp.destroyed = true;
            objects.Remove(go);
            coroutines.RemoveAll(r => r.owner.gameObject == go);
            foreach (var d in go.disposeOnDestroy) d.Dispose();
            go.disposeOnDestroy.Clear();
        }

        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            suspendAwake++;
            GameObject root;
            try
            {
                root = CloneTree(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform).ToList())
                    CopySerializedFields(pair.Key, pair.Value, map);
            }
            finally { suspendAwake--; }
            Awaken(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform r) ((RectTransform)go.transform).anchoredPosition = r.anchoredPosition;
            go.SetActive(source.activeSelf);
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                var copy = go.AddComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in source.transform) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Unity copies public and [SerializeField] fields; jagged arrays are not serialised and are not copied.
        static void CopySerializedFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields marked [NonSerialized] are still copied here, unlike Unity, which
                    // skips them.
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (f.FieldType.IsArray && f.FieldType.GetElementType().IsArray) continue;
                    var value = f.GetValue(from);
                    // Arrays and lists are copied shallowly with no remapping, and any other class
                    // value is shared by reference; Unity remaps references to objects inside the
                    // copied hierarchy wherever they sit and deep-copies serializable classes.
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    else if (value is Array a) value = a.Clone();
                    else if (value is IList list && f.FieldType.IsGenericType) value = Activator.CreateInstance(f.FieldType, list);
                    f.SetValue(to, value);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var run = new RunningCoroutine { owner = owner, handle = new Coroutine() };
            run.stack.Push(routine);
            coroutines.Add(run);
            Step(run);
            return run.handle;
        }

        static void StepCoroutines()
        {
            foreach (var run in coroutines.ToList())
            {
                if (!coroutines.Contains(run)) continue;
                if (run.owner == null || !run.owner.gameObject.activeInHierarchy) { coroutines.Remove(run); continue; }
                if (Waiting(run.waitingOn)) continue;
                Step(run);
            }
        }

        static bool Waiting(object w) => w switch
        {
            WaitForSeconds s => Time.time < s.until,
            WaitWhile ww => ww.predicate(),
            Coroutine c => !c.isDone,
            _ => false,
        };

        static void Step(RunningCoroutine run)
        {
            run.waitingOn = null;
            try
            {
                while (run.stack.Count > 0)
                {
                    var top = run.stack.Peek();
                    if (!top.MoveNext()) { run.stack.Pop(); continue; }
                    var y = top.Current;
                    if (y is IEnumerator nested) { run.stack.Push(nested); continue; }
                    if (y is WaitForSeconds s) s.until = Time.time + s.seconds;
                    run.waitingOn = y;
                    // Any yielded value other than null, WaitForSeconds, WaitWhile or a Coroutine
                    // lets the routine run on at once, where Unity would suspend it until a later
                    // point.
                    if (Waiting(y) || y == null) return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            coroutines.Remove(run);
            run.handle.Finish();
        }
    }
}
