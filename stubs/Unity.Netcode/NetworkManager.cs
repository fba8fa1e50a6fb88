// Plain stand-in for Netcode's NetworkManager: it records whether this peer is the server and
// sends nothing.
using UnityEngine;

namespace Unity.Netcode {
    public class NetworkManager : MonoBehaviour {
        public static NetworkManager Singleton { get; private set; }

        public bool IsServer { get; private set; }

        public bool StartHost() {
            Singleton = this;
            IsServer = true;
            return true;
        }

        public bool StartClient() {
            Singleton = this;
            IsServer = false;
            return true;
        }
    }
}
