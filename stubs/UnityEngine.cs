// Stand-in for the Unity engine: plain objects with only the members the plugin and its host use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    /// <summary>
    /// Equality here is by reference only, whereas Unity's Object overloads == so that a destroyed
    /// object also equals null.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class ScriptableObject : Object
    {
        // Runs the new object's Awake, as the engine does.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = Activator.CreateInstance<T>();
            // Only Awake is invoked, whereas Unity's CreateInstance also calls OnEnable.
            typeof(T).GetMethod("Awake", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(instance, null);
            return instance;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.Find(c => c is T) as T;
        }

        // Searches this object and all its children; the stand-in has no inactive objects.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            // Unlike Unity, the child is not removed from an earlier parent, and a null parent
            // throws instead of making the object a root.
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.WriteLine($"[Error  : Unity Log] {message}");
        }
    }

    // A real bundle is built by the engine's editor; this one reads a plain text list of asset
    // paths, one a line, and gives a blank asset for each listed path.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using (StreamReader reader = new StreamReader(stream))
            {
                string path;
                while ((path = reader.ReadLine()) != null)
                {
                    bundle.assets[path] = null;
                }
            }
            return bundle;
        }

        // The same object every time for a listed path, null for a path the bundle lacks.
        public T LoadAsset<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out Object asset))
            {
                return null;
            }
            if (asset == null)
            {
                // The first type asked for fixes a listed asset's type, so a later load as another
                // type gives null. A Unity bundle's assets instead keep the type they were built
                // with.
                asset = Activator.CreateInstance<T>();
                asset.name = path;
                assets[path] = asset;
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.AddressableAssets
{
    // Serves the game's assets that the host registered under their keys.
    public static class Addressables
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string key, Object asset)
        {
            assets[key] = asset;
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            // The cast throws for a key that is not a string, though Addressables also accepts
            // other keys such as an AssetReference. An unknown key gives a null result with no
            // error, whereas Addressables reports an invalid key.
            assets.TryGetValue((string)key, out Object asset);
            return new AsyncOperationHandle<T>(asset as T);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
