// Stand-in for the Unity engine (UnityEngine): the object model, components and the values types
// that the project's scripts call. It is not the engine: nothing is rendered; the host drives the
// frames through Player.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            GameObject copy = Player.Copy(source);
            if (original is GameObject) return copy as T;
            return copy.GetComponent(original.GetType()) as T;
        }

        /// <summary>
        /// Acts at once, sending OnDestroy during the call, where Unity waits for the end of the
        /// frame; a component passed in is left in place, though Unity would remove it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) Player.DestroyTree(go);
        }

        /// <summary>
        /// Does nothing, so Player.Reset destroys the object too; Unity keeps it across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects that are not UI.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Player.gameObjects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Sends no OnEnable or OnDisable, which Unity calls on each change; only a first Awake
            // runs.
            activeSelfValue = value;
            if (value) Player.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return AddComponent(typeof(T)) as T;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Player.behaviours.Add(mb);
                if (activeInHierarchy && Player.building == 0) Player.DoAwake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>Stand-in for Android interop; nothing runs on Android here.</summary>
    public class AndroidJavaObject
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name };
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".bytes" };

        /// <summary>
        /// Only text files in Assets/Resources load, as TextAsset; other types give null, though
        /// Unity loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string basePath = System.IO.Path.Combine(Application.dataPath, "Resources", path);
            foreach (string ext in TextExtensions)
            {
                if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && System.IO.File.Exists(basePath + ext))
                    return new TextAsset(System.IO.File.ReadAllText(basePath + ext)) { name = System.IO.Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    public static class Application
    {
        private static string root;

        /// <summary>The project root: the nearest folder above the program that holds Assets/.</summary>
        public static string ProjectRoot
        {
            get
            {
                if (root == null)
                {
                    string dir = AppContext.BaseDirectory;
                    while (dir != null && !System.IO.Directory.Exists(System.IO.Path.Combine(dir, "Assets", "Resources")))
                        dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
                    root = dir ?? System.IO.Directory.GetCurrentDirectory();
                }
                return root;
            }
        }

        public static string dataPath => System.IO.Path.Combine(ProjectRoot, "Assets");

        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ThePinnacleOfLife");
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public class Camera : Behaviour
    {
        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Time
    {
        /// <summary>
        /// A fixed value the host may set, where Unity measures each frame and allows no setting;
        /// unscaledDeltaTime just returns it.
        /// </summary>
        public static float deltaTime { get; set; } = 0.1f;
        public static float unscaledDeltaTime => deltaTime;
    }

    /// <summary>Writes to the standard error, so that standard output stays the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
