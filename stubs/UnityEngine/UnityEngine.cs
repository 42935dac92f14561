// Stands in for the Unity engine, so that the scripts under src/ build and run outside it.
// It holds only the members that the project, its tests and its example call. Whoever plays the
// host (a test, the example) sets the mouse, the window and the data path, and calls Engine.Step()
// once a frame where Unity would run its frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public static class Input
    {
        /// <summary>
        /// A settable field here. In Unity, mousePosition is a read-only property fed by the real
        /// mouse, so here the host sets it.
        /// </summary>
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.height is read-only and comes from the window.
        /// </summary>
        public static int height;
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static int renderedFrameCount { get; internal set; }

        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Application
    {
        private static string _dataPath;

        public static string dataPath
        {
            // Unity's dataPath is read-only. Here it can be set, and until it is, it gives the
            // working directory.
            get { return _dataPath ?? Directory.GetCurrentDirectory(); }
            set { _dataPath = value; }
        }
    }

    /// <summary>
    /// The host's part of the engine loop.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Runs one frame: advances Time.renderedFrameCount and calls Update() on each live MonoBehaviour,
        /// the one that its class declares or else the nearest base class.
        /// </summary>
        public static void Step()
        {
            Time.renderedFrameCount++;
            foreach (Object obj in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                MethodInfo update = null;
                for (Type type = obj.GetType(); update == null && type != null; type = type.BaseType)
                    update = type.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public
                        | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (update != null && obj != null)
                    update.Invoke(obj, null);
            }
        }
    }

    public class Object
    {
        private static readonly List<Object> live = new List<Object>();

        private bool destroyed;

        public string name;

        public Object()
        {
            live.Add(this);
        }

        public static Object Instantiate(Object original)
        {
            // A shallow copy that keeps the same name and shares the original's components list.
            // Unity also copies the components and adds (Clone) to the name.
            Object copy = (Object)original.MemberwiseClone();
            live.Add(copy);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            // Takes effect at once here, whereas Unity destroys the object only after the current
            // frame's update.
            obj.destroyed = true;
            live.Remove(obj);
            GameObject gameObject = obj as GameObject;
            if ((object)gameObject != null)
                foreach (Component component in gameObject.components)
                    Destroy(component);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = live.FindAll(type.IsInstanceOfType);
            Object[] array = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(array);
            return array;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            foreach (Type type in components)
            {
                Component component = (Component)Activator.CreateInstance(type);
                component.gameObject = this;
                this.components.Add(component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }
    }

    /// <summary>
    /// Reads the local file that the url names, a path or a file:// url.
    /// </summary>
    public class WWW
    {
        private readonly byte[] bytes;

        private AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                // Reads the whole file in the constructor, so the request is done at once. Unity's
                // WWW fetches asynchronously over frames.
                bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
            isDone = true;
            progress = 1f;
        }

        public string url { get; private set; }

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public string error { get; private set; }

        public AssetBundle assetBundle
        {
            get
            {
                if ((object)bundle == null && error == null)
                    bundle = new AssetBundle(Encoding.UTF8.GetString(bytes));
                return bundle;
            }
        }
    }

    /// <summary>
    /// The stand-in's bundle file is text, one asset name a line.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly List<string> names = new List<string>();

        private readonly List<Object> given = new List<Object>();

        internal AssetBundle(string text)
        {
            foreach (string line in text.Split('\n'))
                if (line.Trim().Length > 0)
                    names.Add(line.Trim());
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            if (this != null && names.Contains(name))
            {
                request.asset = (Object)Activator.CreateInstance(type);
                request.asset.name = name;
                given.Add(request.asset);
            }
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in given)
                    Destroy(asset);
            Destroy(this);
        }
    }

    public class AssetBundleRequest
    {
        public int priority;

        /// <summary>
        /// Always done here, while in Unity a request may take frames to finish.
        /// </summary>
        public bool isDone { get { return true; } }

        public Object asset { get; internal set; }
    }
}
