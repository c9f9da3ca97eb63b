// Stand-in for the Unity engine: Resources, TextAsset, SceneManager and AsyncOperation.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // The registered asset; else a text file under the game's Resources folder as a TextAsset; else null.
        public static Object Load(string path)
        {
            Object asset;
            if (Host.assets.TryGetValue(path, out asset)) return asset;
            return LoadText(path);
        }

        // The registered asset; else the text file as a TextAsset; else a blank placeholder of the asked type,
        // named after the path's last part and the same on every call (a GameObject one stays out of the scene).
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            T hit;
            if (Host.assets.TryGetValue(path, out asset) && (hit = As<T>(asset)) != null) return hit;
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null) return (T)(Object)text;
            }
            string key = path + "|" + typeof(T).FullName;
            if (!Host.placeholders.TryGetValue(key, out asset))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    GameObject go = new GameObject(name, false);
                    if (typeof(Component).IsAssignableFrom(typeof(T)) && go.GetComponent<T>() == null) Host.AddComponent(go, typeof(T));
                    asset = go;
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                    asset.objName = name;
                }
                Host.placeholders[key] = asset;
            }
            return As<T>(asset);
        }

        private static T As<T>(Object asset) where T : Object
        {
            T t = asset as T;
            if (t != null) return t;
            GameObject go = asset as GameObject;
            if (go != null) return go.GetComponent<T>();
            Component c = asset as Component;
            if (c != null && typeof(T) == typeof(GameObject)) return (T)(Object)c.gameObject;
            return null;
        }

        private static TextAsset LoadText(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == name)
                {
                    TextAsset text = new TextAsset(File.ReadAllText(file));
                    text.objName = name;
                    return text;
                }
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // A scene load in progress: progress rises by 0.1 a frame to 0.9, waits there while allowSceneActivation is
    // false, then the scene becomes the active one and isDone is true.
    public class AsyncOperation : YieldInstruction
    {
        private readonly string scene;
        private int steps;

        internal AsyncOperation(string scene) { this.scene = scene; }

        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal void Tick()
        {
            if (isDone) return;
            if (progress < 0.9f)
            {
                steps++;
                progress = Math.Min(0.9f, steps * 0.1f);
            }
            else if (allowSceneActivation)
            {
                progress = 1f;
                isDone = true;
                SceneManagement.SceneManager.active = scene;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name { get { return sceneName; } }
    }

    // Scenes hold nothing here: loading one only makes it the active scene; no object is destroyed.
    public static class SceneManager
    {
        internal static string active = "";

        public static void LoadScene(string sceneName) { active = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation(sceneName);
            Host.loads.Add(op);
            return op;
        }

        public static Scene GetActiveScene()
        {
            Scene s = new Scene();
            s.sceneName = active;
            return s;
        }
    }
}
