// Plain stand-in for Netcode's NetworkBehaviour.
using UnityEngine;

namespace Unity.Netcode {
    public class NetworkBehaviour : MonoBehaviour {
        public bool IsServer => NetworkManager.Singleton.IsServer;

        public virtual void OnNetworkSpawn() { }
    }
}
