// Stands in for Unity.Netcode.Components (NetworkTransform) and Unity Transport's UnityTransport (keeps its relay data)
// and RelayServerData.
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

namespace Unity.Netcode.Components { public class NetworkTransform : NetworkBehaviour { } }

namespace Unity.Netcode.Transports.UTP {
public class UnityTransport : MonoBehaviour {
	internal RelayServerData ServerData { get; private set; }
	public void SetRelayServerData(RelayServerData serverData) => ServerData = serverData;
}
}

namespace Unity.Networking.Transport.Relay {
public struct RelayServerData {
	public RelayServerData(Allocation allocation, string connectionType) { }
	public RelayServerData(JoinAllocation allocation, string connectionType) { }
}
}
