// Stand-in for the Unity engine: the host's part (scenes, the frame loop, messages, Instantiate's copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Registers scenes, loads them, takes input and runs frames of 0.02 s in the engine's order.
    /// </summary>
    public static class Host
    {
        internal class InvokeCall
        {
            public MonoBehaviour owner;
            public string name;
            public float due;
            public float repeat;
        }

        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<Collider> s_Colliders = new List<Collider>();
        internal static List<InvokeCall> s_Invokes = new List<InvokeCall>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();
        internal static List<GameObject> s_Created;
        internal static int s_PendingScene = -1;
        static Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
        static Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool s_Quit;

        /// <summary>Script exceptions, logged as the engine does and kept for the host to check.</summary>
        public static List<Exception> Errors = new List<Exception>();

        public static bool HasQuit
        {
            get { return s_Quit; }
        }

        public static void RegisterScene(int index, Action build)
        {
            s_Scenes[index] = build;
        }

        public static void Start(string dataPath)
        {
            foreach (GameObject go in s_Objects.ToList())
                Remove(go);
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            Physics.s_Overlaps.Clear();
            Errors.Clear();
            Input.s_Held.Clear();
            Input.s_WasHeld.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            Random.InitState(0);
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            Application.isQuitRequested = false;
            PlayerPrefs.Reload();
            s_Quit = false;
            LoadScene(0);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !s_Quit; i++)
                Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Physics.Step();
            // In this stub FixedUpdate reaches every live behaviour, including disabled ones and
            // those not yet started, while Unity skips disabled behaviours and calls Start before
            // a behaviour's first FixedUpdate.
            foreach (MonoBehaviour mb in Live())
                Send(mb, "FixedUpdate");
            Resume(c => c.waitFor is WaitForFixedUpdate);
            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour mb in live.Where(m => !m.m_Started && m.enabled))
            {
                mb.m_Started = true;
                Send(mb, "Start");
            }
            foreach (MonoBehaviour mb in live)
                if (mb.m_Started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.m_Destroyed)
                    Send(mb, "Update");
            Resume(c => c.waitFor == null || (c.waitFor is float until && Time.time >= until));
            foreach (InvokeCall call in s_Invokes.Where(i => i.due <= Time.time + 1e-4f).OrderBy(i => i.due).ToList())
            {
                if (call.repeat > 0)
                    call.due += call.repeat;
                else
                    s_Invokes.Remove(call);
                if (!call.owner.m_Destroyed)
                    Send(call.owner, call.name);
            }
            foreach (var pending in s_PendingDestroy.Where(p => p.due <= Time.time + 1e-4f).ToList())
            {
                s_PendingDestroy.Remove(pending);
                Remove(pending.obj);
            }
            if (s_PendingScene >= 0)
                LoadScene(s_PendingScene);
            Input.s_WasHeld = new HashSet<KeyCode>(Input.s_Held);
            Input.s_MouseX = Input.s_MouseY = 0f;
            Time.time += Time.deltaTime;
            if (Application.isQuitRequested)
                Quit();
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                Input.s_Held.Add(key);
            else
                Input.s_Held.Remove(key);
        }

        public static void SetMouse(float dx, float dy)
        {
            Input.s_MouseX = dx;
            Input.s_MouseY = dy;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live())
                Send(mb, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            if (s_Quit)
                return;
            foreach (MonoBehaviour mb in Live())
                Send(mb, "OnApplicationQuit");
            s_Quit = true;
        }

        public static GameObject Prefab(GameObject go)
        {
            go.m_Prefab = true;
            return go;
        }

        public static List<GameObject> Roots()
        {
            return s_Objects.Where(g => g.InScene && g.transform.parent == null).ToList();
        }

        static MonoBehaviour[] Live()
        {
            return s_Behaviours.Where(m => !m.m_Destroyed && m.gameObject.InScene && m.gameObject.activeInHierarchy).ToArray();
        }

        static void LoadScene(int index)
        {
            s_PendingScene = -1;
            foreach (GameObject go in s_Objects.Where(g => !g.transform.root.gameObject.m_DontDestroy).ToList())
                Remove(go);
            s_Created = new List<GameObject>();
            s_Scenes[index]();
            List<GameObject> created = s_Created;
            s_Created = null;
            foreach (GameObject go in created)
                Wake(go);
        }

        /// <summary>
        /// Awake, then OnEnable, for the behaviours of an object that has become active in the
        /// scene, and for those of its active children.
        /// </summary>
        internal static void Wake(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.m_Destroyed)
                    Send(mb, "OnEnable");
            }
            foreach (Transform child in go.transform)
                if (s_Created == null || !s_Created.Contains(child.gameObject))
                    Wake(child.gameObject);
        }

        /// <summary>
        /// This stub sends no OnDisable or OnDestroy message on removal, while Unity sends them to
        /// the behaviours it destroys.
        /// </summary>
        static void Remove(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is Component c)
            {
                // This stub silently ignores a destroyed Transform; Unity also refuses to destroy
                // it, but logs an error.
                if (c is Transform)
                    return;
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
                Forget(c);
                return;
            }
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform)
                Remove(child.gameObject);
            go.transform.SetParent(null, false);
            go.m_Destroyed = true;
            foreach (Component comp in go.m_Components)
            {
                comp.m_Destroyed = true;
                Forget(comp);
            }
            s_Objects.Remove(go);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                s_Invokes.RemoveAll(i => i.owner == (object)mb);
            }
            if (c is Collider col)
                s_Colliders.Remove(col);
        }

        /// <summary>
        /// Calls a message method by name, private ones and those declared by a base class
        /// included; an exception is logged and kept, and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name, args.Length);
            if (!s_Methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = mb.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                s_Methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(mb, args);
                if (result is IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Runs a coroutine up to its next yield and records what it waits for.
        /// </summary>
        internal static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Errors.Add(e);
                Debug.LogError(e);
                return;
            }
            object current = c.routine.Current;
            c.frame = Time.frameCount;
            if (current is WaitForSeconds w)
                c.waitFor = Time.time + w.m_Seconds;
            else if (current is IEnumerator nested)
                c.waitFor = c.owner.StartCoroutine(nested);
            else
                c.waitFor = current is YieldInstruction ? current : null;
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
            {
                if (c.done || c.owner.m_Destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(c);
                    continue;
                }
                bool nestedDone = c.waitFor is Coroutine n && n.done;
                if (c.frame < Time.frameCount && (due(c) || nestedDone))
                    Step(c);
            }
        }

        /// <summary>
        /// Instantiate: copies the object's hierarchy as a save and load would, remapping
        /// references into the copy; its behaviours wake at once when it is active.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            List<GameObject> outer = s_Created;
            s_Created = new List<GameObject>();
            GameObject copy = CopyObject(source, map);
            s_Created = outer;
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map, pair.Key.GetType(), 0);
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            if (outer != null)
                outer.Add(copy);
            else
                Wake(copy);
            return map[original];
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.m_LocalPosition = source.transform.m_LocalPosition;
            go.transform.m_LocalRotation = source.transform.m_LocalRotation;
            go.transform.m_LocalScale = source.transform.m_LocalScale;
            foreach (Component c in source.m_Components.Skip(1))
                map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool saved = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (saved && !f.IsNotSerialized && !f.IsInitOnly && Saveable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Saveable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return !type.GetElementType().IsArray && Saveable(type.GetElementType());
            if (type.IsGenericType)
            {
                Type arg = type.GetGenericArguments()[0];
                return type.GetGenericTypeDefinition() == typeof(List<>) && !(arg.IsGenericType && arg.GetGenericTypeDefinition() == typeof(List<>)) && Saveable(arg);
            }
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // In this stub a null field of a serializable class stays null in the copy, while
            // Unity's serializer fills such a field with a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return result;
            }
            if (value is IList list)
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(CopyValue(item, map, depth));
                return result;
            }
            if (depth > 8)
                return null;
            object copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map, value.GetType(), depth + 1);
            return copy;
        }
    }
}
