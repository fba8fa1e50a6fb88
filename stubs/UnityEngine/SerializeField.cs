// Plain stand-in for Unity's SerializeField attribute; EngineHost.SetField fills such fields.
using System;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }
}
