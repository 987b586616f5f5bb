// Stand-in for Unity's UnityEngine (Unity cannot be had here): plain objects, components and frames, in process,
// with no rendering. Only what the game and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original) => StandIn.Clone(original);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = StandIn.Clone(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        // Destroyed at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued; destroying a component does nothing here, whereas Unity
            // removes that component.
            if (obj is GameObject go && !StandIn.pendingDestroy.Contains(go)) StandIn.pendingDestroy.Add(go);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            while (go.transform.parent) go = go.transform.parent.gameObject;
            go.keep = true;
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Wake skips scripts already awake, so a reactivated object gets no second OnEnable,
            // unlike Unity, which calls OnEnable on every activation.
            if (!was && activeInHierarchy) StandIn.Wake(this);
            if (was && !activeInHierarchy) StandIn.Send(this, "OnDisable", true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            StandIn.FillSerializedLists(c);
            components.Add(c);
            if (activeInHierarchy) StandIn.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// A message no script answers is dropped silently; Unity's SendMessage logs an error then,
        /// since by default it requires a receiver.
        /// </summary>
        public void SendMessage(string method) => StandIn.Send(this, method, false);

        /// <summary>
        /// Only a whole name matches here; Unity's Find also takes a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>
        /// Setting enabled only flips the flag; Unity also calls OnEnable or OnDisable when the
        /// object is active.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            StandIn.coroutines.Add(coroutine);
            StandIn.Step(coroutine);
            return coroutine;
        }

        // Unity stops here only what was started by that name as a string; the game starts none that way.
        public void StopCoroutine(string methodName) { }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        /// <summary>
        /// position and localPosition are separate fields, neither derived from the other, unlike
        /// Unity, where each follows from the other through the parent chain.
        /// </summary>
        public Vector3 position, localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only a direct child's exact name matches, unlike Unity, whose Find also follows a path
        /// down to grandchildren.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!was && gameObject.activeInHierarchy) StandIn.Wake(gameObject);
        }

        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            // relativeTo is ignored and the angles are added to the Euler angles, whereas Unity
            // with Space.Self turns about the object's own axes.
            rotation.eulerAngles += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, sizeDelta;
    }

    // Stand-in only: what Unity's player does around the scripts (frames, scenes, the serializer), for example/.
    public static class StandIn
    {
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool loading;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Forgets every object, scene and handler: a new start of the player.
        public static void Reset()
        {
            GameObject.all.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            SceneManagement.SceneManager.Reset();
            Time.time = 0;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b && b.enabled && b.gameObject.activeInHierarchy)) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.resumeAt <= Time.time + 0.0001f) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            while (pendingDestroy.Count > 0)
            {
                GameObject go = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(go);
            }
        }

        static List<MonoBehaviour> Live() => GameObject.all.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        internal static void Step(Coroutine c)
        {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy)
            {
                c.done = true;
                return;
            }
            try
            {
                if (!c.routine.MoveNext()) c.done = true;
                else c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0.001f);
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Send(go, "OnDisable", true);
            Send(go, "OnDestroy", true);
            Mark(go);
            go.transform.parentTransform?.children.Remove(go.transform);
        }

        static void Mark(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) Mark(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            GameObject.all.Remove(go);
        }

        internal static void Wake(GameObject go)
        {
            if (loading || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Call(b, "Awake");
                if (b.enabled) Call(b, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        // Calls a message on every awake script of go (and, with children, of its children).
        internal static void Send(GameObject go, string method, bool children)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) if (b.awoken) Call(b, method);
            if (children) foreach (Transform child in go.transform.children.ToList()) Send(child.gameObject, method, true);
        }

        internal static void Call(MonoBehaviour b, string method)
        {
            for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(b, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        // Unity's serializer leaves no serialized list or array null.
        internal static void FillSerializedLists(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.IsInitOnly || f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            bool wasLoading = loading;
            loading = true;
            GameObject clone = CloneTree(original, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            }
            loading = wasLoading;
            clone.name = original.name + "(Clone)";
            Wake(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag };
            go.SetActive(original.activeSelf);
            map[original] = go;
            foreach (Component c in original.components)
            {
                map[c] = c is Transform ? go.transform : go.AddComponent(c.GetType());
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (!f.IsInitOnly) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object) return map.TryGetValue(value, out object mapped) ? mapped : value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is Events.UnityEventBase unityEvent) return unityEvent.Copy();
            // Any other reference value, such as a plain class instance, ends up shared by
            // original and clone, whereas Unity's Instantiate gives the clone its own copy of
            // serializable class fields.
            return value;
        }
    }
}
