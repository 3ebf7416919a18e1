/*
 * One entry in the lobby list: SetLobby stores a lobby and shows its name, and clicking the entry
 * joins that lobby by ID.
 */
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;

public class LobbyListSingleUI : MonoBehaviour
{
    [SerializeField]
    private Text T_roomName;

    private Lobby lobby;
    
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => 
        { 
            GameLobby.Instance.JoinWithId(lobby.Id);
        });
    }

    public void SetLobby(Lobby lobby)
    {
        this.lobby = lobby;
        T_roomName.text = lobby.Name;
    }

}
