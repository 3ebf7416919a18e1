/*
 * Holds the match's shared state as a scene singleton. On the server it spawns a player object for
 * every connected client each time a networked scene load completes. It keeps per-team round
 * scores and ends the match when either team reaches maxScore, and it forwards the two
 * mouse-sensitivity settings to the local player's movement. Other code must set localPlayer
 * before AddScore or a sensitivity change runs, since both dereference it.
 */
using System;
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class GameManager : NetworkBehaviour
{
   public static GameManager Instance
   {
      get; private set;
   }

   [Header("Local Player")]
   public Transform localPlayer;
   public Transform localPlayerCam;

   [SerializeField] [Header("PlayerPrefab")] Transform playerPrefab;
   [Header("Score")]
   public int TeamAScore;
   public int TeamBScore;
   public int maxScore = 3;

   [SerializeField][Header("SettingUI")] private MouseSensitivity mouseXSensitivity;
   [SerializeField] private MouseSensitivity mouseYSensitivity;

   public event EventHandler OnScoreChanged;
  

    private void Awake()
    {
        // Assigned without checking for an existing instance, so the last GameManager to wake
        // becomes Instance.
        Instance = this;

        // Without a NetworkManager there is no session to take part in, so the game is sent back
        // to the Start scene.
        if (NetworkManager.Singleton == null)
        {
           Loader.Load(Loader.Scene.Start);
        }

        mouseXSensitivity.OnMouseSensitivityChanged += OnMouseXSensitivityChanged;
        mouseYSensitivity.OnMouseSensitivityChanged += OnMouseYSensitivityChanged;
    }


    public override void OnNetworkSpawn()
    {
        // Only the server subscribes, because it alone spawns the player objects.
        if (IsServer)
        {
            NetworkManager.Singleton.SceneManager.OnLoadEventCompleted += Network_OnLoadEventCompleted;
        }
    }

    public override void OnNetworkDespawn()
    {
        if (IsServer)
        {
            // A later scene load must not reach this GameManager once its scene is gone.
            NetworkManager.Singleton.SceneManager.OnLoadEventCompleted -= Network_OnLoadEventCompleted;
        }
    }

    void Network_OnLoadEventCompleted(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode, System.Collections.Generic.List<ulong> clientsCompleted, System.Collections.Generic.List<ulong> clientsTimedOut)
    {
        // Every currently connected client gets a fresh player, not just those listed in
        // clientsCompleted; with two clients, two instances are spawned per completed load.
        foreach (ulong client in NetworkManager.Singleton.ConnectedClientsIds)
        {

            var currentPlayer = Instantiate(playerPrefab);

            // The true argument is destroyWithScene, so these players are removed when the scene
            // unloads.
            currentPlayer.GetComponent<NetworkObject>().SpawnAsPlayerObject(client, true);
        }
    }


    /// <summary>
    /// Coroutine: shows the winning team, freezes and repositions the local player, then after 5
    /// seconds lets it move again, or loads the Final scene once either team reaches maxScore.
    /// Requires localPlayer to be set.
    /// </summary>
    public IEnumerator AddScore(Team team)
    {
        if (team == Team.TeamA)
        {
            GameUI.Instance.ShowWinMessage(team.ToString());

            TeamAScore++;

            var _localPlayer = localPlayer.GetComponent<PlayerMovement>();

            _localPlayer.SetCanMove(false);
            _localPlayer.SetPlayerTransform();
        }
        else
        {      
            GameUI.Instance.ShowWinMessage(team.ToString());

            TeamBScore++;

            var _localPlayer = localPlayer.GetComponent<PlayerMovement>();

            _localPlayer.SetCanMove(false);
            _localPlayer.SetPlayerTransform();
        }

        OnScoreChanged?.Invoke(this, EventArgs.Empty);

        yield return new WaitForSeconds(5f);


        // Checked only after the 5-second wait; for example, with maxScore 3, TeamAScore going
        // from 2 to 3 loads Final instead of re-enabling movement.
        if (TeamAScore >= maxScore || TeamBScore >= maxScore)
        {

            Loader.Load(Loader.Scene.Final);
            GameUI.Instance.EnableCursor();
        }
        else
        {
            localPlayer.GetComponent<PlayerMovement>().SetCanMove(true);
        }
    }


    void OnMouseXSensitivityChanged(float value)
    {
        localPlayer.GetComponent<PlayerMovement>().rotationSpeed_H = value;
    }

    void OnMouseYSensitivityChanged(float value)
    {
        localPlayer.GetComponent<PlayerMovement>().rotationSpeed_V = value;
    }
}
