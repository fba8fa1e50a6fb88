// Plain stand-in for Unity's RequireComponent attribute; GameObject.AddComponent honours it.
using System;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute {
        public readonly Type[] types;

        public RequireComponent(Type requiredComponent, Type requiredComponent2) {
            types = new[] { requiredComponent, requiredComponent2 };
        }
    }
}
