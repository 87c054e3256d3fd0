// Stand-in for the Unity engine (UnityEngine), which cannot run here: the objects, components and
// services that the game's scripts call, doing their work in plain C#. Engine (Engine.cs) is the
// frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The Unity objects, components and services the scripts use, in plain C#; a GameObject joins
    /// Engine.objects when made, and SetActive, StartCoroutine and SendMessage pass their work to
    /// Engine.
    /// </summary>
    public class Object
    {
        public string name;

        /// <summary>
        /// Unity destroys at the end of the frame and calls OnDestroy, but this stub deactivates
        /// and drops the object at once and calls nothing.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.SetActive(false);
            obj.destroyed = true;
            Engine.objects.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool destroyed;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active && !destroyed;

        public void SetActive(bool value)
        {
            bool waking = value && !active;
            active = value;
            if (waking)
            {
                Engine.awake(this);
            }
            if (!value)
            {
                Engine.routines.RemoveAll(r => r.owner.gameObject == this);
            }
        }

        /// <summary>
        /// Unity runs Awake at once for a MonoBehaviour added to an active object, but this stub
        /// runs none here and leaves it to the scene load or to SetActive(true).
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        // By type name, as GetComponent("Halo").
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public bool CompareTag(string tag) => this.tag == tag;

        // Calls the named method, private ones too, on each MonoBehaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.call(behaviour, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.GetComponent<Transform>();

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the body to its first yield at once; Engine.Frame resumes it.
        public void StartCoroutine(IEnumerator routine) => Engine.step(new Engine.Routine { owner = this, body = routine });

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Transform : Component
    {
        public Vector3 eulerAngles;

        /// <summary>
        /// This is plain addition with no wrap, so angles pass 360 or go below 0, unlike Unity's
        /// eulerAngles, which stay from 0 to 360.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static class Time
    {
        // The frame's seconds times timeScale, set by Engine.Frame.
        public static float deltaTime;
        // Global: it survives scene loads.
        public static float timeScale = 1;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force) => velocity += force;
    }

    public class Collider : Component
    {
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        // Playing from scene start, as with Unity's playOnAwake.
        public bool isPlaying = true;

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Halo : Behaviour
    {
    }

    /// <summary>
    /// Kept on disk at path, one key=value a line, so values survive a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.txt");

        static Dictionary<string, string> read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static string GetString(string key) => read().TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value)
        {
            var values = read();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Application
    {
        // Ends the host's loop.
        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;
        internal int scene;
    }
}
