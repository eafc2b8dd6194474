// Stands in for UnityEngine.Application: the platform the host sets, the app's version, links and quitting.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string version { get { return "1.0"; } }
        public static RuntimePlatform platform { get { return Host.platform; } }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit() { Host.QuitRequested = true; }
    }
}
