// Part of the Unity engine stand-in: the runtime behind the objects: messages by name, activation,
// Instantiate, Destroy, coroutines, Invoke, scenes and the one-frame player loop (driven by EngineHost).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string name; public float due; }
        internal class ClipData { public float length; public string[] events; }
        class Pending { public Object obj; public float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, ClipData> clips = new Dictionary<string, ClipData>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Pending> destroys = new List<Pending>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Stopwatch watch = Stopwatch.StartNew();
        static readonly Type[] stopTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static string activeScene, pendingScene;
        static AsyncOperation pendingOp;
        static int suspended;
        static double manual, lastFrame;

        /// <summary>
        /// Unlike Unity's real clock, this counts wall-clock time only when EngineHost.UseRealTime
        /// is set, plus every advance passed to Frame. With real time off, Frame(0.5) called twice
        /// gives deltas of 0.5 each and Time.time 1 at timeScale 1.
        /// </summary>
        internal static double Clock() { return (EngineHost.UseRealTime ? watch.Elapsed.TotalSeconds : 0) + manual; }

        internal static ClipData Clip(string state)
        {
            ClipData c;
            return state != null && clips.TryGetValue(state, out c) ? c : null;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
            return methods[key] = found;
        }

        internal static object Send(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            return m == null ? null : Call(m, target, args);
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

        // An animation event "Name" or "Name(argument)" goes to every script on the GameObject that has the method.
        internal static void SendEvent(GameObject go, string evt)
        {
            string name = evt, arg = null;
            int open = evt.IndexOf('(');
            // Event arguments are parsed from text here, unlike Unity, whose events carry typed
            // values set on the clip. For example, "Hit(3)" gives the name "Hit" and the argument
            // "3", which is converted to the parameter's type. A one-parameter method reached with
            // no argument gets the type's default value.
            if (open > 0) { name = evt.Substring(0, open); arg = evt.Substring(open + 1, evt.Length - open - 2); }
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = FindMethod(c.GetType(), name, arg == null ? 0 : 1) ?? FindMethod(c.GetType(), name, arg == null ? 1 : 0);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    args = new[] { arg == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null)
                        : pt == typeof(string) ? arg : pt.IsEnum ? Enum.Parse(pt, arg) : Convert.ChangeType(arg, pt, CultureInfo.InvariantCulture) };
                }
                Call(m, c, args);
            }
        }

        // ---- objects ----

        internal static Component AddRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            var t = c as Transform;
            var old = go._transform;
            if (t != null && old != null)
            {
                // A RectTransform takes the plain Transform's place.
                t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
                t._parent = old._parent;
                if (t._parent != null) t._parent.children[t._parent.children.IndexOf(old)] = t;
                t.children.AddRange(old.children);
                foreach (var child in t.children) child._parent = t;
                go.components[go.components.IndexOf(old)] = t;
                old.destroyed = true;
            }
            else go.components.Add(c);
            if (t != null) go._transform = t;
            return c;
        }

        // Sends Awake (first activation), OnEnable/OnDisable (change of active-and-enabled); deactivation stops coroutines.
        internal static void Sync(Component c)
        {
            var b = c as MonoBehaviour;
            if (suspended > 0 || b == null || b.destroyed) return;
            if (!b.awoken)
            {
                if (!b.go.activeInHierarchy) return;
                b.awoken = true;
                Send(b, "Awake");
            }
            bool want = !b.destroyed && b._enabled && b.go.activeInHierarchy;
            if (want && !b.enabledSent) { b.enabledSent = true; Send(b, "OnEnable"); }
            else if (!want && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
            if (!b.go.activeInHierarchy) StopCoroutines(b, null, null);
        }

        internal static void SyncTree(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray()) Sync(c);
            foreach (var child in go._transform.children.ToArray()) SyncTree(child.gameObject);
        }

        static List<GameObject> Roots()
        {
            return objects.FindAll(go => go._transform._parent == null);
        }

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj != null) destroys.Add(new Pending { obj = obj, due = Time.time + t });
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (go != null)
            {
                foreach (var child in go._transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var comp in go.components.ToArray()) if (!(comp is Transform)) DestroyNow(comp);
                go.destroyed = true;
                go._transform.destroyed = true;
                if (go._transform._parent != null) go._transform._parent.children.Remove(go._transform);
                objects.Remove(go);
            }
            else if (c != null)
            {
                // Destroying a Transform here destroys its whole GameObject, while Unity refuses
                // to destroy a Transform and logs an error.
                if (c is Transform) { DestroyNow(c.go); return; }
                var b = c as MonoBehaviour;
                if (b != null)
                {
                    if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                    StopCoroutines(b, null, null);
                    invokes.RemoveAll(i => i.owner == (object)b);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate: a deep copy of the hierarchy; references into it point at the copies ----

        internal static Object Clone(Object original, Transform parent)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (src == null)
            {
                // An object that is neither a GameObject nor a component is copied shallowly, so
                // its lists and other referenced objects are shared with the original. Unity's
                // Instantiate copies the serialized data instead.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy._name = original._name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            suspended++;
            try
            {
                root = CopyTree(src, map);
                root._name = src._name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component) CopyFields((Component)kv.Key, (Component)kv.Value, map);
                if (parent != null) root._transform.SetParent(parent, false);
                else { root._transform.localPosition = src._transform.position; root._transform.localRotation = src._transform.rotation; }
            }
            finally { suspended--; }
            SyncTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src._name);
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            foreach (var c in src.components)
            {
                var t = c as Transform;
                var d = t == null ? AddRaw(dst, c.GetType()) : c.GetType() == typeof(Transform) ? dst._transform : AddRaw(dst, c.GetType());
                map[c] = d;
                if (t != null) { d.transform.localPosition = t.localPosition; d.transform.localRotation = t.localRotation; d.transform.localScale = t.localScale; }
                if (c is Behaviour) ((Behaviour)d)._enabled = ((Behaviour)c)._enabled;
            }
            foreach (var child in src._transform.children)
            {
                var copy = CopyTree(child.gameObject, map);
                copy._transform._parent = dst._transform;
                dst._transform.children.Add(copy._transform);
            }
            return dst;
        }

        // Scripts' serialized fields, and all fields of the stand-in's own components.
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); Array.IndexOf(stopTypes, t) < 0; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
#pragma warning disable SYSLIB0050
                    if (t.Assembly != typeof(Object).Assembly && (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
#pragma warning restore SYSLIB0050
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Events.UnityEventBase)
            {
                // Runtime listeners stay behind; persistent ones call the copy of their target.
                var copied = (Events.UnityEventBase)Activator.CreateInstance(v.GetType(), true);
                foreach (var call in ((Events.UnityEventBase)v).persistent)
                    copied.persistent.Add(new KeyValuePair<Delegate, object[]>(call.Key.Target is Object && map.ContainsKey(call.Key.Target)
                        ? Delegate.CreateDelegate(call.Key.GetType(), map[call.Key.Target], call.Key.Method) : call.Key,
                        Array.ConvertAll(call.Value, a => CopyValue(a, map))));
                return copied;
            }
            var type = v.GetType();
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                // A serializable class is serialized by value: the copy gets its own, with its fields copied.
                var value = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                // Every field of the nested object is copied here, including private and
                // non-serialized ones, and a null one stays null. Unity keeps only serialized
                // fields and fills a null serializable class with a new instance.
                for (var t = type; t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(value, CopyValue(f.GetValue(v), map));
                return value;
            }
            var list = v as IList;
            // Only arrays and List<T> are copied element by element. Any other reference, such as
            // a dictionary, is shared by the original and the clone, where Unity would leave a
            // field it can't serialize at its initial value.
            if (list == null || !(v is Array || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) return v;
            IList copy = v is Array ? Array.CreateInstance(v.GetType().GetElementType(), list.Count) : (IList)Activator.CreateInstance(v.GetType());
            for (int i = 0; i < list.Count; i++)
                if (v is Array) copy[i] = CopyValue(list[i], map); else copy.Add(CopyValue(list[i], map));
            return copy;
        }

        // ---- coroutines ----

        internal static Coroutine StartNamed(MonoBehaviour owner, string name, params object[] args)
        {
            var m = FindMethod(owner.GetType(), name, args.Length);
            if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            return StartCoroutine(owner, Call(m, owner, args) as IEnumerator, name);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, name = name, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner && (name == null || co.name == name) && (routine == null || co.root == routine)) co.done = true;
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.wait = y;
                co.frame = Time.frameCount;
                if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            var y = co.wait;
            if (co.frame >= Time.frameCount || y is WaitForEndOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= co.until;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
                else if (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        // ---- scenes ----

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            return pendingOp = new AsyncOperation();
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            var op = pendingOp;
            pendingScene = null;
            Action builder;
            if (!scenes.TryGetValue(name, out builder)) { Debug.LogError("Scene '" + name + "' is not registered with EngineHost"); op.isDone = true; return; }
            foreach (var root in Roots()) if (!root.keep) DestroyNow(root);
            suspended++;
            try { Run(builder); }
            finally { suspended--; }
            activeScene = name;
            foreach (var root in Roots()) SyncTree(root);
            SendToActive("OnLevelWasLoaded", sceneOrder.IndexOf(name));
            op.isDone = true;
        }

        internal static void SendToActive(string name, params object[] args)
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Send(c, name, args);
        }

        // ---- the player loop: one call, one frame ----

        static IEnumerable<MonoBehaviour> Scripts()
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) yield return (MonoBehaviour)c;
        }

        internal static void Frame(double advance)
        {
            manual += advance;
            double now = Clock();
            float dt = (float)(now - lastFrame);
            lastFrame = now;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            if (pendingScene != null) LoadPendingScene();
            Action a;
            while (mainQueue.TryDequeue(out a)) Run(a);
            // This loop sends only Start and Update to scripts. FixedUpdate, LateUpdate and OnGUI,
            // which Unity calls each frame, are not sent here.
            foreach (var b in Scripts())
                if (b.enabledSent && !b.started)
                {
                    b.started = true;
                    var r = Send(b, "Start") as IEnumerator;
                    if (r != null) StartCoroutine(b, r, null);
                }
            foreach (var b in Scripts())
                if (b.enabledSent && b.started) Send(b, "Update");
            foreach (var i in invokes.ToArray())
                if (Time.time >= i.due && invokes.Remove(i) && !i.owner.destroyed) Send(i.owner, i.name);
            RunCoroutines(false);
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is Animator && ((Animator)c).isActiveAndEnabled) ((Animator)c).Advance(Time.deltaTime);
            RunCoroutines(true);
            foreach (var p in destroys.ToArray())
                if (p.due <= Time.time && destroys.Remove(p)) DestroyNow(p.obj);
        }

        internal static void Reset()
        {
            foreach (var root in Roots()) DestroyNow(root);
            objects.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear();
            clips.Clear(); scenes.Clear(); sceneOrder.Clear();
            Action a;
            while (mainQueue.TryDequeue(out a)) { }
            activeScene = pendingScene = null;
            suspended = 0;
            manual = lastFrame = 0;
            watch.Restart();
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Resources.Clear();
            PlayerPrefs.Reload();
        }
    }
}
