// Part of the Unity engine stand-in: GameObject, the holder of components in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool keep;
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            _name = name;
            Engine.AddRaw(this, typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            var c = Engine.AddRaw(this, componentType);
            Engine.Sync(c);
            return c;
        }

        Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(_transform, includeInactive, list, true);
            return list.ToArray();
        }

        // The object called on is always searched, active or not; below it, an inactive object (and
        // what it holds) only with includeInactive.
        static void Collect<T>(Transform t, bool includeInactive, List<T> list, bool calledOn = false)
        {
            if (!includeInactive && !calledOn && !t.gameObject.activeSelf) return;
            foreach (var c in t.gameObject.components) if (c is T) list.Add((T)(object)c);
            foreach (var child in t.children) Collect(child, includeInactive, list);
        }

        /// <summary>
        /// A name with '/' is matched here against whole object names, where Unity walks it as a
        /// path down the hierarchy, so "UI/Menu" finds an object only if one is named exactly that.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects) if (go._name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
