// Stand-in for the Unity player: the host API (Engine), the frame loop on a simulated clock, the lifecycle
// messages, coroutines, 2D trigger checks, pointer gestures and a plain text screen for the renderer.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static readonly List<string> Reports = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int tick;
        internal static double gameTime;
        static readonly List<Func<bool>> waits = new List<Func<bool>>();
        static readonly List<Task> pending = new List<Task>();
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly FrameContext context = new FrameContext();
        static KeyCode? pressed;
        static bool building;

        // While true, objects are not woken (no Awake/OnEnable); setting it false wakes what is active.
        public static bool Building
        {
            get { return building; }
            set
            {
                building = value;
                if (!value)
                {
                    Roots().ForEach(Refresh);
                }
            }
        }

        public static void Frame()
        {
            Install();
            foreach (Task task in pending)
            {
                // A failure is read by the task's owner.
                task.ContinueWith(t => { }).Wait(TimeSpan.FromSeconds(30));
            }
            pending.RemoveAll(task => task.IsCompleted);
            tick++;
            Input.down = pressed;
            pressed = null;
            List<Component> live = SceneObjects().SelectMany(go => go.components.FindAll(c => c.live)).ToList();
            foreach (Component c in live)
            {
                if (c.live && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            foreach (Component c in live)
            {
                if (c.live && c.started)
                {
                    Send(c, "Update");
                }
            }
            Triggers();
            Resume(false);
            DG.Tweening.Tween.Advance(FrameTime * Time.timeScale);
            Drain();
            Resume(true);
            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            Array.ForEach(doomed, DestroyNow);
            // Every frame lasts exactly 1/30 s times Time.timeScale here, whereas Unity measures
            // how long each frame really took; at a timeScale of 0.5, deltaTime is 1/60 s and
            // unscaled time still advances by 1/30 s.
            Time.deltaTime = FrameTime * Time.timeScale;
            gameTime += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            Input.down = null;
        }

        // Runs frames for that many unscaled seconds.
        public static void Run(float seconds) => RunUntil(() => false, seconds);

        public static bool RunUntil(Func<bool> done, float maxSeconds = 60f)
        {
            for (int i = (int)Math.Ceiling(maxSeconds / FrameTime - 0.001); i > 0 && !done(); i--)
            {
                Frame();
            }
            return done();
        }

        // For tests: everything goes (persistent objects and prefabs too) with no messages.
        public static void Reset()
        {
            objects.SelectMany(go => go.components).Concat<Object>(objects).ToList().ForEach(o => o.destroyed = true);
            foreach (IList list in new IList[] { objects, destroyQueue, coroutines, waits, pending, Reports, DG.Tweening.Tween.all })
            {
                list.Clear();
            }
            touching.Clear();
            context.queue.Clear();
            SceneManager.Clear();
            pressed = Input.down = null;
            building = false;
            tick = 0;
            gameTime = 0;
            Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            Time.deltaTime = FrameTime;
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            // Reset sets reachability to a fixed local network link, whereas Unity's
            // Application.internetReachability reflects the device's actual connection.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Reset sets the platform to the Linux player whatever the host is, whereas Unity's
            // Application.platform reports the platform the game actually runs on.
            Application.platform = RuntimePlatform.LinuxPlayer;
            PlayerPrefs.Reload();
            Install();
        }

        // Marks a root object and its hierarchy as an asset: never woken, updated, found or unloaded.
        public static void MakePrefab(GameObject go) => Subtree(go).ForEach(g => g.asset = true);

        public static void PressKey(KeyCode key) => pressed = key;

        public static void Click(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable && go.activeInHierarchy)
            {
                Call(button.onClick.Invoke);
            }
            else
            {
                Send(go, "OnMouseDown");
                Send(go, "OnMouseUp");
            }
        }

        // A whole drag gesture: press, ten moves (a frame each), drop, end drag, release, a frame.
        public static void Drag(GameObject item, Vector2 delta)
        {
            Vector3 start = item.transform.position;
            var data = new PointerEventData { delta = delta / 10f };
            Send(item, "OnMouseDown");
            for (int i = 0; i < 10; i++)
            {
                item.Components<IDragHandler>().ForEach(h => Call(() => h.OnDrag(data)));
                Frame();
            }
            foreach (GameObject go in SceneObjects())
            {
                BoxCollider2D box = go.GetComponent<BoxCollider2D>();
                Vector2 size = box != null ? box.size : ((RectTransform)go.transform).sizeDelta;
                if (go != item && Overlap(go.transform.position, size, start + (Vector3)delta, Vector2.zero))
                {
                    go.Components<IDropHandler>().ForEach(h => Call(() => h.OnDrop(data)));
                }
            }
            item.Components<IEndDragHandler>().ForEach(h => Call(() => h.OnEndDrag(data)));
            Send(item, "OnMouseUp");
            Frame();
        }

        // The first active scene object with that name, depth first, roots in creation order.
        // "Item#2" is the second active object named Item.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('#');
            return SceneObjects().Where(go => go.name == parts[0]).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault();
        }

        // The plain screen: each active scene object on a line, indented by depth, with what it shows.
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in SceneObjects())
            {
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                {
                    sb.Append("  ");
                }
                Transform tr = go.transform;
                sb.Append(go.name).Append(string.Concat(go.components.Select(Describe)));
                sb.Append(Show("pos", tr.localPosition, "(0, 0, 0)") + Show("rot", Mathf.Show(tr.localEulerAngles.z), "0") + Show("scale", tr.localScale, "(1, 1, 1)")).Append('\n');
            }
            return sb.ToString();
        }

        public static void Report(string line)
        {
            Console.Out.WriteLine(line);
            Reports.Add(line);
        }

        public static void Quit() => Roots().SelectMany(go => Subtree(go)).ToList().ForEach(go => Send(go, "OnApplicationQuit"));

        static string Describe(Component c)
        {
            string text = (c as Text)?.text ?? (c as TMP_Text)?.text;
            string s = string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"";
            Sprite sp = (c as Image)?.sprite;
            s += Show("sprite", sp == null ? null : sp.name != "" ? sp.name : sp.rect.width + "x" + sp.rect.height);
            s += c is Graphic g ? Show("color", g.color, "#FFFFFFFF") : "";
            s += c is Image image ? Show("fill", Mathf.Show(image.fillAmount), "1") + (image.enabled ? "" : " off") : "";
            s += c is Button button && !button.interactable ? " (disabled)" : "";
            s += c is AudioSource source ? Show("clip", source.clip?.name) + (source.isPlaying ? " playing" : "") : "";
            return s + (c is CanvasGroup group ? Show("alpha", Mathf.Show(group.alpha), "1") : "");
        }

        // " label=value", or nothing when there is no value or it is the plain one.
        static string Show(string label, object value, string plain = null)
        {
            string s = value?.ToString();
            return s == null || s == plain ? "" : " " + label + "=" + s;
        }

        // Each frame after Update: boxes (world position ± size / 2) that start or stop overlapping.
        static void Triggers()
        {
            List<BoxCollider2D> boxes = SceneObjects().SelectMany(go => go.Components<BoxCollider2D>()).Where(b => b.enabled).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    // Any two enabled BoxCollider2D boxes on different objects raise trigger
                    // messages here, with no Rigidbody2D or isTrigger setting needed; Unity sends
                    // OnTriggerEnter2D only when one of the colliders is a trigger and a
                    // Rigidbody2D is involved.
                    if (a.gameObject != b.gameObject && Overlap(a.transform.position, a.size, b.transform.position, b.size))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in now.Except(touching).ToList())
            {
                Send(a.gameObject, "OnTriggerEnter2D", b);
                Send(b.gameObject, "OnTriggerEnter2D", a);
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Except(now).Where(p => boxes.Contains(p.Item1) && boxes.Contains(p.Item2)).ToList())
            {
                Send(a.gameObject, "OnTriggerExit2D", b);
                Send(b.gameObject, "OnTriggerExit2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        // Boxes centred on the positions overlap.
        static bool Overlap(Vector3 a, Vector2 sizeA, Vector3 b, Vector2 sizeB)
        {
            // Axis-aligned boxes built from size alone, with no collider offset, transform scale
            // or rotation, whereas Unity's BoxCollider2D follows all three; centres 1 apart in x
            // with widths 1 and 1 give 2 < 2, which is false, so boxes whose edges only touch do
            // not overlap.
            return Math.Abs(a.x - b.x) * 2f < sizeA.x + sizeB.x && Math.Abs(a.y - b.y) * 2f < sizeA.y + sizeB.y;
        }

        // Each frame after the triggers, and again at its end: resumes the coroutines whose wait is over.
        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame)
                {
                    continue;
                }
                c.done = !c.owner || !c.owner.gameObject.activeInHierarchy;
                bool ready = false;
                c.done |= !Call(() => ready = !c.done && (c.ready == null || c.ready()));
                if (ready)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Each frame after the tweens: the per-frame waits (UniTask, async loads), then the posted
        // continuations, until quiet.
        static void Drain()
        {
            int budget = 10000;
            do
            {
                foreach (Func<bool> wait in waits.ToArray())
                {
                    bool finished = true;
                    Call(() => finished = wait());
                    if (finished)
                    {
                        waits.Remove(wait);
                    }
                }
            }
            while (context.Run(ref budget));
        }

        // Runs a check in Drain every frame until it returns true.
        internal static void Wait(Func<bool> finished) => waits.Add(finished);

        internal static void NextFrame(Action action)
        {
            int now = tick;
            Wait(() =>
            {
                bool due = tick > now;
                if (due)
                {
                    action();
                }
                return due;
            });
        }

        // Real outside work: the frame loop waits for it before each frame.
        internal static void AddPending(Task task) => pending.Add(task);

        // When a coroutine's yielded value lets it go on (WaitForEndOfFrame is handled by the coroutine).
        internal static Func<bool> WaitFor(object value)
        {
            int now = tick;
            switch (value)
            {
                case WaitForSeconds w:
                    double until = gameTime + w.seconds - 1e-6;
                    return () => tick > now && gameTime >= until;
                case WaitForSecondsRealtime w:
                    float end = Time.unscaledTime + w.seconds - 1e-4f;
                    return () => tick > now && Time.unscaledTime >= end;
                case WaitUntil w:
                    return w.predicate;
                case Coroutine c:
                    return () => c.done;
                case AsyncOperation op:
                    return () => op.isDone;
                case WWW www:
                    return () => www.isDone;
                default:
                    return () => tick > now;
            }
        }

        internal static List<GameObject> Subtree(GameObject go, bool activeOnly = false)
        {
            var all = new List<GameObject>();
            if (!activeOnly || go.active)
            {
                all.Add(go);
                go.transform.children.ForEach(t => all.AddRange(Subtree(t.gameObject, activeOnly)));
            }
            return all;
        }

        internal static List<GameObject> Roots() => objects.FindAll(go => go.transform.parent == null && !go.asset && !go.destroyed);

        // Active scene objects, depth first, roots in creation order.
        internal static List<GameObject> SceneObjects() => Roots().SelectMany(go => Subtree(go, true)).ToList();

        // Brings every component of the hierarchy up to date with its object's active state.
        internal static void Refresh(GameObject go)
        {
            if (!building)
            {
                Subtree(go).SelectMany(g => g.components).ToList().ForEach(Sync);
            }
        }

        // Awake once the object is first active; OnEnable/OnDisable as the component goes live or not.
        internal static void Sync(Component c)
        {
            GameObject go = c.gameObject;
            if (building || c.destroyed || go.asset)
            {
                return;
            }
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool on = !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (on != c.live)
            {
                c.live = on;
                Send(c, on ? "OnEnable" : "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        internal static void UnloadScene() => Roots().FindAll(go => !go.persistent).ForEach(DestroyNow);

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go && !go.destroyed)
            {
                List<GameObject> tree = Subtree(go);
                tree.SelectMany(g => g.components).ToList().ForEach(Kill);
                go.transform.Link(null);
                tree.ForEach(g => g.destroyed = true);
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Component c && !(c is Transform) && !c.destroyed)
            {
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else if (!(o is Component))
            {
                o.destroyed = true;
            }
        }

        static void Kill(Component c)
        {
            if (c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
            if (c.awoken)
            {
                Send(c, "OnDestroy");
            }
            (c as MonoBehaviour)?.StopAllCoroutines();
            c.destroyed = true;
        }

        internal static void Send(GameObject go, string message, object arg = null)
        {
            go.components.ToList().ForEach(c => Send(c, message, arg));
        }

        // Calls a message method by name (private or inherited; found once per type). An IEnumerator result
        // runs as a coroutine; an exception is logged, as the engine does.
        internal static void Send(Component c, string message, object arg = null)
        {
            if (!methods.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                for (Type t = c.GetType(); method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                methods[(c.GetType(), message)] = method;
            }
            if (method != null && !c.destroyed)
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
                Call(() =>
                {
                    if (method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine)
                    {
                        ((MonoBehaviour)c).StartCoroutine(routine);
                    }
                });
            }
        }

        // Runs script code with the frame loop's context; false when it threw (the exception is logged).
        internal static bool Call(Action action)
        {
            Install();
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        static void Install()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        // The frame loop's context: what is posted to it runs in Drain.
        sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override SynchronizationContext CreateCopy() => this;

            internal bool Run(ref int budget)
            {
                bool ran = false;
                for (; budget > 0 && queue.TryDequeue(out (SendOrPostCallback callback, object state) item); budget--)
                {
                    ran = true;
                    Call(() => item.callback(item.state));
                }
                return ran && budget > 0;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Unscaled time: goes on while Time.timeScale is 0.
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal Func<bool> ready;
        internal bool endOfFrame;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more = false;
                if (!Engine.Call(() => more = top.MoveNext()))
                {
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    endOfFrame = top.Current is WaitForEndOfFrame;
                    ready = endOfFrame ? null : Engine.WaitFor(top.Current);
                    return;
                }
            }
            done = true;
        }
    }
}
