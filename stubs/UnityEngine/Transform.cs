// Plain stand-in for Unity's Transform: position, rotation and scale through the parent chain.
// Enumerating it gives its children, as in Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity, whose Transform is made only by the engine, this stub gives every transform a
    /// public constructor and sets nothing up.
    /// </summary>
    public class Transform : Component, IEnumerable {
        private readonly List<Transform> children = new();
        private Transform parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            // Only position and rotation are restored here. localScale stays as it was, unlike
            // Unity, which also changes the local scale to keep the world scale.
            if (worldPositionStays) {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 TransformPoint(Vector3 point) {
            Vector3 scaled = new(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            Vector3 inParent = localPosition + localRotation * scaled;
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            Vector3 scaled = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new(scaled.x / localScale.x, scaled.y / localScale.y, scaled.z / localScale.z);
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }
}
