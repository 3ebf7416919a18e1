/*
 * Lets the local player toggle a ready flag and starts the match once everyone is ready.
 * SetPlayerReady flips a local bool, passes it to GameMultyPlayer and raises OnReadyChanged for
 * the UI. On the server, every change to GameMultyPlayer's player data list runs CheckPlayerReady,
 * which deletes the lobby room and loads the Game scene over the network once all entries are
 * ready. A second path keeps a per-client ready dictionary: a server RPC marks the sender ready,
 * copies that to all clients by client RPC, and checks the dictionary against the connected client
 * ids.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Services.Lobbies;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterSelectReady : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one the ready button reaches.
    /// </summary>
    public static CharacterSelectReady instance { private set; get; }

    public event EventHandler OnReadyChanged;

    /// <summary>
    /// Maps client id to ready flag; a missing key counts as not ready in both IsPlayerReady and
    /// the server loop.
    /// </summary>
    private Dictionary<ulong, bool> playerReadyDictionary;

    /// <summary>
    /// Starts false, so the first call to SetPlayerReady reports ready and the second reports not
    /// ready.
    /// </summary>
    private bool isReady;

    private void Awake()
    {
        instance = this;
        if(!TryGetComponent<NetworkObject>(out NetworkObject netObj))
        {
            Debug.LogError("NetworkObject component is missing!");
        }

        playerReadyDictionary = new Dictionary<ulong, bool>();
    }

    public override void OnNetworkSpawn()
    {
        // Only the server subscribes, so only it decides when the whole room is ready.
        if (IsServer)
        {
            GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged += GameMultyPlayer_OnPlayerDataNetworkListChanged;
        }
    }

    private void GameMultyPlayer_OnPlayerDataNetworkListChanged(object sender, EventArgs e)
    {
        CheckPlayerReady();
    }

    private void OnDestroy()
    {
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged -= GameMultyPlayer_OnPlayerDataNetworkListChanged;
    }

    public void SetPlayerReady()
    {
        Debug.Log("SetPalyerReady");
        isReady = !isReady;
        GameMultyPlayer.Instance.SetPlayerReady(isReady);
        OnReadyChanged?.Invoke(this, EventArgs.Empty);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetPlayerReadyServerRpc(ServerRpcParams serverRpcParams = default)
    {
        Debug.Log("Server");
        ulong senderClientId = serverRpcParams.Receive.SenderClientId;

        SetPlayerReadyClientRpc(senderClientId);

        Debug.Log($"{senderClientId} SetPlayerReadyServerRpc");
        if (!playerReadyDictionary.ContainsKey(senderClientId))
        {
            Debug.LogError("No Client");
        }
        // Written even when the key was missing, which adds the sender as ready.
        playerReadyDictionary[serverRpcParams.Receive.SenderClientId] = true;

        bool allClientsReady = true;
        foreach (ulong clientId in NetworkManager.Singleton.ConnectedClientsIds)
        {
            // A connected client with no entry ends the check just like one marked false.
            if (!playerReadyDictionary.ContainsKey(clientId) || !playerReadyDictionary[clientId])
            {
                // 這個 Client 沒有Ready
                allClientsReady = false;
                Debug.Log($"No {clientId} connected clients");
                break;
            }
        }

        if (allClientsReady)
        {
            Debug.Log("allClientsReady");
            GameLobby.Instance.DeleteRoom();
            Loader.LoadNetwork(Loader.Scene.Game);
        }
        else
        {
            Debug.Log("ClientsNotReady");
        }
    }

    [ClientRpc]
    private void SetPlayerReadyClientRpc(ulong clientId)
    {
        Debug.Log("SetPlayerReadyClientRpc");
        playerReadyDictionary[clientId] = true;
        OnReadyChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool IsPlayerReady(ulong clientId)
    {
        return playerReadyDictionary.ContainsKey(clientId) && playerReadyDictionary[clientId];
    }

    void CheckPlayerReady()
    {
        bool allClientsReady = true;
        foreach (PlayerData playerData in GameMultyPlayer.Instance.playerDataNetworkList)
        {
            if (!playerData.isReady)
            {
                allClientsReady = false;
                break;
            }
        }

        if (allClientsReady)
        {
            GameLobby.Instance.DeleteRoom();
            Loader.LoadNetwork(Loader.Scene.Game);
        }
    }
}
