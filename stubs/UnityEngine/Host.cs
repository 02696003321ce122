// Stand-in for Unity's player loop and editor: UnityHost is the host's part that Unity does from scene
// files, the frame loop and the mouse. It registers scenes with the code that builds them, runs frames
// (Start, Update, coroutines, async continuations, destruction), clicks, hovers and presses keys.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public class UnityHost
    {
        private static UnityHost current;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Object> destroyQueue = new List<Object>();
        internal readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private readonly List<Routine> routines = new List<Routine>();
        private readonly FrameContext context = new FrameContext();
        private string pendingScene;
        private int building;
        private bool inFrame;

        public const float FrameStep = 0.05f;

        public UnityHost(string persistentDataPath = null)
        {
            current = this;
            Application.persistentDataPathValue = persistentDataPath;
            Time.mainThread = Thread.CurrentThread;
            Time.time = 0f;
            Time.deltaTime = FrameStep;
            Time.frameCount = 0;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static UnityHost Current
        {
            get { return current ?? (current = new UnityHost()); }
        }

        public string ActiveScene { get; private set; } = "";

        public int FrameCount { get; private set; }

        public void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // Opens a scene at once, as the player opens its first scene.
        public void Start(string scene)
        {
            LoadNow(scene);
        }

        // Builds objects as a scene file would: fields are set before any Awake or OnEnable runs.
        public void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                foreach (GameObject go in roots.ToList())
                {
                    foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true).ToList())
                    {
                        if (b.gameObject.activeInHierarchy)
                        {
                            b.Activate();
                        }
                    }
                }
            }
        }

        internal bool Building
        {
            get { return building > 0; }
        }

        internal void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        private void LoadNow(string name)
        {
            pendingScene = null;
            foreach (GameObject go in roots.ToList())
            {
                if (!go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            ActiveScene = name;
            Build(scenes.TryGetValue(name, out Action build) ? build : () => { });
        }

        internal IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToList())
            {
                foreach (Transform t in Walk(root.transform))
                {
                    yield return t.gameObject;
                }
            }
        }

        private static IEnumerable<Transform> Walk(Transform t)
        {
            yield return t;
            foreach (Transform child in t.children.ToList())
            {
                foreach (Transform d in Walk(child))
                {
                    yield return d;
                }
            }
        }

        // One frame of Unity's player loop.
        public void Frame()
        {
            if (pendingScene != null)
            {
                LoadNow(pendingScene);
            }
            inFrame = true;
            FrameCount++;
            Time.frameCount = FrameCount;
            Time.deltaTime = FrameStep;
            Time.time += FrameStep;
            List<MonoBehaviour> live = AllObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live.Where(b => b.live && !b.started).ToList())
            {
                if (b.live && !b.destroyed)
                {
                    b.started = true;
                    Guard(() => b.Call("Start"));
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.live && b.started && !b.destroyed)
                {
                    Guard(() => b.Call("Update"));
                }
            }
            context.Drain();
            Resume(false);
            context.Drain();
            Resume(true);
            keysDown.Clear();
            inFrame = false;
            foreach (Object o in destroyQueue.ToList())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
        }

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        // Runs frames until the condition holds; false when it still doesn't after the given real seconds.
        public bool RunUntil(Func<bool> condition, double seconds = 30)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        // The mouse's left (or given) button on an object: its Button's onClick and its IPointerClickHandlers.
        public void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!target.activeInHierarchy)
            {
                throw new InvalidOperationException(target.name + " is not active and can't be clicked");
            }
            Button b = target.GetComponent<Button>();
            if (b != null && b.interactable && button == PointerEventData.InputButton.Left)
            {
                b.onClick.Invoke();
            }
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData(null) { button = button });
            }
            context.Drain();
        }

        public void Hover(GameObject target)
        {
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
            {
                b.Call("OnMouseOver");
            }
        }

        // The key is down during the next frame, for Input.GetKeyDown.
        public void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        // Sets a field as the inspector sets a [SerializeField] or public field.
        public static void SetField(object target, string field, object value)
        {
            FieldInfo f = Field(target, field);
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))
            {
                throw new FieldAccessException(field + " is not serialized: the inspector can't set it");
            }
            f.SetValue(target, value);
        }

        public static T GetField<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        private static FieldInfo Field(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.Skip(1).ToList())
                {
                    DestroyNow(c);
                }
                go.transform.destroyed = true;
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    b.Deactivate();
                    if (b.awoken)
                    {
                        Guard(() => b.Call("OnDestroy"));
                    }
                }
                if (c is Transform && !c.gameObject.destroyed)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                c.destroyed = true;
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            if (!owner.gameObject.activeInHierarchy && !Building)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine routine = new Routine { owner = owner, enumerator = enumerator, handle = new Coroutine() };
            routines.Add(routine);
            Step(routine);
            return routine.handle;
        }

        internal void StopCoroutine(Coroutine handle)
        {
            foreach (Routine r in routines.Where(r => r.handle == handle).ToList())
            {
                Finish(r);
            }
        }

        internal void StopCoroutines(MonoBehaviour owner, IEnumerator enumerator)
        {
            foreach (Routine r in routines.Where(r => r.owner == (object)owner && (enumerator == null || r.enumerator == enumerator)).ToList())
            {
                Finish(r);
            }
        }

        private void Finish(Routine r)
        {
            routines.Remove(r);
            r.handle.done = true;
            if (r.child != null)
            {
                Finish(r.child);
            }
        }

        private void Resume(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r) || r.endOfFrame != endOfFrame || r.readyFrame > FrameCount)
                {
                    continue;
                }
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    Finish(r);
                    continue;
                }
                if (r.Waiting())
                {
                    continue;
                }
                Step(r);
            }
        }

        private void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.enumerator.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(r);
                return;
            }
            object wait = r.enumerator.Current;
            r.wait = wait;
            r.readyFrame = FrameCount + 1;
            r.endOfFrame = false;
            if (wait is WaitForSeconds seconds)
            {
                r.until = Time.time + seconds.seconds;
            }
            else if (wait is WaitForEndOfFrame)
            {
                r.endOfFrame = true;
                r.readyFrame = inFrame ? FrameCount : FrameCount + 1;
            }
            else if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
            {
                Coroutine child = StartCoroutine(r.owner, nested);
                r.child = routines.FirstOrDefault(c => c.handle == child);
                r.wait = child;
            }
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator enumerator;
            public Coroutine handle;
            public Routine child;
            public object wait;
            public float until;
            public int readyFrame;
            public bool endOfFrame;

            public bool Waiting()
            {
                switch (wait)
                {
                    case WaitForSeconds _:
                        return Time.time < until;
                    case Coroutine c:
                        return !c.done;
                    case AsyncOperation op:
                        return !op.isDone;
                    case CustomYieldInstruction custom:
                        return custom.keepWaiting;
                    default:
                        return false;
                }
            }
        }

        // Async continuations run on the frame loop, as under Unity's synchronization context.
        private class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue((d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public void Drain()
            {
                int count = queue.Count;
                while (count-- > 0 && queue.TryDequeue(out (SendOrPostCallback callback, object state) item))
                {
                    Guard(() => item.callback(item.state));
                }
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; } = true;

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }
}
