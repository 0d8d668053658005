// Stand-in for the Unity engine (UnityEngine): the player loop that loads a scene and runs its
// frames (Awake, OnEnable, Start, Update, coroutines, OnGUI), and the clock. Engine itself is
// not Unity's: it is what the host (example/) calls in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        private static int endOfFrameCount;

        public static int frameCount { get; private set; }

        /// <summary>Set by Application.Quit: the host stops running frames.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Exceptions the scripts threw; Unity logs them and goes on, and so does this loop.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>A new start of the player: every object goes, kept ones too, and the clock restarts.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                Destroy(go);
            }
            frameCount = 0;
            quitRequested = false;
            errors.Clear();
            Input.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>
        /// Destroys the objects of the last scene, except those kept by DontDestroyOnLoad, builds the
        /// new one, then calls Awake and OnEnable of each active behaviour.
        /// </summary>
        public static void LoadScene(Action build)
        {
            foreach (GameObject go in objects.Where(go => go.transform.parent == null && !go.keptOnLoad).ToArray())
            {
                Destroy(go);
            }
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                {
                    Wake(behaviour);
                }
            }
        }

        /// <summary>One frame of 1/60 s: due Starts, Updates, coroutines, OnGUI, end-of-frame coroutines.</summary>
        public static void Frame()
        {
            frameCount++;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            EachActive("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.frame < frameCount && coroutine.Due())
                {
                    Step(coroutine);
                }
            }
            GUILayout.drawn.Clear();
            EachActive("OnGUI");
            endOfFrameCount++;
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.wait is WaitForEndOfFrame && coroutine.endOfFrame < endOfFrameCount)
                {
                    Step(coroutine);
                }
            }
            Input.EndFrame();
        }

        /// <summary>What the player sends when the app goes to the background or comes back.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "OnApplicationPause", paused);
                }
            }
        }

        private static void EachActive(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    Call(behaviour, message);
                }
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.isActiveAndEnabled)
            {
                Call(behaviour, "OnEnable");
            }
        }

        /// <summary>Calls a method by name, public or not, with no argument or the one given.</summary>
        internal static object Call(Component target, string name, object argument = null)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        /// <summary>
        /// Destruction takes effect at once and calls no OnDisable or OnDestroy; Unity defers it to
        /// the end of the frame and calls both.
        /// </summary>
        internal static void Destroy(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform t in go.transform.Subtree().ToArray())
            {
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
                foreach (Component component in t.gameObject.components)
                {
                    Forget(component);
                }
            }
            go.transform.parent = null;
        }

        internal static void Forget(Component component)
        {
            component.destroyed = true;
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Remove(behaviour);
                StopCoroutines(behaviour);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName = null)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner == owner && (methodName == null || c.methodName == methodName)).ToArray())
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        /// <summary>Runs a routine up to its next yield; one that ends wakes those waiting for it.</summary>
        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (coroutine.done)
            {
                return;
            }
            if (!more)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                foreach (Coroutine waiting in coroutines.Where(c => c.wait == coroutine).ToArray())
                {
                    if (!waiting.done)
                    {
                        Step(waiting);
                    }
                }
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.frame = frameCount;
            coroutine.endOfFrame = endOfFrameCount;
            if (coroutine.wait is WaitForSeconds seconds)
            {
                coroutine.resumeTime = Time.time + seconds.seconds;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal int frame;
        internal int endOfFrame;
        internal double resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Whether the routine resumes in this frame's coroutine step.</summary>
        internal bool Due()
        {
            if (wait is WaitForSeconds)
            {
                return Time.time >= resumeTime - 1e-6;
            }
            if (wait is Coroutine other)
            {
                return other.done;
            }
            return !(wait is WaitForEndOfFrame);
        }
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

    /// <summary>A fixed step of 1/60 s a frame.</summary>
    public static class Time
    {
        public static float time
        {
            // Time advances 1/60 s per frame however long a frame really takes; Unity's follows
            // the real clock.
            get { return (float)(Engine.frameCount / 60.0); }
        }

        public static float deltaTime
        {
            // A fixed step, unlike Unity's, which measures the last frame's real duration.
            get { return 1f / 60; }
        }
    }
}
