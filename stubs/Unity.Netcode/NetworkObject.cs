// Plain stand-in for Netcode's NetworkObject.
using UnityEngine;

namespace Unity.Netcode {
    public class NetworkObject : MonoBehaviour {
        /// <summary>
        /// Unlike Netcode, no server check or replication happens here.
        /// </summary>
        public void Spawn() {
            foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>()) behaviour.OnNetworkSpawn();
        }
    }
}
