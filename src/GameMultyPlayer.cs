/*
 * Holds the networked list of PlayerData, one entry per connected client, which changes only in
 * the server's handlers. On each connect the server adds an entry on the team with fewer players,
 * and on a disconnect it removes that entry. Clients change their name, lobby id, body and ready
 * state through ServerRpcs that find the sender's entry by client id. Each change to the list
 * raises OnPlayerDataNetworkListChanged on every process. StartHost or StartClient must be called
 * to subscribe the connect handlers before the network starts.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Services.Authentication;
using UnityEngine;

/// <summary>
/// Keeps the networked player list (one entry per connected client, in join order; slot = index)
/// and the local player's name across scene loads.
/// </summary>
public class GameMultyPlayer : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake, so the latest object to wake is the instance.
    /// </summary>
    public static GameMultyPlayer Instance { get; private set; }

    /// <summary>
    /// The default of 4 matches the four room slots.
    /// </summary>
    public int maxPlayer = 4;

    /// <summary>
    /// Raised by StartClient before it connects.
    /// </summary>
    public event EventHandler OnTryingToJoinGame;
    /// <summary>
    /// Raised by the client's disconnect handler whenever it is called.
    /// </summary>
    public event EventHandler OnFailedToJoinGame;
    public event EventHandler OnPlayerDataNetworkListChanged;

    /// <summary>
    /// Both lists are indexed by body id.
    /// </summary>
    [SerializeField] private List<GameObject> playerBodyList;
    [SerializeField] private List<Avatar> playerAvatarList;

    /// <summary>
    /// Constructed in Awake, so the list exists before the object is spawned and synchronized.
    /// </summary>
    public NetworkList<PlayerData> playerDataNetworkList;

    /// <summary>
    /// Computed on each read; gives a default PlayerData while the local client has no entry.
    /// </summary>
    public PlayerData localPlayerdata => GetPlayerData();

    /// <summary>
    /// Kept only on this process; the client connect handler sends it to the server.
    /// </summary>
    private string playerName = "Player";

    private void Awake()
    {
        Instance = this;
        // Keeps the object, and so the list and the name, across scene loads.
        DontDestroyOnLoad(gameObject);

        playerDataNetworkList = new NetworkList<PlayerData>();
        playerDataNetworkList.OnListChanged += PlayerDataNetworkList_OnListChanged;
    }

    private void PlayerDataNetworkList_OnListChanged(NetworkListEvent<PlayerData> changeEvent)
    {
        OnPlayerDataNetworkListChanged?.Invoke(this, EventArgs.Empty);
    }

    public string GetPlayerName()
    {
        return playerName;
    }

    public void SetPlayerName(string playerName)
    {
        this.playerName = playerName;
    }

    public void StartHost()
    {
        // The host is both server and client. The server connect handler is subscribed before the
        // client one, and delegates run in subscription order, so the host's entry exists before
        // its own name and id RPCs look for it.
        NetworkManager.Singleton.OnClientConnectedCallback += NetworkManager_Server_OnClientConnectedCallback;
        NetworkManager.Singleton.OnClientDisconnectCallback += NetworkManager_Server_OnClientDisconnectCallback;
        NetworkManager.Singleton.OnClientConnectedCallback += NetworkManager_Client_OnClientConnectedCallback;
        // The handlers are subscribed before starting so the host's own connection is seen.
        NetworkManager.Singleton.StartHost();
    }

    public void StartClient()
    {
        OnTryingToJoinGame?.Invoke(this, EventArgs.Empty);

        NetworkManager.Singleton.OnClientConnectedCallback += NetworkManager_Client_OnClientConnectedCallback;
        NetworkManager.Singleton.OnClientDisconnectCallback += NetworkManager_Client_OnClientDisconnectCallback;
        NetworkManager.Singleton.StartClient();
    }

    private void NetworkManager_Server_OnClientConnectedCallback(ulong clientId)
    {
        // One entry per connect, appended at the end, so list order is join order.
        playerDataNetworkList.Add(new PlayerData
        {
            clientId = clientId,
            playerTeam = GetTeamWithFewerPlayers(),
        });
    }

    private void NetworkManager_Server_OnClientDisconnectCallback(ulong clientId)
    {
        // RemoveAt shifts later entries down. With three players, removing index 0 moves the
        // former slot 1 into slot 0.
        int playerDataIndex = GetPlayerDataIndexFromClientId(clientId);
        if (playerDataIndex >= 0)
        {
            playerDataNetworkList.RemoveAt(playerDataIndex);
        }
    }

    private void NetworkManager_Client_OnClientConnectedCallback(ulong clientId)
    {
        // Only this process's own connection sends its name and lobby player id.
        if (clientId == NetworkManager.Singleton.LocalClientId)
        {
            // These go through the ServerRpcs below, which the server matches to this client's
            // entry by sender id.
            SetPlayerNameServerRpc(GetPlayerName());
            SetPlayerIdServerRpc(AuthenticationService.Instance.PlayerId);
        }
    }

    private void NetworkManager_Client_OnClientDisconnectCallback(ulong clientId)
    {
        OnFailedToJoinGame?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Entries whose team is neither A nor B are not counted. Ties go to TeamA: 0/0 gives A, 1 A
    /// and 0 B gives B, 1/1 gives A.
    /// </summary>
    private Team GetTeamWithFewerPlayers()
    {
        int teamA = 0;
        int teamB = 0;
        foreach (PlayerData playerData in playerDataNetworkList)
        {
            if (playerData.playerTeam == Team.TeamA)
            {
                teamA++;
            }
            else if (playerData.playerTeam == Team.TeamB)
            {
                teamB++;
            }
        }
        return teamB < teamA ? Team.TeamB : Team.TeamA;
    }

    /// <summary>
    /// RequireOwnership is false, so any client may call this; the entry is chosen by the sender's
    /// id, not by an argument.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SetPlayerNameServerRpc(string playerName, ServerRpcParams serverRpcParams = default)
    {
        ChangeSenderPlayerData(serverRpcParams, playerData => { playerData.playerName = playerName; return playerData; });
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetPlayerIdServerRpc(string playerId, ServerRpcParams serverRpcParams = default)
    {
        ChangeSenderPlayerData(serverRpcParams, playerData => { playerData.playerId = playerId; return playerData; });
    }

    public void ChangePlayerBodyId(int bodyId)
    {
        ChangePlayerBodyIdServerRpc(bodyId);
    }

    [ServerRpc(RequireOwnership = false)]
    private void ChangePlayerBodyIdServerRpc(int bodyId, ServerRpcParams serverRpcParams = default)
    {
        ChangeSenderPlayerData(serverRpcParams, playerData => { playerData.bodyId = bodyId; return playerData; });
    }

    public void SetPlayerReady(bool isReady)
    {
        SetPlayerReadyServerRpc(isReady);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetPlayerReadyServerRpc(bool isReady, ServerRpcParams serverRpcParams = default)
    {
        ChangeSenderPlayerData(serverRpcParams, playerData => { playerData.isReady = isReady; return playerData; });
    }

    /// <summary>
    /// Reads the sender's entry, passes it through change, and writes the result back. The write
    /// into the list is what records the change. A sender with no entry is ignored.
    /// </summary>
    private void ChangeSenderPlayerData(ServerRpcParams serverRpcParams, Func<PlayerData, PlayerData> change)
    {
        int playerDataIndex = GetPlayerDataIndexFromClientId(serverRpcParams.Receive.SenderClientId);
        if (playerDataIndex >= 0)
        {
            playerDataNetworkList[playerDataIndex] = change(playerDataNetworkList[playerDataIndex]);
        }
    }

    public void KickPlayer(ulong clientId)
    {
        // Disconnecting a client leads to the server disconnect handler, which removes its entry.
        NetworkManager.Singleton.DisconnectClient(clientId);
    }

    private int GetPlayerDataIndexFromClientId(ulong clientId)
    {
        // A linear search by client id that returns -1 when the id is not found.
        for (int i = 0; i < playerDataNetworkList.Count; i++)
        {
            if (playerDataNetworkList[i].clientId == clientId)
            {
                return i;
            }
        }
        return -1;
    }

    public PlayerData GetPlayerDataFromClientId(ulong clientId)
    {
        int playerDataIndex = GetPlayerDataIndexFromClientId(clientId);
        // An unknown client gives a default PlayerData rather than an error.
        return playerDataIndex >= 0 ? playerDataNetworkList[playerDataIndex] : default;
    }

    public PlayerData GetPlayerData()
    {
        return GetPlayerDataFromClientId(NetworkManager.Singleton.LocalClientId);
    }

    public PlayerData GetPlayerDataFromPlayerIndex(int playerIndex)
    {
        // Not bounds-checked: playerIndex must be below Count, which IsPlayerIndexConnected tests.
        return playerDataNetworkList[playerIndex];
    }

    public bool IsPlayerIndexConnected(int playerIndex)
    {
        // Entries have no gaps, so with Count 2, indices 0 and 1 are connected and 2 and 3 are
        // not.
        return playerIndex < playerDataNetworkList.Count;
    }

    public int GetEnemyNum()
    {
        int enemyNum = 0;
        // Counts the entries whose team differs from the local player's.
        Team localTeam = localPlayerdata.playerTeam;
        foreach (PlayerData playerData in playerDataNetworkList)
        {
            if (playerData.playerTeam != localTeam)
            {
                enemyNum++;
            }
        }
        return enemyNum;
    }

    public GameObject GetPlayerOutLook(int bodyId)
    {
        // bodyId must be within the list as built, 0 to BodyCount - 1 in the scenes.
        return playerBodyList[bodyId];
    }

    public Avatar GetPlayerAvatar(int bodyId)
    {
        return playerAvatarList[bodyId];
    }
}
