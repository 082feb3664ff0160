// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: the host side (scenes, frames) and the
// object lifecycle, coroutines and destroys that the rest of the stand-in relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the headless scene by hand: the host registers scene builders, loads one and calls
    /// Frame once per frame, which runs queued Starts, Update, due coroutines, LateUpdate, a
    /// physics step, end-of-frame coroutines, due destroys and then any asked scene load. Sync and
    /// Refresh turn activation and enabling into Awake, OnEnable and OnDisable calls, Call finds
    /// message methods by reflection, and Clone copies a tree for Instantiate.
    /// </summary>
    public static class Engine
    {
        public static TextWriter Out = Console.Out;
        public static string DataRoot = Path.Combine(
            Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            ".config", "unity3d", "Studio", "Game");
        public static bool QuitRequested { get; internal set; }

        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static bool deferAwake, afterEof = true;
        internal static int pendingLoad = -1;

        public static void Print(string line) { Out.WriteLine(line); }
        public static void RegisterScene(int index, Action builder) { scenes[index] = builder; }
        public static void MarkPrefab(GameObject go) { go.prefab = true; Refresh(go); }
        public static void LoadFirstScene(int index) { LoadScene(index); }

        public static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            foreach (var go in objects)
                if (!go.destroyed && !go.IsPrefab && (includeInactive || go.activeInHierarchy)) list.Add(go);
            return list;
        }

        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            afterEof = false;
            Input.BeginFrame();
            RunStarts();
            Broadcast("Update");
            RunRoutines(false);
            Broadcast("LateUpdate");
            // Physics advances once per frame, by the whole frame's time and after LateUpdate,
            // unlike Unity, which runs its fixed physics steps before Update.
            Physics.Step(Time.deltaTime);
            afterEof = true;
            RunRoutines(true);
            RunDestroys();
            if (pendingLoad >= 0) LoadScene(pendingLoad);
        }

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
            objects.Clear(); scenes.Clear(); starts.Clear(); routines.Clear(); destroys.Clear();
            Physics.pairs.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.Forget(); QualitySettings.Reset();
            AudioListener.volume = 1f;
            QuitRequested = false; Application.loadedLevel = 0; pendingLoad = -1;
            deferAwake = false; afterEof = true;
        }

        // ---- scene loading ----
        internal static void LoadScene(int index)
        {
            pendingLoad = -1;
            if (!scenes.TryGetValue(index, out var builder))
            {
                Print("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.kept && !go.prefab) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            Application.loadedLevel = index;
            Time.levelStart = Time.t;
            deferAwake = true;
            try { builder(); }
            catch (Exception e) { LogException(e); }
            finally { deferAwake = false; }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) Refresh(go);
            RunDestroys();
        }

        // ---- lifecycle ----
        internal static void Refresh(GameObject go)
        {
            if (deferAwake || go.destroyed) return;
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb) Sync(mb);
            foreach (var k in go.transform.kids.ToArray()) Refresh(k.gameObject);
        }

        internal static void Sync(MonoBehaviour b)
        {
            if (deferAwake || b.destroyed) return;
            if (b.gameObject.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            bool active = b.gameObject.activeInHierarchy;
            bool want = active && b.awoken && b.enabled && !b.destroyed;
            if (want && !b.enabledCalled)
            {
                b.enabledCalled = true;
                if (!b.started && !b.startQueued) { b.startQueued = true; starts.Add(b); }
                Call(b, "OnEnable");
            }
            else if (!want && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
            if (!active) StopRoutines(b);
        }

        static void RunStarts()
        {
            var rest = new List<MonoBehaviour>();
            for (int i = 0; i < starts.Count; i++)
            {
                var b = starts[i];
                if (b.destroyed) continue;
                if (!b.enabledCalled) { rest.Add(b); continue; }
                b.startQueued = false; b.started = true;
                Call(b, "Start");
            }
            starts.Clear(); starts.AddRange(rest);
        }

        static void Broadcast(string message)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.comps.ToArray())
                    if (c is MonoBehaviour b && b.started && b.enabledCalled && !b.destroyed && go.activeInHierarchy)
                        Call(b, message);
            }
        }

        static MethodInfo Method(Type t, string name, bool arg)
        {
            var key = (t, name, arg);
            if (methods.TryGetValue(key, out var m)) return m;
            MethodInfo zero = null, one = null;
            for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 && zero == null) zero = mi;
                    else if (n == 1 && one == null) one = mi;
                }
            return methods[key] = arg ? one ?? zero : zero;
        }

        /// Calls a message method by name on a script (any access level); false if it has none.
        internal static bool Call(MonoBehaviour b, string name, bool hasArg = false, object arg = null, bool anyArity = false)
        {
            var m = Method(b.GetType(), name, hasArg) ?? (anyArity ? Method(b.GetType(), name, !hasArg) : null);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            object r;
            // A thrown exception is printed as one line with its type, message and method, unlike
            // Unity, which logs the stack trace; the call still counts as made.
            try { r = m.Invoke(b, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return true; }
            catch (Exception e) { LogException(e); return true; }
            // Any message method that returns an IEnumerator runs as a coroutine here, while Unity
            // allows that only for some messages, such as Start.
            if (r is IEnumerator en) b.StartCoroutine(en);
            return true;
        }

        internal static void LogException(Exception e)
        {
            var site = e.TargetSite;
            string where = site == null ? "" : site.DeclaringType?.Name + "." + site.Name;
            var dt = site?.DeclaringType;
            if (dt != null && dt.Name.StartsWith("<") && dt.DeclaringType != null)   // inside a coroutine
                where = dt.DeclaringType.Name + "." + dt.Name.Substring(1, dt.Name.IndexOf('>') - 1);
            Print(e.GetType().Name + ": " + e.Message + (where != "" ? " (in " + where + ")" : ""));
        }

        // ---- coroutines ----
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (!Alive(c.owner)) { c.done = true; return; }
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; }
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                if (y is IEnumerator nested) y = c.owner.StartCoroutine(nested);
                if (y is WaitForSeconds w) { c.kind = 1; c.frame = Time.frameCount + 1; c.until = Time.t + w.seconds; return; }
                if (y is WaitForEndOfFrame) { c.kind = 2; c.frame = afterEof ? Time.frameCount + 1 : Time.frameCount; return; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    c.kind = 3; other.waiters.Add(c); return;
                }
                c.kind = 0; c.frame = Time.frameCount + 1;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (var w in c.waiters.ToArray()) if (!w.done && w.kind == 3) Step(w);
            c.waiters.Clear();
        }

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void StopRoutines(MonoBehaviour b)
        {
            foreach (var c in routines) if (ReferenceEquals(c.owner, b)) c.done = true;
        }

        static void RunRoutines(bool eof)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { c.done = true; continue; }
                bool go = eof ? c.kind == 2 && c.frame <= Time.frameCount
                    : (c.kind == 0 && c.frame <= Time.frameCount)
                      || (c.kind == 1 && c.frame <= Time.frameCount && Time.t >= c.until - 1e-5);
                if (go) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float delay)
        {
            if (o is null || o.destroyed) return;
            destroys.Add((o, Time.t + delay));
        }

        static void RunDestroys()
        {
            for (int i = 0; i < destroys.Count;)
            {
                if (destroys[i].at <= Time.t + 1e-5) { var o = destroys[i].obj; destroys.RemoveAt(i); DestroyNow(o); }
                else i++;
            }
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>
        /// Asked to destroy a Transform, this does nothing, unlike Unity, which logs an error.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (var go in all)
                    foreach (var c in go.comps.ToArray())
                        if (c is MonoBehaviour b && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                foreach (var go in all)
                    foreach (var c in go.comps.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                foreach (var go in all)
                {
                    go.destroyed = true;
                    foreach (var c in go.comps) { c.destroyed = true; if (c is MonoBehaviour b) StopRoutines(b); }
                }
                g.transform.Detach();
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                    StopRoutines(b);
                }
                c.destroyed = true;
                c.gameObject.comps.RemoveAll(x => ReferenceEquals(x, c));
            }
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var k in g.transform.kids) Collect(k.gameObject, all);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3 pos, Quaternion rot)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null || src.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.from, p.to, map, 0);
            root.name = src.name + "(Clone)";
            root.transform.position = pos;
            root.transform.rotation = rot;
            Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
            g.active = s.active;
            map[s] = g; map[s.transform] = g.transform;
            var t = g.transform;
            t.Attach(parent);
            t.localPosition = s.transform.localPosition;
            t.localRotation = s.transform.localRotation;
            t.localScale = s.transform.localScale;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n; pairs.Add((c, n));
            }
            foreach (var k in s.transform.kids) CloneTree(k.gameObject, t, map, pairs);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, Object> map, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out var v)) f.SetValue(to, v);
                }
        }

        static bool TryCopy(object v, Type ft, Dictionary<object, Object> map, int depth, out object r)
        {
            r = v;
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (v != null && map.TryGetValue(v, out var m)) r = m;
                return true;
            }
            if (ft.IsValueType || ft == typeof(string)) return true;
            // Reference fields nested more than eight levels down keep what the clone's
            // constructor gave them, a shallower limit than Unity's ten levels.
            if (depth > 7) return false;
            if (ft.IsArray && ft.GetArrayRank() == 1)
            {
                var et = ft.GetElementType();
                var a = v as Array;
                var n = Array.CreateInstance(et, a?.Length ?? 0);
                for (int i = 0; i < n.Length; i++)
                {
                    if (!TryCopy(a.GetValue(i), et, map, depth + 1, out var e)) return false;
                    n.SetValue(e, i);
                }
                r = n; return true;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = ft.GetGenericArguments()[0];
                var n = (IList)Activator.CreateInstance(ft);
                if (v != null)
                    foreach (var e in (IList)v)
                    {
                        if (!TryCopy(e, et, map, depth + 1, out var x)) return false;
                        n.Add(x);
                    }
                r = n; return true;
            }
            if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false))
            {
                if (v == null) return true;
                var vt = v.GetType();
                object n;
                try { n = Activator.CreateInstance(vt, true); }
                catch (MissingMethodException) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt); }
                CopyFields(v, n, map, depth + 1);
                r = n; return true;
            }
            return false;
        }
    }
}
