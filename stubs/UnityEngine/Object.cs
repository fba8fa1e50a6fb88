// Plain stand-in for Unity's Object, the base of every engine object. A destroyed object equals
// null, as in Unity.
namespace UnityEngine {
    public class Object {
        private bool destroyed;

        public virtual string name { get; set; }

        public static void Destroy(Object obj) => obj.destroyed = true;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Makes a new GameObject named after the original, at a world position and rotation under
        /// parent. Components are not copied.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            GameObject clone = new(original.name + "(Clone)");
            clone.transform.SetParent(parent, false);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }
    }
}
