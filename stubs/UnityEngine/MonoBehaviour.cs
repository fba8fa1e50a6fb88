// Plain stand-in for Unity's MonoBehaviour.
using System.Collections;

namespace UnityEngine {
    public class MonoBehaviour : Component {
        /// <summary>
        /// Runs the routine to its first yield; EngineHost.RunFrame resumes it once a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(routine);
    }
}
