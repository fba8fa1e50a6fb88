// Plain stand-in for Unity's Range attribute, an inspector slider.
namespace UnityEngine {
    public class RangeAttribute : PropertyAttribute {
        public RangeAttribute(float min, float max) { }
    }
}
