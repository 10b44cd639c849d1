// Stand-in for the Unity engine: objects, game objects, components and coroutines, with Unity's meaning.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            Driver.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Driver.Root(go).kept = true;
        }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject made = null;
            Driver.Build(() =>
            {
                made = new GameObject(original.name + "(Clone)");
                // The clone is built by running the prefab's factory, not by copying the
                // original's components and fields as Unity does.
                original.factory(made);
            });
            return made;
        }

        // as in Unity, a destroyed object compares equal to null
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(Live(a), Live(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static Object Live(Object o)
        {
            return o is null || o.destroyed ? null : o;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly System.Collections.Generic.List<Component> components = new System.Collections.Generic.List<Component>();
        internal System.Action<GameObject> factory;
        internal bool kept;
        bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (live)
            {
                Driver.objects.Add(this);
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes, and no OnEnable or OnDisable is sent, unlike Unity.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Driver.Add(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public static GameObject Find(string name)
        {
            return Driver.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return Driver.Objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
        }
    }

    public class Transform
    {
        internal GameObject gameObject;
        public Vector2 localPosition;
        internal Transform parent;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            // worldPositionStays is ignored and localPosition is left as it was, unlike Unity,
            // which by default recomputes it to keep the world position.
            this.parent = parent;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal bool started;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Driver.coroutines.Add(co);
            Driver.Advance(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double until;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil
    {
        internal readonly System.Func<bool> predicate;

        public WaitUntil(System.Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class WaitWhile
    {
        internal readonly System.Func<bool> predicate;

        public WaitWhile(System.Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }
}
