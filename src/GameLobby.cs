/*
 * Keeps the one lobby this player created or joined, and ties it to a Relay allocation so host and
 * clients connect through Netcode. Awake registers the singleton and signs in anonymously. Update
 * then lists open lobbies every three seconds while none is joined, and pings every fifteen
 * seconds while this player hosts one. Creating stores the Relay join code in the lobby's public
 * data, and each join path reads it back before starting a client.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

public class GameLobby : MonoBehaviour
{
    /// <summary>
    /// Null while browsing; set by CreatRoom or a join, and cleared only after a successful delete
    /// or leave.
    /// </summary>
    private Lobby joinedLobby;
    /// <summary>
    /// Both timers start at zero, so the first ping or query goes out on the first frame its
    /// condition holds.
    /// </summary>
    private float heartbeatTimer;
    private float listLobbyTimer;
    public static GameLobby Instance { get; private set; }

    public event EventHandler OnCreatLobbyStart;
    public event EventHandler OnCreatLobbyFailed;
    public event EventHandler OnJoinStarted;
    public event EventHandler OnQuickJoinFailed;
    public event EventHandler OnJoinFailed;
    public event EventHandler<OnLobbyListChangedEventArgs> OnLobbyListChanged;
    public class OnLobbyListChangedEventArgs : EventArgs
    {
        public List<Lobby> lobbyList;
    }

    private void Awake()
    {
        Instance = this;

        // Survives scene loads, so the lobby state carries into the Room scene.
        DontDestroyOnLoad(gameObject);
        InitializeUnityAuthentication();
    }

    private async void InitializeUnityAuthentication()
    {
        if (UnityServices.State != ServicesInitializationState.Initialized)
        {
            InitializationOptions initializationOptions = new InitializationOptions();
            // A random profile from 0 to 9999 keeps a separate cached identity per run, so two
            // copies on one machine usually sign in as different players.
            initializationOptions.SetProfile(UnityEngine.Random.Range(0, 10000).ToString());

            await UnityServices.InitializeAsync(initializationOptions);
            // Until sign-in finishes, IsSignedIn is false and the listing loop stays idle.
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            
        }
    }

    private void Update()
    {
        HandleHeartbeat();
        HandlePeriodicListLobbies();
    }

    private void HandlePeriodicListLobbies()
    {
        // Listing stops once a lobby is joined and waits for the anonymous sign-in.
        if (joinedLobby == null&&AuthenticationService.Instance.IsSignedIn)
        {
            listLobbyTimer -= Time.deltaTime;
            if (listLobbyTimer<=0f)
            {
                float listLobbyTimerMax = 3f;
                listLobbyTimer = listLobbyTimerMax;
                ListLobbies();
            }
        }
        
    }

    private void HandleHeartbeat()
    {
        // Only the host pings, which keeps the lobby active on the Lobby service.
        if (IsLobbyHost())
        {
            heartbeatTimer -= Time.deltaTime;
            if (heartbeatTimer <= 0f)
            {
                float heartbeatTimerMax = 15f;
                heartbeatTimer = heartbeatTimerMax;
                LobbyService.Instance.SendHeartbeatPingAsync(joinedLobby.Id);
            }
        }
    }

    bool IsLobbyHost()
    {
        return joinedLobby != null && joinedLobby.HostId == AuthenticationService.Instance.PlayerId;
    }

    private async void ListLobbies()
    {
        try
        {
            // Asks only for lobbies with at least one free slot, so full rooms never appear in the
            // list.
            QueryLobbiesOptions queryLobbiesOptions = new QueryLobbiesOptions
            {
                Filters = new List<QueryFilter>
                {
                    new QueryFilter(QueryFilter.FieldOptions.AvailableSlots, "0", QueryFilter.OpOptions.GT)
                }
            };
            QueryResponse queryResponse = await LobbyService.Instance.QueryLobbiesAsync(queryLobbiesOptions);
            
            OnLobbyListChanged?.Invoke(this, new OnLobbyListChangedEventArgs
            {
                lobbyList = queryResponse.Results
            });
        }
        catch (LobbyServiceException ex)
        {
            // A failed query is only logged; the timer retries three seconds later.
            Debug.LogError(ex);
        }
    }

    public async void CreatRoom(string roomName,bool isPrivate)
    {
        OnCreatLobbyStart?.Invoke(this,EventArgs.Empty);
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(GameMultyPlayer.Instance.maxPlayer);
            string relayJoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

            // The join code goes into public lobby data under RelayJoinCode, the key every join
            // path reads.
            CreateLobbyOptions createLobbyOptions = new CreateLobbyOptions
            {
                IsPrivate = isPrivate,
                Data = new Dictionary<string, DataObject>
                {
                    {"RelayJoinCode",new DataObject(DataObject.VisibilityOptions.Public,relayJoinCode) }
                }
            };

            // The transport gets the host's relay data before StartHost, so hosting runs through
            // Relay over DTLS.
            var allocationServerData = new RelayServerData(allocation,"dtls");
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(allocationServerData);

            // Assigning joinedLobby here turns on the heartbeat and turns off the listing loop.
            joinedLobby = await LobbyService.Instance.CreateLobbyAsync(roomName, GameMultyPlayer.Instance.maxPlayer, createLobbyOptions);
            GameMultyPlayer.Instance.StartHost();

            Debug.Log("創建Lobby ID: " + joinedLobby.LobbyCode + ", 創建Relay Code: " + relayJoinCode);
            Loader.Load(Loader.Scene.Room);
        }
        catch (Exception ex) when (ex is LobbyServiceException || ex is RelayServiceException)
        {
            Debug.Log(ex);
            // Lobby and Relay errors are logged and reported through OnCreatLobbyFailed, and
            // joinedLobby keeps its earlier value.
            OnCreatLobbyFailed?.Invoke(this,EventArgs.Empty);
        }
    }

    /// <summary>
    /// Joins any lobby the service picks, then connects to its relay and starts a client; the three
    /// join methods differ only in how the lobby is found.
    /// </summary>
    public async void QuickJoin()
    {
        OnJoinStarted?.Invoke(this, EventArgs.Empty);
        try
        {
            joinedLobby = await LobbyService.Instance.QuickJoinLobbyAsync();

            // Reads the code CreatRoom stored; the client's transport must hold the relay data
            // before StartClient.
            string relayJoinCode = joinedLobby.Data["RelayJoinCode"].Value;
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(relayJoinCode);

            var joinAllocationServerData = new RelayServerData(joinAllocation, "dtls");
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(joinAllocationServerData);

            GameMultyPlayer.Instance.StartClient();
        }
        catch (Exception ex) when (ex is LobbyServiceException || ex is RelayServiceException)
        {
            Debug.Log(ex);
            // A lobby joined before its relay failed is left again, so listing goes on.
            LeaveLobby();
            OnQuickJoinFailed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Same flow as QuickJoin, for a lobby code typed by the player.
    /// </summary>
    public async void JoinWithCode(String roomCode)
    {
        OnJoinStarted?.Invoke(this, EventArgs.Empty);
        try
        {
        joinedLobby = await LobbyService.Instance.JoinLobbyByCodeAsync(roomCode);

        string relayJoinCode = joinedLobby.Data["RelayJoinCode"].Value;
        JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(relayJoinCode);

        var joinAllocationServerData = new RelayServerData(joinAllocation, "dtls");
        NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(joinAllocationServerData);

        GameMultyPlayer.Instance.StartClient();
        }
        catch (Exception ex) when (ex is LobbyServiceException || ex is RelayServiceException)
        {
            Debug.Log(ex);
            // A lobby joined before its relay failed is left again, so listing goes on.
            LeaveLobby();
            OnJoinFailed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Same flow again, by lobby ID, as used by the list entries.
    /// </summary>
    public async void JoinWithId(String lobbyId)
    {
        OnJoinStarted?.Invoke(this, EventArgs.Empty);
        try
        {
            joinedLobby = await LobbyService.Instance.JoinLobbyByIdAsync(lobbyId);

            string relayJoinCode = joinedLobby.Data["RelayJoinCode"].Value;
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(relayJoinCode);

            var joinAllocationServerData = new RelayServerData(joinAllocation, "dtls");
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(joinAllocationServerData);

            GameMultyPlayer.Instance.StartClient();

            Debug.Log("加入 Lobby ID: " + lobbyId + ", 加入Relay ID: " + relayJoinCode);
        }
        catch (Exception ex) when (ex is LobbyServiceException || ex is RelayServiceException)
        {
            Debug.LogError(ex);
            // A lobby joined before its relay failed is left again, so listing goes on.
            LeaveLobby();
            OnJoinFailed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Deletes the lobby on the service; on failure joinedLobby stays set, so heartbeat and listing
    /// keep their current state.
    /// </summary>
    public async void DeleteRoom()
    {
        if (joinedLobby != null)
        {
            try
            {
                await LobbyService.Instance.DeleteLobbyAsync(joinedLobby.Id);
                joinedLobby = null;
            }
            catch (LobbyServiceException ex)
            {
                Debug.Log(ex);
            }
        }
    }
    /// <summary>
    /// Removes this player from the lobby by its own player ID; joinedLobby is cleared only once
    /// the service accepts, which lets the listing loop resume.
    /// </summary>
    public async void LeaveLobby()
    {
        if (joinedLobby != null)
        {
            try
            {
                await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId);
                joinedLobby = null;
            }
            catch(LobbyServiceException ex) 
            {
                Debug.Log(ex);
            }
        }
    }

    /// <summary>
    /// Host-only; for anyone else the call does nothing. Removing a player uses the same service
    /// call as leaving, with another ID.
    /// </summary>
    public async void KickPlayer(String playerId)
    {
        if (IsLobbyHost())
        {
            try
            {
                await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, playerId);
            }
            catch (LobbyServiceException ex)
            {
                Debug.Log(ex);
            }
        }
    }

    /// <summary>
    /// Returns the Lobby snapshot from the last create or join; nothing here refreshes it.
    /// </summary>
    public Lobby GetRoom()
    {
        return joinedLobby;
    }
}
