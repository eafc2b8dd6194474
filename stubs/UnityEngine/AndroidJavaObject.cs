// Stands in for UnityEngine.AndroidJavaObject and AndroidJavaClass: Android is not the platform here, so calls are printed.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args) { Console.WriteLine(className + "." + methodName + "(" + string.Join(", ", args) + ")"); }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default;
        }

        // A static object field gives an object of that name, whose calls are printed too.
        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine(className + "." + fieldName);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
