/*
 * Wraps Relay setup for Netcode: hosting creates an allocation and returns its join code, and
 * joining turns that code into relay data for the transport.
 */
using System;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

public class RelayManager : MonoBehaviour
{
    string joinCode;
    string ip;
    int port;
    Guid allocationId;
    byte[] connectionData;
    public static RelayManager Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Hands the allocation to the transport for hosting; only the join code is kept and returned.
    /// Other players pass it to JoinRelay.
    /// </summary>
    public async Task<string> CreatRelay(int maxPlayer)
    {
        Allocation allocation = await RelayService.Instance.CreateAllocationAsync(maxPlayer);
        // The relay data is set before the join code is fetched, so the transport is configured
        // even if that later call fails.
        NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));

        joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

        return joinCode;

    }

    /// <summary>
    /// Returns true once the join allocation resolves; a failure surfaces as an exception from the
    /// awaited task, not as false.
    /// </summary>
    public async Task<bool> JoinRelay(string joinCode)
    {
           JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(joinCode);
        NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(joinAllocation, "dtls"));

        return true;
    }
}
