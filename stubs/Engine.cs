// Stand-in of the Unity engine API: objects, components, scenes and the frame loop.
// Unity does not run here; this plain stand-in runs the game's scripts the way the engine calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>
        /// Object has no == overload here, so a destroyed object does not compare equal to null,
        /// unlike in Unity.
        /// </summary>
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            // Destroy acts at once here, marking the object and removing it from the scene list;
            // Unity waits until after the current frame's Update loop.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.objects.Remove(go);
                foreach (Transform child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
            }
        }

        /// <summary>Clones a prefab template (components with their field values, and children) into the scene.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Components are copied with MemberwiseClone, so references to objects inside the
            // cloned hierarchy still point at the original's objects; Unity remaps them to the
            // clones.
            GameObject clone = Engine.Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.AwakePending();
            return clone;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return Engine.objects.Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; internal set; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                Engine.AwakePending();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.AwakePending();
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        /// <summary>
        /// Only an exact object name matches here; Unity's Find also accepts a path of names
        /// separated by '/'.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    /// <summary>
    /// This stub's Behaviour has no enabled flag, so messages depend only on the object being
    /// active, whereas Unity sends no Update to a disabled behaviour.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this);

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public enum Space { World, Self }

    /// <summary>Position, rotation and scale. A parent adds its position; its rotation and scale are not applied to children.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            rotation = relativeTo == Space.World ? Quaternion.Euler(eulers) * rotation : rotation * Quaternion.Euler(eulers);
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.children = new List<Transform>();
            copy.parentTransform = null;
            return copy;
        }
    }

    /// <summary>The transform of a UI object.</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain fields here: setting one offset changes neither the other nor anchoredPosition,
        /// whereas Unity derives them from one another.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float due;
    }

    /// <summary>
    /// The engine's part: the scene builders that the host registers by build index, and the frame loop.
    /// </summary>
    public static class Engine
    {
        public static Action[] scenes;
        public static int loadedScene { get; private set; } = -1;
        internal static int pendingScene = -1;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int frame;

        /// <summary>Forgets everything, as a new start of the program does (kept files stay).</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            touching.Clear();
            pendingScene = loadedScene = -1;
            frame = 0;
            Time.time = 0;
            PlayerPrefs.Reload();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        /// <summary>Destroys the current scene's objects and runs builder <paramref name="index"/>; Awake follows it.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            touching.Clear();
            building = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                building = false;
            }
            loadedScene = index;
            AwakePending();
        }

        /// <summary>Takes a template out of the scene: it gets no messages and no collisions, and Instantiate clones it.</summary>
        public static GameObject Prefab(GameObject template)
        {
            objects.Remove(template);
            foreach (Transform child in template.transform.children)
                Prefab(child.gameObject);
            return template;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frame++;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Triggers();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
                Send(behaviour, "Update");
            Resume(false);
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
                Send(behaviour, "LateUpdate");
            Resume(true);

            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
            }
        }

        internal static void AwakePending()
        {
            if (building)
                return;
            foreach (GameObject go in objects.ToArray())
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!behaviour.awoken && go.activeInHierarchy)
                    {
                        behaviour.awoken = true;
                        Send(behaviour, "Awake");
                    }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag, activeSelf = original.activeSelf };
            clone.components.Clear();
            foreach (Component component in original.components)
                clone.Attach(component.Copy());
            clone.transform = (Transform)clone.components[0];
            clone.transform.parent = parent;
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, clone.transform);
            return clone;
        }

        static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (!behaviour.gameObject.activeInHierarchy)
                return;
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
                messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>OnTriggerEnter for each pair of active colliders that start to overlap this frame.</summary>
        static void Triggers()
        {
            // Any two active colliders trigger here, with no Rigidbody or isTrigger needed as in
            // Unity, and no OnTriggerExit is ever sent.
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!Overlap(a.transform, b.transform))
                        continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                        continue;
                    foreach (MonoBehaviour behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        Send(behaviour, "OnTriggerEnter", b);
                    foreach (MonoBehaviour behaviour in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        Send(behaviour, "OnTriggerEnter", a);
                }
            touching = now;
        }

        static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position;
            // Each object's localScale serves as its box size, ignoring the collider's shape,
            // parent scale and rotation, where Unity uses the collider's world bounds.
            Vector3 size = a.localScale + b.localScale;
            return Math.Abs(d.x) * 2 < size.x && Math.Abs(d.y) * 2 < size.y && Math.Abs(d.z) * 2 < size.z;
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            if (!coroutine.routine.MoveNext())
                return;
            coroutine.wait = coroutine.routine.Current;
            coroutine.frame = frame;
            coroutine.due = Time.time + (coroutine.wait is WaitForSeconds wait ? wait.seconds : 0f);
            coroutines.Add(coroutine);
        }

        /// <summary>Resumes the coroutines that are due: those waiting for the end of the frame, or the others.</summary>
        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutines.Contains(coroutine))
                    continue;
                if (!coroutine.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(coroutine);
                else if ((coroutine.wait is WaitForEndOfFrame) == endOfFrame
                    && (endOfFrame || (frame > coroutine.frame && Time.time >= coroutine.due)))
                    Step(coroutine);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
