// Stand-in for Unity's frame loop and scene management (UnityEngine.SceneManagement), which cannot run
// here: the scenes in build order, each an action that builds that scene's objects, and one frame at a
// time as Unity runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<Action> scenes = new List<Action>();
        public static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static int activeScene = -1, pendingScene = -1;
        internal static AsyncOperation loading;
        static bool building;
        static int frame;
        // Scaled seconds; a double, since 60 frames of 1/60f do not add up to 1 in float.
        static double clock;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int resumeFrame;
            public double resumeAt;
        }

        /// <summary>
        /// Starts the game afresh: time scale 1, and scene 0 loaded by the next frame, which ends every
        /// earlier object, coroutine and load.
        /// </summary>
        public static void boot()
        {
            quit = false;
            activeScene = -1;
            pendingScene = 0;
            Time.timeScale = 1;
        }

        public static void Frame(double seconds)
        {
            frame++;
            Time.deltaTime = (float)(seconds * Time.timeScale);
            clock += seconds * Time.timeScale;
            if (pendingScene >= 0)
            {
                loadScene();
            }
            // Until none is left, so that the Start of an object that a Start activated runs before any
            // Update.
            MonoBehaviour starting;
            while ((starting = behaviours().FirstOrDefault(m => !m.started)) != null)
            {
                starting.started = true;
                call(starting, "Start");
            }
            foreach (var b in behaviours().ToList())
            {
                if (b.gameObject.activeSelf && b.enabled)
                {
                    call(b, "Update");
                }
            }
            foreach (var r in routines.ToList())
            {
                if (routines.Contains(r) && frame >= r.resumeFrame && clock >= r.resumeAt - 1e-6)
                {
                    step(r);
                }
            }
            if (loading != null)
            {
                // Held at exactly 0.9 until activation is allowed, then done: the scene switches next frame.
                if (loading.allowSceneActivation && loading.progress == 0.9f)
                {
                    loading.progress = 1;
                    loading.isDone = true;
                    pendingScene = loading.scene;
                    loading = null;
                }
                else
                {
                    loading.progress = Math.Min(0.9f, loading.progress + 0.25f);
                }
            }
            Advertisement.play(seconds);
        }

        static IEnumerable<MonoBehaviour> behaviours() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled);

        static void loadScene()
        {
            foreach (var o in objects)
            {
                o.destroyed = true;
                // As Unity does for an unloaded scene's objects that had woken.
                foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                {
                    call(b, "OnDestroy");
                }
            }
            objects.Clear();
            routines.Clear();
            loading = null;
            activeScene = pendingScene;
            pendingScene = -1;
            building = true;
            scenes[activeScene]();
            building = false;
            foreach (var o in objects.Where(o => o.activeSelf).ToList())
            {
                awake(o);
            }
        }

        internal static void awake(GameObject o)
        {
            if (building)
            {
                return;
            }
            foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                call(b, "Awake");
            }
        }

        // Runs a coroutine to its next yield: null resumes next frame, WaitForSeconds after that much
        // scaled time.
        internal static void step(Routine r)
        {
            routines.Remove(r);
            if (!r.body.MoveNext())
            {
                return;
            }
            r.resumeFrame = frame + 1;
            r.resumeAt = clock + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            routines.Add(r);
        }

        internal static void call(MonoBehaviour b, string method, params object[] args) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.scenes.Count;

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        public static void LoadScene(int sceneBuildIndex)
        {
            if (inBuild(sceneBuildIndex))
            {
                Engine.pendingScene = sceneBuildIndex;
            }
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!inBuild(sceneBuildIndex))
            {
                return null;
            }
            return Engine.loading = new AsyncOperation { scene = sceneBuildIndex };
        }

        static bool inBuild(int index)
        {
            if (index >= 0 && index < Engine.scenes.Count)
            {
                return true;
            }
            Debug.LogError("Cannot load scene " + index + ": not in the build");
            return false;
        }
    }
}
