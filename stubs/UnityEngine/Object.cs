// Plain stand-in for Unity's Object, the base of every engine object.
namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }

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
