using System;
using Unity.Netcode;
using Unity.Services.Lobbies;
using UnityEngine;

public class TestCharacterSelectReady : NetworkBehaviour
{
    public static TestCharacterSelectReady Instance { private set; get; }

    public NetworkVariable<int> playerNum;

    public NetworkVariable<int> readyPlayer;

    public event EventHandler OnReadyChange;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Only the server counts and spawns; clients get the object and its values from it.
        if (!IsServer)
        {
            return;
        }
        // Writing the variable before Spawn sets its initial value; the count is a snapshot and
        // UpdatePlayerNum must be called when it changes.
        playerNum.Value = NetworkManager.Singleton.ConnectedClientsIds.Count;
        if (!GetComponent<NetworkObject>().IsSpawned)
        {
            GetComponent<NetworkObject>().Spawn(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(readyPlayer.Value);  
    }

    // The object belongs to the server, so every client must be able to send this.
    [ServerRpc(RequireOwnership = false)]
    public void SetPlayerReadyServerRpc()
    {
        // Counts ready requests, not distinct players, so repeated calls from one client push it
        // up.
        readyPlayer.Value++;

        CheckPlayerReady();

    }

    [Rpc(SendTo.Server)]
    public void SetPlayerNotReadyRpc()
    {
        // Runs on the server only, which alone writes the variable.
        readyPlayer.Value--;
    }

    public void UpdatePlayerNum()
    {
        playerNum.Value = NetworkManager.Singleton.ConnectedClientsIds.Count;
    }


    void CheckPlayerReady()
    {
        // Uses >= so an overshooting count still starts the match.
        if (readyPlayer.Value >= playerNum.Value)
        {
            GameLobby.Instance.DeleteRoom();
            Loader.LoadNetwork(Loader.Scene.Game);
        }
    }

}
