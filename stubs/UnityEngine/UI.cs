// Stand-in for Unity's UI, events, scene management and event system (Unity cannot be had here): plain, in
// process, no rendering. Only what the game and example/ call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (Action call in listeners.ToList()) call(); }
        internal override UnityEventBase Copy() => new UnityEvent { listeners = listeners.ToList() };
    }

    public class UnityEvent<T> : UnityEventBase
    {
        List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T value) { foreach (Action<T> call in listeners.ToList()) call(value); }
        internal override UnityEventBase Copy() => new UnityEvent<T> { listeners = listeners.ToList() };
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class InputField : Behaviour
    {
        public Text textComponent;
        public bool interactable = true;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value;
                if (textComponent) textComponent.text = value;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset() => sceneLoaded = null;

        // The old scene's objects go (but those kept by DontDestroyOnLoad), the named one is built, then sceneLoaded.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Old root objects are destroyed even when mode is Additive, unlike Unity, which keeps
            // loaded scenes in that mode; the whole load also runs at once here, while Unity
            // completes it in the next frame.
            foreach (GameObject go in GameObject.all.Where(g => !g.transform.parent && !g.keep).ToList()) StandIn.DestroyNow(go);
            List<GameObject> before = GameObject.all.ToList();
            StandIn.loading = true;
            try
            {
                StandIn.scenes[sceneName]();
            }
            finally
            {
                StandIn.loading = false;
            }
            foreach (GameObject go in GameObject.all.Except(before).Where(g => !g.transform.parent).ToList()) StandIn.Wake(go);
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    handler(new Scene { name = sceneName }, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult { }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    // No UI lies under a typed click.
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject() => false;
        /// <summary>
        /// Leaves the list as it was, unlike Unity, which fills it with the UI raycast hits under
        /// the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }
}
