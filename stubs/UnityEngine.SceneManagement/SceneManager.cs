// Stands in for UnityEngine.SceneManagement: loading a scene runs the builder the host registered for its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static bool inFrame;
        static string activeScene = "";
        static string pendingScene;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
            // Outside a frame the scene loads at once, while Unity always waits for the frame's
            // end.
            if (!inFrame)
                LoadPending();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pendingOperation = new AsyncOperation();
            LoadScene(sceneName);
            return pendingOperation;
        }

        // Done at the end of the frame that asked for it, as Unity does.
        internal static void LoadPending()
        {
            if (pendingScene == null)
                return;
            string sceneName = pendingScene;
            AsyncOperation operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject go in GameObject.SceneObjects.Where(g => g.transform.parent == null && !g.dontDestroy))
                go.DestroyNow();
            activeScene = sceneName;
            // An unregistered name still empties the scene, while Unity logs an error and loads
            // nothing.
            if (builders.TryGetValue(sceneName, out Action build))
                build();
            if (operation != null)
                operation.isDone = true;
        }

        internal static void Reset()
        {
            builders.Clear();
            activeScene = "";
            pendingScene = null;
            pendingOperation = null;
            inFrame = false;
        }
    }
}
