/*
 * Checks the room scene from the host's side, using simulated clients joined by name. The tests
 * cover the room name and code display, slot contents and team assignment, body choice, kicking,
 * ready-driven scene loading and the client's view when the host disconnects. HostRoom opens the
 * room as Ann with client id 0.
 */
using System.Linq;
using Unity.Netcode;
using Unity.Services.Lobbies;
using UnityEngine;
using Xunit;

public class RoomTests : GameTest
{
    [Fact]
    public void RoomInfoShowsNameAndCode()
    {
        HostRoom("Den");
        Assert.Equal("Room: Den", Text("T_RoomName"));
        // The expected code is read from the live lobby, because each hosted room gets a new code.
        Assert.Equal("Code: " + GameLobby.Instance.GetRoom().LobbyCode, Get<TMPro.TMP_InputField>("T_RoomCode").text);
    }

    [Fact]
    public void SlotsFollowConnectedPlayersWithTeamsInTurn()
    {
        HostRoom();
        Do("join Bob", "join Cid");
        for (int i = 0; i < 3; i++)
        {
            // Slots fill in connection order, and teams alternate by join order: A, B, A.
            Assert.True(Active($"Slot{i}/Player"));
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }[i], Text($"Slot{i}/T_PlayerName"));
            Assert.Equal(new[] { Team.TeamA, Team.TeamB, Team.TeamA }[i], Get<PlayerValue>($"Slot{i}/Player").playerTeam.Value);
            Assert.False(Active($"Slot{i}/ReadyMark"));
            // Every player starts with body 0, so its animator uses Avatar0.
            Assert.Equal("Avatar0", Get<PlayerAnimation>($"Slot{i}/Player").animator.avatar.name);
        }
        Assert.False(Active("Slot3/Player"));
        // On the host, whose client id is 0, the main camera sits at the first slot's camera.
        Assert.Equal(Obj("Slot0/SlotCamera").transform.position, Camera.main.transform.position);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void BodyButtonChangesTheLocalPlayersBody()
    {
        HostRoom();
        // Choosing a body changes only the local player. Bob's slot keeps Body0, and the chosen
        // button is enlarged to 1.5 while the others stay at 1.
        Do("join Bob", "click B_Body1", "wait 0.1");
        Assert.Equal(1, GameMultyPlayer.Instance.GetPlayerData().bodyId);
        Assert.Equal("Body1(Clone)", Obj("Slot0/Body").transform.GetChild(0).name);
        Assert.Equal("Avatar1", Get<PlayerAnimation>("Slot0/Player").animator.avatar.name);
        Assert.Equal("Body0(Clone)", Obj("Slot1/Body").transform.GetChild(0).name);
        Assert.Equal(1.5f, Obj("B_Body1").transform.localScale.x);
        Assert.Equal(1f, Obj("B_Body0").transform.localScale.x);
    }

    [Fact]
    public void HostKicksAPlayerOutOfRoomAndNetwork()
    {
        HostRoom();
        // Kicking slot 2 removes client 2 from the network and "player-Cid" from the lobby. The
        // host does not see the disconnect panel.
        Do("join Bob", "join Cid", "click Slot2/B_kick");
        Assert.Equal(new ulong[] { 0, 1 }, NetworkManager.Singleton.ConnectedClientsIds);
        Assert.DoesNotContain("player-Cid", GameLobby.Instance.GetRoom().Players.Select(p => p.Id));
        Assert.False(Active("Slot2/Player"));
        Assert.False(Active("HostDisconnectUI"));
    }

    [Fact]
    public void GameLoadsWhenEveryConnectedPlayerIsReady()
    {
        HostRoom();
        string lobbyId = GameLobby.Instance.GetRoom().Id;
        // The ready button toggles, so a second click clears the host's mark.
        Do("join Bob", "click B_ready");
        Assert.True(Active("Slot0/ReadyMark"));
        Do("wait 0.1", "click B_ready");
        Assert.False(Active("Slot0/ReadyMark"));
        // The scene changes one tick after the last player becomes ready. The lobby is then
        // dropped and can no longer be joined by id.
        Do("click B_ready", "as 1 call GameMultyPlayer GameMultyPlayer.SetPlayerReady true");
        Assert.True(Active("Slot1/ReadyMark"));
        Assert.Equal("Room", EngineHost.ActiveScene);
        Do("wait 0.1");
        Assert.Equal("Game", EngineHost.ActiveScene);
        Assert.Null(GameLobby.Instance.GetRoom());
        Assert.True(LobbyService.Instance.JoinLobbyByIdAsync(lobbyId).IsFaulted);
    }

    [Fact]
    public void ClientSeesHostGoneAndGoesBackToLobby()
    {
        // A room named Oak is created; after a three-second wait the lobby is joined through its
        // button and the Room scene is loaded.
        ToLobby();
        Do("room Oak", "wait 3", "click B_JoinLobby", "load Room");
        Assert.False(Active("HostDisconnectUI"));
        // Dropping the connection shows the host-disconnected panel, and its button returns to the
        // Lobby scene.
        Do("drop");
        Assert.True(Active("HostDisconnectUI"));
        Do("click B_BackToLobby", "wait 0.1");
        Assert.Equal("Lobby", EngineHost.ActiveScene);
    }
}
