// Stand-in for the Unity player loop: the object registry, Awake/Start/Update/OnDestroy, coroutines,
// Invoke, Instantiate, Destroy, SendMessage by reflection and scene loading. The player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine
    {
        internal MonoBehaviour m_pobjOwner;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_objWait;
        internal float m_fDue;
        internal bool m_bDone;
    }

    public static class Engine
    {
        /// <summary>Builds a scene by name and returns its build index; set by the player.</summary>
        public static Func<string, int> SceneBuilder;
        /// <summary>
        /// Each Frame moves Time.time forward by this fixed step, 1/30 s by default, whatever the
        /// wall clock does, unlike Unity, where Time.time follows the real time between frames.
        /// </summary>
        public static float FrameTime = 1.0f / 30.0f;
        public static bool Quit;
        internal static bool s_bLoadingAsset;
        private static List<GameObject> s_listObjects = new List<GameObject>();
        private static List<Coroutine> s_listCoroutines = new List<Coroutine>();
        private static List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> s_listInvokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        private static List<Object> s_listDestroy = new List<Object>();
        private static Dictionary<string, MethodInfo[]> s_dictMethods = new Dictionary<string, MethodInfo[]>();
        private static string s_strPendingScene;
        internal static HashSet<KeyCode> s_setKeys = new HashSet<KeyCode>();
        internal static bool s_bAnyKey;
        internal static int s_n32Requests;

        internal static void Register(GameObject go)
        {
            if (go.m_bInScene)
                s_listObjects.Add(go);
        }

        internal static void MarkInScene(GameObject go)
        {
            go.m_bInScene = true;
            s_listObjects.Add(go);
            foreach (Transform child in go.transform.m_listChildren)
                MarkInScene(child.gameObject);
        }

        public static List<GameObject> SceneObjects()
        {
            s_listObjects.RemoveAll(go => go.m_bDestroyed);
            return new List<GameObject>(s_listObjects);
        }

        /// <summary>Removes every object and pending call: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects())
                go.m_bDestroyed = true;
            s_listObjects.Clear();
            s_listCoroutines.Clear();
            s_listInvokes.Clear();
            s_listDestroy.Clear();
            s_strPendingScene = null;
            s_setKeys.Clear();
            s_bAnyKey = false;
            Quit = false;
            Time.Reset();
            Resources.Reset();
            Application.loadedLevelName = string.Empty;
        }

        internal static Component NewComponent(Type type, GameObject go)
        {
            Component comp = (Component)Activator.CreateInstance(type, true);
            comp.m_pobjGameObject = go;
            go.m_listComponents.Add(comp);
            return comp;
        }

        internal static void Awaken(GameObject go)
        {
            if (!go.m_bInScene || !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_listComponents.ToArray())
                Awaken(c);
            foreach (Transform child in go.transform.m_listChildren.ToArray())
                Awaken(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (c.m_bAwoken || c.m_bDestroyed || !c.gameObject.m_bInScene || !c.gameObject.activeInHierarchy)
                return;
            c.m_bAwoken = true;
            if (c is MonoBehaviour)
            {
                Call(c, "Awake", null);
                if (((Behaviour)c).enabled && !c.m_bDestroyed)
                    Call(c, "OnEnable", null);
            }
        }

        private static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (!s_dictMethods.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && list.Find(x => x.GetBaseDefinition() == m.GetBaseDefinition()) == null)
                            list.Add(m);
                found = list.ToArray();
                s_dictMethods[key] = found;
            }
            return found;
        }

        /// <summary>Calls a method by name on one component, with the argument when it takes one.</summary>
        internal static bool Call(Component c, string name, object value)
        {
            MethodInfo[] methods = Methods(c.GetType(), name);
            if (methods.Length == 0)
                return false;
            MethodInfo best = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
                    best = m;
                else if (best == null && (ps.Length == 0 || value == null))
                    best = m;
            }
            if (best == null)
                best = methods[0];
            object[] args = best.GetParameters().Length == 0 ? null : new object[] { value ?? DefaultOf(best.GetParameters()[0].ParameterType) };
            try
            {
                object ret = best.Invoke(c, args);
                if (ret is IEnumerator && c is MonoBehaviour)
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)ret);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException)
            {
                Debug.LogError(c.GetType().Name + "." + name + " cannot take a " + value.GetType().Name);
            }
            return true;
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_listComponents.ToArray())
                if (c is MonoBehaviour && !c.m_bDestroyed)
                    received |= Call(c, name, value);
            return received;
        }

        // ---------------- Instantiate ----------------

        internal static Object Instantiate(Object original)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            // An original that is neither a GameObject nor a Component comes back as the same
            // object, not as a copy, unlike Unity, which clones it (a ScriptableObject, say).
            if (source == null)
                return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
            Awaken(copy);
            return original is Component ? map[original] : copy;
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.m_bActive = source.m_bActive;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            if (parent != null)
            {
                copy.transform.m_pobjParent = parent;
                parent.m_listChildren.Add(copy.transform);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_listComponents)
                if (!(c is Transform) && !c.m_bDestroyed)
                    map[c] = NewComponent(c.GetType(), copy);
            foreach (Transform child in source.transform.m_listChildren)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.Name.StartsWith("<") && !f.IsInitOnly)
                        yield return f;
        }

        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Behaviour)
                ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(copy, Remap(f.GetValue(source), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped))
                return mapped;
            if (value is Array)
            {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Remap(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                    list.Add(Remap(item, map));
                return list;
            }
            // A value that is not a UnityEngine.Object, an array or a generic list comes back as
            // the same reference, so an instance of a serializable class is shared by the original
            // and the clone, unlike Unity, which copies such fields by value.
            return value;
        }

        // ---------------- Destroy ----------------

        internal static void Destroy(Object obj, bool immediate)
        {
            if (Object.IsNull(obj))
                return;
            if (!immediate)
            {
                if (!s_listDestroy.Contains(obj))
                    s_listDestroy.Add(obj);
                return;
            }
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                foreach (Transform child in go.transform.m_listChildren.ToArray())
                    Destroy(child.gameObject, true);
                foreach (Component c in go.m_listComponents.ToArray())
                    DestroyComponent(c);
                if (go.transform.m_pobjParent != null)
                    go.transform.m_pobjParent.m_listChildren.Remove(go.transform);
                go.m_bDestroyed = true;
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
                ((Component)obj).gameObject.m_listComponents.Remove((Component)obj);
            }
            else
                obj.m_bDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_bDestroyed)
                return;
            if (c.m_bAwoken && c is MonoBehaviour)
            {
                if (((Behaviour)c).enabled && c.gameObject.activeInHierarchy)
                    Call(c, "OnDisable", null);
                Call(c, "OnDestroy", null);
            }
            c.m_bDestroyed = true;
            StopCoroutines(c as MonoBehaviour);
        }

        // ---------------- Coroutines and Invoke ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_pobjOwner = owner;
            co.m_stack.Push(routine);
            Step(co);
            if (!co.m_bDone)
                s_listCoroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_listCoroutines)
                if (co.m_pobjOwner == (object)owner)
                    co.m_bDone = true;
        }

        private static bool Ready(Coroutine co)
        {
            if (co.m_objWait is WaitForSeconds)
                return Time.time >= co.m_fDue;
            if (co.m_objWait is WWW)
                return ((WWW)co.m_objWait).isDone;
            if (co.m_objWait is Coroutine)
                return ((Coroutine)co.m_objWait).m_bDone;
            if (co.m_objWait is AsyncOperation)
                return ((AsyncOperation)co.m_objWait).isDone;
            // A null yield or any other instruction, WaitForEndOfFrame included, resumes on the
            // next Frame, while Unity resumes WaitForEndOfFrame at the end of the same frame.
            return true;
        }

        private static void Step(Coroutine co)
        {
            while (co.m_stack.Count > 0)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_bDone = true;
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co.m_stack.Push((IEnumerator)current);
                    continue;
                }
                co.m_objWait = current;
                if (current is WaitForSeconds)
                    co.m_fDue = Time.time + ((WaitForSeconds)current).m_fSeconds;
                return;
            }
            co.m_bDone = true;
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay)
        {
            s_listInvokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(owner, new KeyValuePair<string, float>(name, Time.time + delay)));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_listInvokes.RemoveAll(i => i.Key == (object)owner && (name == null || i.Value.Key == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_listInvokes.Exists(i => i.Key == (object)owner && i.Value.Key == name);
        }

        // ---------------- Frames and scenes ----------------

        internal static void LoadScene(string name)
        {
            s_strPendingScene = name;
        }

        public static bool SceneLoading { get { return s_strPendingScene != null; } }

        /// <summary>Loads a scene now: what Application.LoadLevelAsync finishes on the next frame. As in
        /// Unity, the first scene gets no OnLevelWasLoaded.</summary>
        public static void LoadSceneNow(string name)
        {
            bool first = Application.loadedLevelName == string.Empty;
            s_strPendingScene = null;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.m_bDontDestroy)
                    Destroy(go, true);
            // With no SceneBuilder set, no scene is built and every scene reports build index 0,
            // unlike Unity, which loads the scene listed in the build settings.
            int index = SceneBuilder != null ? SceneBuilder(name) : 0;
            Application.loadedLevelName = name;
            Application.loadedLevel = index;
            if (first)
                return;
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    Send(go, "OnLevelWasLoaded", index);
        }

        public static void PressKey(KeyCode key)
        {
            s_setKeys.Add(key);
            s_bAnyKey = true;
        }

        /// <summary>True while a request, a scene load, a Start or a timed call is due within the next second.</summary>
        public static bool Requesting { get { return s_n32Requests > 0; } }

        public static bool Busy
        {
            get
            {
                if (s_strPendingScene != null || s_n32Requests > 0 || s_listDestroy.Count > 0)
                    return true;
                foreach (Coroutine co in s_listCoroutines)
                    if (!co.m_bDone && !(co.m_objWait is WaitForSeconds && co.m_fDue > Time.time + 1.0f))
                        return true;
                foreach (var i in s_listInvokes)
                    if (i.Value.Value <= Time.time + 1.0f)
                        return true;
                foreach (GameObject go in SceneObjects())
                    if (go.activeInHierarchy)
                        foreach (Component c in go.m_listComponents)
                            if (c is MonoBehaviour && c.m_bAwoken && !((MonoBehaviour)c).m_bStarted && ((MonoBehaviour)c).enabled)
                                return true;
                return Tweening != null && Tweening();
            }
        }

        /// <summary>Set by the widget stand-in: true while a tween is running.</summary>
        public static Func<bool> Tweening;

        public static void Frame()
        {
            if (s_strPendingScene != null)
                LoadSceneNow(s_strPendingScene);

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_listComponents.ToArray())
                        if (c is MonoBehaviour && c.m_bAwoken && !c.m_bDestroyed && ((MonoBehaviour)c).enabled)
                            behaviours.Add((MonoBehaviour)c);
            foreach (MonoBehaviour b in behaviours)
                if (!b.m_bStarted && !b.m_bDestroyed)
                {
                    b.m_bStarted = true;
                    Call(b, "Start", null);
                }
            foreach (MonoBehaviour b in behaviours)
                if (!b.m_bDestroyed && b.enabled && b.gameObject.activeInHierarchy)
                    Call(b, "Update", null);

            foreach (Coroutine co in s_listCoroutines.ToArray())
            {
                if (co.m_bDone)
                    continue;
                if (Object.IsNull(co.m_pobjOwner) || !co.m_pobjOwner.gameObject.activeInHierarchy)
                {
                    co.m_bDone = true;
                    continue;
                }
                if (Ready(co))
                    Step(co);
            }
            s_listCoroutines.RemoveAll(co => co.m_bDone);

            foreach (var i in s_listInvokes.ToArray())
                if (i.Value.Value <= Time.time)
                {
                    s_listInvokes.Remove(i);
                    if (!Object.IsNull(i.Key))
                        Call(i.Key, i.Value.Key, null);
                }

            foreach (Object obj in s_listDestroy.ToArray())
                Destroy(obj, true);
            s_listDestroy.Clear();

            // A key given to PressKey lasts for one Frame only and is then released, so no key
            // stays held across frames as a real keyboard key can in Unity.
            s_setKeys.Clear();
            s_bAnyKey = false;
            Time.Advance(FrameTime);
        }
    }
}
