// Stands in for UnityEngine.Animator: parameters kept by hash, no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        public float speed = 1f;

        public static int StringToHash(string name) { return Shader.PropertyToID(name); }

        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        /// <summary>
        /// The trigger stays true here; in Unity a transition consumes and clears it.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; }

        public void Play(string stateName, int layer, float normalizedTime) { }
    }
}
