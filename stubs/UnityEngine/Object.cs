// Part of the stand-in for the Unity engine: objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : _name;
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object obj) => Engine.KeepOnLoad(obj);
        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);
        public static T FindObjectOfType<T>() where T : Object => Engine.FindObjectOfType<T>();

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal SceneRec scene;

        public GameObject(string name) : this(name, Engine.active) { }

        internal GameObject(string name, SceneRec scene)
        {
            this.name = name;
            components.Add(new RectTransform { go = this });
            this.scene = scene;
            scene?.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal GameObject root => transform.parent is null ? this : transform.parent.gameObject.root;
        internal SceneRec Scene => root.scene;
        public bool activeInHierarchy =>
            !destroyed && active && (transform.parent is null ? scene != null : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Propagate(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (Engine.IsGameType(type)) Engine.Wire(c);
            if (c is MonoBehaviour b && activeInHierarchy) Engine.Activate(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // This stub adds and returns a component of the asked type when none is found, where
            // Unity's GetComponent returns null. Only abstract types, interfaces and non-Component
            // types give null here.
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            return AddComponent(type);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour b && go.activeInHierarchy)
                {
                    if (value) Engine.Activate(b); else Engine.Deactivate(b);
                }
            }
        }
        internal bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, enabledNow, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;
        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) Engine.Try(() => value(this)); else handlers += value; }
            remove { handlers -= value; }
        }

        internal void Finish()
        {
            isDone = true;
            var h = handlers;
            handlers = null;
            if (h != null)
                foreach (Action<AsyncOperation> d in h.GetInvocationList()) Engine.Try(() => d(this));
        }
    }
}
