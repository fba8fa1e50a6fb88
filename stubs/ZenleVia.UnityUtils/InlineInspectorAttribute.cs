// Plain stand-in for the maker's helper library, which can't be had: an inspector attribute.
using UnityEngine;

namespace ZenleVia.UnityUtils.Common.Attributes {
    public class InlineInspectorAttribute : PropertyAttribute {
    }
}
