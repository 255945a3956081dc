// Stand-in for the Unity engine: only the members that the plugin and its host call. It sends no
// message by itself: whoever plays the host sends Awake, Start, FixedUpdate and OnDestroy with
// SendMessage. No Instantiate, scenes, physics or rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        // Calls the method of that name, public or not, on each component that has one.
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public Transform Find(string name)
        {
            return children.Find(child => child.name == name);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Reads the placeholder bundle: a line per object, indented one space per depth, its name (a
    // leading '-' for inactive) and its components' type names; the top line names the asset by
    // its path and the object after the file.
    public class AssetBundle
    {
        private string path;
        private GameObject asset;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var parents = new List<Transform>();
            foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                int depth = line.Length - line.TrimStart(' ').Length;
                string[] words = line.Trim().Split(' ');
                var obj = new GameObject(Path.GetFileNameWithoutExtension(words[0].TrimStart('-')));
                obj.SetActive(!words[0].StartsWith("-"));
                foreach (string type in words.Skip(1))
                {
                    obj.AddComponent(typeof(AssetBundle).Assembly.GetType(type, true));
                }
                if (depth == 0)
                {
                    bundle.path = words[0];
                    bundle.asset = obj;
                }
                else
                {
                    parents[depth - 1].children.Add(obj.transform);
                }
                parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(obj.transform);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return name == path ? asset as T : null;
        }
    }
}
