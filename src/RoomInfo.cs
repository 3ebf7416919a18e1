/*
 * On Start, shows the name and join code of the lobby that GameLobby holds, each with a fixed
 * prefix.
 */
using Unity.Services.Lobbies.Models;
using UnityEngine;

public class RoomInfo : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text T_RoomName;
    [SerializeField] private TMPro.TMP_InputField T_RoomCode;

    private void Start()
    {
        Lobby room = GameLobby.Instance.GetRoom();

        T_RoomName.text = "Room: " + room.Name;
        T_RoomCode.text = "Code: " + room.LobbyCode;
    }
}
