// Plain stand-in for Unity's PropertyAttribute, the base of inspector attributes.
using System;

namespace UnityEngine {
    public abstract class PropertyAttribute : Attribute {
    }
}
