// Stand-in for UnityEngine's ScriptableObject (Unity engine data assets).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool _awoken;
        internal bool _enabledCalled;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.OnScriptableObjectCreated(so);
            return so;
        }
    }
}
