// Plain stand-in for the part of the Unity engine that runs frames and loads serialized fields.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class EngineHost {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<IEnumerator> coroutines = new();
        private static readonly List<MonoBehaviour> behaviours = new();

        /// <summary>
        /// Resumes each running coroutine once, then calls LateUpdate on every behaviour that
        /// declares one. Returns whether any coroutines are still running.
        /// </summary>
        public static bool RunFrame() {
            foreach (IEnumerator routine in coroutines.ToArray()) {
                if (!routine.MoveNext()) coroutines.Remove(routine);
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                behaviour.GetType().GetMethod("LateUpdate", InstanceMembers)?.Invoke(behaviour, null);
            }
            return coroutines.Count > 0;
        }

        /// <summary>
        /// Sets a serialized field, or the backing field of a [field: SerializeField] property, as
        /// loading a scene or an asset does.
        /// </summary>
        public static T SetField<T>(T target, string name, object value) {
            FieldInfo field = null;
            for (var type = target.GetType(); field == null; type = type.BaseType) {
                field = type.GetField(name, InstanceMembers) ?? type.GetField($"<{name}>k__BackingField", InstanceMembers);
            }
            field.SetValue(target, value);
            return target;
        }

        internal static void Register(MonoBehaviour behaviour) => behaviours.Add(behaviour);

        internal static void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }
}
