// Stands in for Unity.Netcode.Components (NetworkTransform) and Unity Transport's UnityTransport (keeps its relay data).
using Unity.Netcode;
using Unity.Networking.Transport.Relay;
using UnityEngine;

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        internal RelayServerData ServerData { get; private set; }

        public void SetRelayServerData(RelayServerData serverData)
        {
            ServerData = serverData;
        }
    }
}
