// Stand-in for the Unity player loop: frames, messages sent by name, coroutines, Invoke, deferred Destroy,
// scene loading, Time, Input, Debug, Application and trigger contacts. Not Unity. EngineLoop is the driver that the
// host program and the tests call (run a frame, press a key, touch two objects); everything else is Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double due)> s_Invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static int s_Frame;
        internal static int s_PendingScene = -1;
        internal static int s_ActiveScene;
        internal static bool s_QuitPending;

        public static bool QuitRequested { get; private set; }
        public static int Errors { get; internal set; }

        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static List<GameObject> LiveObjects() => s_Objects.Where(go => !go.m_Destroyed).ToList();

        public static List<GameObject> Roots() => LiveObjects().Where(go => go.transform.parent == null).ToList();

        public static void PressKey(KeyCode key) => Input.s_Pending.Add(key);

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            s_Frame++;
            Time.Advance(FrameTime);
            Input.s_Down = new HashSet<KeyCode>(Input.s_Pending);
            Input.s_Pending.Clear();

            // A behaviour made by another's Start starts in the same frame too.
            for (int pass = 0; pass < 3; pass++)
                foreach (Behaviour b in Behaviours().Where(b => !b.m_Started && b.isActiveAndEnabled))
                {
                    b.m_Started = true;
                    Messages.Send(b, "Start");
                }
            // No FixedUpdate or physics step runs in this frame, unlike Unity, which calls
            // FixedUpdate at fixedDeltaTime steps before Update; here fixedDeltaTime is only
            // stored.
            foreach (Behaviour b in Behaviours().Where(b => b.m_Started))
                if (b.isActiveAndEnabled) Messages.Send(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in Behaviours().Where(b => b.m_Started))
                if (b.isActiveAndEnabled) Messages.Send(b, "LateUpdate");
            RunCoroutines(true);
            ProcessDestroyQueue();
            if (s_QuitPending) Quit();
            if (s_PendingScene >= 0) LoadPendingScene();
            Input.s_Down.Clear();
        }

        static List<Behaviour> Behaviours()
            => LiveObjects().SelectMany(go => go.m_Components).OfType<Behaviour>().ToList();

        /// <summary>Trigger contact between two objects' colliders; false when there is none.</summary>
        public static bool Touch(GameObject a, GameObject b)
        {
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            if (ca == null || cb == null || !ca.enabled || !cb.enabled || !a.activeInHierarchy || !b.activeInHierarchy
                || Physics.IsIgnored(ca, cb))
                return false;
            // The contact is sent whenever both colliders are enabled, active and not ignored, and
            // no trigger flag, Rigidbody or distance is read, whereas Unity sends OnTriggerEnter
            // only when the shapes overlap, one collider is a trigger and a Rigidbody is involved.
            Messages.Broadcast(a, "OnTriggerEnter", cb);
            Messages.Broadcast(b, "OnTriggerEnter", ca);
            return true;
        }

        /// <summary>Drops every object without messages and starts time, input and scene afresh (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) MarkDestroyed(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_PendingScene = -1;
            s_ActiveScene = 0;
            s_QuitPending = false;
            QuitRequested = false;
            Errors = 0;
            Time.Reset();
            Input.s_Pending.Clear();
            Input.s_Down.Clear();
            Physics.s_Ignored.Clear();
            PlayerPrefs.s_Store = null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Step(co, false);
            return co;
        }

        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner)) co.m_Done = true;
        }

        static void Step(Coroutine co, bool endOfFrame)
        {
            co.m_StepFrame = s_Frame;
            co.m_StepAtEnd = endOfFrame;
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    co.m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.m_Done = true;
                return;
            }
            co.m_Wait = co.m_Routine.Current;
            if (co.m_Wait is WaitForSeconds w) co.m_ResumeAt = Time.s_Time + w.m_Seconds;
            else if (co.m_Wait is WaitForSecondsRealtime r) co.m_ResumeAt = Time.s_Realtime + r.m_Seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.m_Wait is WaitForEndOfFrame) return endOfFrame && !(co.m_StepFrame == s_Frame && co.m_StepAtEnd);
            if (endOfFrame || co.m_StepFrame == s_Frame) return false;
            return co.m_Wait switch
            {
                WaitForSeconds _ => Time.s_Time >= co.m_ResumeAt,
                WaitForSecondsRealtime _ => Time.s_Realtime >= co.m_ResumeAt,
                WaitUntil u => u.m_Predicate(),
                Coroutine inner => inner.m_Done,
                AsyncOperation op => op.isDone,
                _ => true
            };
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) co.m_Done = true;
                else if (Ready(co, endOfFrame)) Step(co, endOfFrame);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
            => s_Invokes.Add((owner, method, Time.s_Time + delay));

        static void RunInvokes()
        {
            var due = s_Invokes.Where(i => Time.s_Time >= i.due).ToList();
            s_Invokes.RemoveAll(i => Time.s_Time >= i.due || !i.owner);
            foreach (var (owner, method, _) in due)
                if (owner) Messages.Send(owner, method);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object obj = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component comp && comp)
                {
                    if (comp is Behaviour b && b.isActiveAndEnabled) Messages.Send(comp, "OnDisable");
                    if (comp.m_Awoken) Messages.Send(comp, "OnDestroy");
                    comp.m_Destroyed = true;
                    comp.gameObject.m_Components.Remove(comp);
                }
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) go.DisableHierarchy();
            SendOnDestroy(go);
            go.transform.SetParent(null, false);
            MarkDestroyed(go);
            s_Objects.RemoveAll(o => o.m_Destroyed);
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component comp in go.m_Components.ToList())
                if (comp.m_Awoken) Messages.Send(comp, "OnDestroy");
            foreach (Transform child in go.transform.m_Children.ToList()) SendOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component comp in go.m_Components) comp.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children) MarkDestroyed(child.gameObject);
        }

        static void LoadPendingScene()
        {
            int index = s_PendingScene;
            s_PendingScene = -1;
            // The next scene brings no objects of its own here. Only roots marked to be kept on
            // load survive, and anything new must come from sceneLoaded handlers, whereas Unity
            // builds the scene's saved contents.
            foreach (GameObject root in Roots().Where(r => !r.m_KeepOnLoad)) DestroyNow(root);
            ProcessDestroyQueue();
            s_ActiveScene = index;
            SceneManager.RaiseLoaded(new Scene { buildIndex = index });
            ProcessDestroyQueue();
        }

        static void Quit()
        {
            s_QuitPending = false;
            foreach (Behaviour b in Behaviours().Where(b => b.m_Awoken)) Messages.Send(b, "OnApplicationQuit");
            foreach (GameObject root in Roots()) DestroyNow(root);
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }

    /// <summary>Calls engine messages by name on the most derived type that declares them, at any access level.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return s_Cache[(type, name)] = found;
        }

        internal static bool Send(Component target, string name, object arg = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null) return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool Broadcast(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
                received |= Send(mb, name, arg);
            return received;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_StepFrame;
        internal bool m_StepAtEnd;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) => m_Seconds = time;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) => m_Predicate = predicate;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true, because nothing loads in the background, so a coroutine that yields one
        /// resumes on the next frame; in Unity it becomes true only when the operation finishes.
        /// </summary>
        public bool isDone => true;
    }

    public static class Time
    {
        internal static double s_Time, s_Realtime;

        public static float time => (float)s_Time;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float realDelta)
        {
            unscaledDeltaTime = realDelta;
            deltaTime = realDelta * timeScale;
            s_Realtime += realDelta;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_Realtime = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift, Space, Escape, Return, Tab
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message ?? "Null"));

        public static void LogError(object message)
        {
            EngineLoop.Errors++;
            Console.WriteLine("Error: " + (message ?? "Null"));
        }

        public static void LogException(Exception exception)
        {
            EngineLoop.Errors++;
            Console.WriteLine($"Exception: {exception.GetType().Name}: {exception.Message}\n{exception.StackTrace}");
        }

        /// <summary>
        /// Draws nothing, where Unity shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// These draw nothing, and the frame loop never sends OnDrawGizmos; in Unity they draw in
        /// the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Application
    {
        /// <summary>Carried out at the end of the frame: OnApplicationQuit, objects destroyed, PlayerPrefs written.</summary>
        public static void Quit() => EngineLoop.s_QuitPending = true;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Each collider is measured only by its transform position, so a collider whose centre
        /// lies outside the radius is missed even when its shape reaches in; Unity tests the
        /// collider's shape against the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
            => EngineLoop.LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_Components.OfType<Collider>())
                .Where(c => c.enabled && Vector3.Distance(c.transform.position, position) <= radius).ToArray();

        public static void IgnoreCollision(Collider collider1, Collider collider2) => s_Ignored.Add((collider1, collider2));

        internal static bool IsIgnored(Collider a, Collider b) => s_Ignored.Contains((a, b)) || s_Ignored.Contains((b, a));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Carried out at the end of the frame, as in Unity.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineLoop.s_PendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = EngineLoop.s_ActiveScene };

        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}
