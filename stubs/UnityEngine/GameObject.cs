// Plain stand-in for Unity's GameObject: a name, a layer and a list of components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class GameObject : Object {
        private readonly List<Component> components = new();

        public Transform transform { get; }
        public int layer { get; set; }

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// The primitive's mesh is an empty placeholder.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) {
            GameObject primitive = new(type.ToString());
            primitive.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            // Unity's primitive also gets a collider, but this one has none.
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }

        private Component AddComponent(Type type) {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach (Type required in require.types) {
                    if (!components.Any(required.IsInstanceOfType)) AddComponent(required);
                }
            }
            // Unlike Unity, no Awake or OnEnable is called on add.
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) EngineHost.Register(behaviour);
            return component;
        }
    }
}
