// Stand-in for the Unity engine (UnityEngine): objects, components, behaviours and transforms as
// the game's scripts use them. Engine runs them frame by frame; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>Unity's null rule: a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>The components of type T on active objects, in the order they were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.keptOnLoad = true;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                Engine.Destroy(go);
            }
            else if (obj is Component component && !component.destroyed)
            {
                if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled)
                {
                    Engine.Call(behaviour, "OnDisable");
                }
                // The component leaves its object's list at once here, whereas Unity waits until
                // the end of the current frame before destroying it.
                Engine.Forget(component);
                component.gameObject.components.Remove(component);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool active = true;

        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Behaviours that come to be active get Awake (the first time) and OnEnable; those that stop
        /// being active get OnDisable and lose their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            List<MonoBehaviour> behaviours = transform.Subtree().SelectMany(t => t.gameObject.components)
                .OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled != value).ToList();
            active = value;
            if (Engine.loading)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.isActiveAndEnabled == value && !b.destroyed))
            {
                if (value)
                {
                    Engine.Wake(behaviour);
                }
                else
                {
                    Engine.StopCoroutines(behaviour);
                    Engine.Call(behaviour, "OnDisable");
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            if (component is MonoBehaviour behaviour && !Engine.loading && activeInHierarchy)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Calls the method of that name, public or not, on each component of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                Engine.Call(component, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            // Compares the whole name only, so a name with slashes is not read as a path down the
            // hierarchy, as Unity's Find reads it.
            return Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour behaviour && gameObject.activeInHierarchy && behaviour.awoken)
                {
                    Engine.Call(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        /// <summary>Starts the routine the named method returns; StopCoroutine with that name stops it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            Coroutine coroutine = StartCoroutine((IEnumerator)Engine.Call(this, methodName));
            coroutine.methodName = methodName;
            return coroutine;
        }

        /// <summary>Stops only routines started by that method name.</summary>
        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }
    }

    /// <summary>
    /// Position, turn about z and scale relative to the parent; the world position follows the
    /// parent's position, turn and scale.
    /// </summary>
    public sealed class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        private float localAngle;

        internal Transform()
        {
            localScale = new Vector3(1, 1, 1);
        }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                float angle = WorldAngle;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                // World position and turn are kept under the new parent, but localScale stays as
                // it was, so the world scale follows the new parent's scale, unlike Unity, which
                // adjusts the local scale to keep the world scale.
                localAngle = angle - (value == null ? 0 : value.WorldAngle);
                position = world;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        internal float WorldAngle
        {
            get { return localAngle + (parent == null ? 0 : parent.WorldAngle); }
        }

        internal Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public void Rotate(Vector3 eulerAngles)
        {
            // Only the z part is used and x and y turns are dropped, unlike Unity, which rotates
            // about all three axes.
            localAngle += eulerAngles.z;
        }

        internal IEnumerable<Transform> Subtree()
        {
            return new[] { this }.Concat(children.ToArray().SelectMany(child => child.Subtree()));
        }

        private Vector3 TransformPoint(Vector3 local)
        {
            return position + Turn(Vector3.Scale(lossyScale, local), WorldAngle);
        }

        private Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 turned = Turn(world - position, -WorldAngle);
            Vector3 scale = lossyScale;
            return new Vector3(turned.x / scale.x, turned.y / scale.y, turned.z / scale.z);
        }

        private static Vector3 Turn(Vector3 v, float degrees)
        {
            double radians = degrees * Math.PI / 180;
            double cos = Math.Round(Math.Cos(radians), 12), sin = Math.Round(Math.Sin(radians), 12);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }
    }
}
