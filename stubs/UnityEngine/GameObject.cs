// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: GameObject (components, activation,
// SendMessage, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject registers itself with Engine when made and keeps its components in a list,
    /// the Transform first; SetActive and AddComponent hand over to Engine for the lifecycle calls,
    /// while lookups, SendMessage and Find walk that list, the children or Engine's objects in
    /// order.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, kept, prefab;
        readonly Transform m_Transform;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        /// False for destroyed objects and prefabs (they are not in the scene).
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || prefab || !active) return false;
                var p = m_Transform.parent;
                return p is null || p.gameObject.activeInHierarchy;
            }
        }
        internal bool IsPrefab
        {
            get { for (var t = m_Transform; !(t is null); t = t.parent) if (t.gameObject.prefab) return true; return false; }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c) { c.m_GameObject = this; comps.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in rc.types)
                    if (rt != null && GetComponent(rt) is null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.Sync(mb);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in comps) if (c is T t) return t;
            return null;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        /// Itself first, then its children depth first; inactive objects only if asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var r = new List<T>();
            Gather(this, includeInactive, r);
            return r.ToArray();
        }
        static void Gather<T>(GameObject g, bool inactive, List<T> r) where T : Component
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t) r.Add(t);
            foreach (var k in g.m_Transform.kids) Gather(k.gameObject, inactive, r);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        /// Calls the method of that name (any access level) on every script of this object.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // With no value given, a one-parameter method gets null or its type's default, where
            // Unity logs that the function needs a parameter.
            bool any = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && Engine.Call(b, methodName, value != null, value, true)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Engine.Print("SendMessage " + methodName + " has no receiver!");
        }

        /// An active object of the scene with that name; "a/b" walks down from an object named a.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in Engine.objects)
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (rooted && !(go.m_Transform.parent is null)) continue;
                if (slash < 0) return go;
                var t = go.m_Transform.Find(path.Substring(slash + 1));
                if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var go in Engine.objects) if (go.tag == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }
}
