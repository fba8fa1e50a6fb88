// Plain stand-in for Unity's ScriptableObject.
namespace UnityEngine {
    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new();
    }
}
