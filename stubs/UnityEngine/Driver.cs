// Stand-in for the Unity engine's player loop; not Unity's API: the host and the tests drive the world through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Driver
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> building;
        internal static string pendingScene;
        internal static double time;

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // a GameObject that is not in the world: Instantiate runs the factory on a new object
        public static GameObject Prefab(string name, Action<GameObject> factory)
        {
            return new GameObject(name, false) { factory = factory };
        }

        // runs a scene builder or factory, then wakes what it made: first blanks, then Awake on all
        public static void Build(Action build)
        {
            List<Component> outer = building;
            List<Component> made = building = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                building = outer;
            }
            foreach (Component c in made)
            {
                FillBlanks(c);
            }
            foreach (Component c in made)
            {
                // Awake goes to components on inactive objects too, unlike Unity, which holds
                // Awake back until the object is first active.
                Send(c, "Awake");
            }
        }

        public static void Frame()
        {
            // deltaTime is fixed at 0.02 seconds every frame, unlike Unity, where it follows the
            // real time between frames.
            Time.deltaTime = FrameTime;
            time += FrameTime;
            List<Coroutine> waiting = coroutines.ToList();
            foreach (Component c in Components().Where(c => !c.started && c.gameObject.activeInHierarchy))
            {
                c.started = true;
                Send(c, "Start");
            }
            foreach (Component c in Components().Where(c => c.started && c.gameObject.activeInHierarchy))
            {
                Send(c, "Update");
            }
            foreach (Coroutine co in waiting)
            {
                Step(co);
            }
            Input.mouseDown = Input.mouseUp = Input.escapeDown = false;
            if (pendingScene != null)
            {
                LoadPending();
            }
        }

        public static void Run(double seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            {
                Frame();
            }
        }

        public static void Tap()
        {
            Input.mouseDown = true;
            Frame();
            Input.mouseUp = true;
            Frame();
        }

        public static void Escape()
        {
            Input.escapeDown = true;
            Frame();
        }

        public static void Pause(bool paused)
        {
            foreach (Component c in Components())
            {
                Send(c, "OnApplicationPause", paused);
            }
        }

        // OnDestroy on all, the latest made first
        public static void Quit()
        {
            foreach (GameObject o in Objects.Reverse())
            {
                Destroy(o);
            }
        }

        public static void Reset()
        {
            Quit();
            objects.Clear();
            coroutines.Clear();
            pendingScene = null;
            time = 0;
            PlayerPrefs.Reload();
        }

        static IEnumerable<Component> Components()
        {
            return Objects.SelectMany(o => o.components.ToList()).Where(c => !c.destroyed && c is MonoBehaviour);
        }

        static void LoadPending()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (GameObject o in Objects.Where(o => o.transform.parent == null && !o.kept))
            {
                Destroy(o);
            }
            Build(scenes[scene]);
            foreach (Component c in Components())
            {
                // The argument is always 0, where Unity passes the loaded scene's build index.
                Send(c, "OnLevelWasLoaded", 0);
            }
        }

        internal static GameObject Root(GameObject o)
        {
            return o.transform.parent == null ? o : Root(o.transform.parent.gameObject);
        }

        internal static Component Add(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            c.name = go.name;
            go.components.Add(c);
            if (building != null)
            {
                building.Add(c);
            }
            else
            {
                FillBlanks(c);
                Send(c, "Awake");
            }
            return c;
        }

        // each public engine-typed field that the scene left null gets a blank named after the field
        static void FillBlanks(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                // Unity leaves an unassigned reference field null, but here such a field is given
                // a blank child object or asset.
                if (t.Assembly != typeof(Object).Assembly || !typeof(Object).IsAssignableFrom(t) || f.GetValue(c) != null)
                {
                    continue;
                }
                Object blank;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    GameObject child = new GameObject(f.Name);
                    child.transform.SetParent(c.transform);
                    blank = t == typeof(GameObject) ? child : (Object)Add(child, t);
                }
                else
                {
                    blank = (Object)Activator.CreateInstance(t);
                    blank.name = f.Name;
                }
                f.SetValue(c, blank);
            }
        }

        /// <summary>
        /// Destruction takes effect at once, in the middle of the frame, unlike Unity, which defers
        /// it to the end of the current frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is Component component)
            {
                Send(component, "OnDestroy");
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject go = (GameObject)obj;
            foreach (GameObject child in Objects.Where(o => o.transform.parent == go.transform))
            {
                Destroy(child);
            }
            foreach (Component c in go.components.ToList())
            {
                Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                m = messages[(type, message)] = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                m?.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static void Step(Coroutine co)
        {
            try
            {
                bool ready = co.routine.Current switch
                {
                    WaitForSeconds _ => time >= co.until,
                    WaitUntil w => w.predicate(),
                    WaitWhile w => !w.predicate(),
                    _ => true,
                };
                if (ready)
                {
                    Advance(co);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                coroutines.Remove(co);
            }
        }

        // a coroutine runs on to its next yield, and ends with its object
        internal static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = !co.owner.destroyed && co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(co);
            }
            else if (co.routine.Current is WaitForSeconds w)
            {
                co.until = time + w.seconds - FrameTime / 2;
            }
        }
    }
}
