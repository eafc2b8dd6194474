// Stands in for the Unity player itself: runs frames, feeds input, builds scenes and prefabs for the example and tests.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static double fixedTime;

        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToArray())
                if (go.transform.parent == null && !go.destroyed)
                    go.DestroyNow();
            GameObject.All.Clear();
            Object.destroyQueue.Clear();
            Coroutine.running.Clear();
            SceneManager.Reset();
            Resources.assets.Clear();
            Input.Reset();
            Time.timeExact = 0;
            Time.realtime = 0;
            Time.frameDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            fixedTime = 0;
            platform = RuntimePlatform.WindowsPlayer;
            QuitRequested = false;
            PlayerPrefs.Clear();
        }

        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }

        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefabRoot = true };
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Input.NextFrame();
            Time.frameCount++;
            Time.frameDeltaTime = deltaTime * Time.timeScale;
            Time.timeExact += Time.frameDeltaTime;
            Time.realtime += deltaTime;
            SceneManager.inFrame = true;
            Send("Start", b => !b.started, b => b.started = true);
            Time.inFixedStep = true;
            // Catch-up steps are not capped here, unlike Unity, which stops them at
            // Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= Time.timeExact + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate", b => b.started, null);
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.inFixedStep = false;
            Send("Update", b => b.started, null);
            Coroutine.StepAll();
            Send("LateUpdate", b => b.started, null);
            while (Object.destroyQueue.Count > 0)
            {
                Object obj = Object.destroyQueue[0];
                Object.destroyQueue.RemoveAt(0);
                if (obj is GameObject go && !go.destroyed)
                    go.DestroyNow();
                else if (obj is Component c && !c.destroyed)
                    c.DestroyNow();
                else
                    obj.destroyed = true;
            }
            SceneManager.inFrame = false;
            SceneManager.LoadPending();
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
                Frame(deltaTime);
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            Frames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
        }

        public static void SetKey(KeyCode key) { Input.pendingKeys.Add(key); }

        public static void SetMouse(Vector3 position, bool down)
        {
            Input.pendingMousePosition = position;
            Input.pendingMouseDown = down;
        }

        public static void SetTouches(params Touch[] touches) { Input.pendingTouches = touches; }

        // Sends a frame message to every live Behaviour of the scene that passes the filter, in the order they were made.
        static void Send(string message, Func<Behaviour, bool> filter, Action<Behaviour> before)
        {
            foreach (GameObject go in GameObject.SceneObjects)
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && b.live && !b.destroyed && filter(b))
                    {
                        before?.Invoke(b);
                        b.Send(message);
                    }
        }
    }
}
