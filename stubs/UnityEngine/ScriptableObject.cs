// Stands in for UnityEngine.ScriptableObject: data assets made in code or read from Resources (.asset JSON).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Serial.New(type);
            so.name = "";
            return so;
        }
    }
}
