/*
 * Drives the lobby screens with runner commands, then checks both the scene objects and the
 * service singletons for lobbies, relay, authentication and networking. The room command adds
 * rooms outside the player's own UI, and Runner.LastRoomCode keeps the code of the last one. The
 * wait command advances time so that tweens, list refreshes and heartbeats happen before the
 * asserts. Some tests also demand that EngineHost.ExceptionCount stays 0.
 */
using System.Linq;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// Typing alone stores the name, with no enter needed. Half a second later the field sits at
    /// the origin at scale 1.5 with LobbyButtons at scale 0. Enter then moves it to (0, 300) at
    /// scale 1, restores the buttons and puts RoomList at (0, -200).
    /// </summary>
    [Fact]
    public void NameFieldStoresEveryKeystrokeAndTweens()
    {
        Do("click B_Start", "wait 0.1");
        var field = Get<TMPro.TMP_InputField>("Input_PlayerName");
        Assert.Equal(GameMultyPlayer.Instance.GetPlayerName(), field.text);
        Do("type Input_PlayerName A");
        Assert.Equal("A", GameMultyPlayer.Instance.GetPlayerName());
        Do("wait 0.5");
        Assert.Equal(Vector3.zero, field.transform.localPosition);
        Assert.Equal(1.5f, field.transform.localScale.x);
        Assert.Equal(0f, Obj("LobbyButtons").transform.localScale.x);
        Do("enter Input_PlayerName", "wait 0.5");
        Assert.Equal(new Vector3(0, 300, 0), field.transform.localPosition);
        Assert.Equal(1f, field.transform.localScale.x);
        Assert.Equal(1f, Obj("LobbyButtons").transform.localScale.x);
        Assert.Equal(new Vector3(0, -200, 0), Obj("RoomList").transform.localPosition);
    }

    /// <summary>
    /// The label text of each cloned LobbyTemplate row, read from the first Text component found
    /// under it.
    /// </summary>
    string[] Listed() => EngineHost.Objects().Where(o => o.name == "LobbyTemplate(Clone)").Select(o => o.GetComponentInChildren<Text>().text).ToArray();

    [Fact]
    public void ListsOnlyPublicRoomsWithAFreeSlot()
    {
        ToLobby();
        Do("wait 0.1");
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Assert.True(Active("T_Noroomfound"));
        Assert.False(Get<Button>("B_JoinLobby").interactable);
        Assert.True(Get<Button>("B_JoinCode").interactable);
        // Full is the last room made, so LastRoomCode is its code, and the three filler joins
        // below fill it. That leaves Oak, the only public room with a free slot, as the single
        // listed entry.
        Do("room Oak", "room Den private", "room Full");
        for (int i = 0; i < 3; i++)
        {
            AuthenticationService.Instance.SwitchPlayer("filler" + i);
            LobbyService.Instance.JoinLobbyByCodeAsync(runner.LastRoomCode).Wait();
        }
        Do("wait 3");
        Assert.Equal(new[] { "Oak" }, Listed());
        Assert.False(Active("T_Noroomfound"));
        Assert.True(Get<Button>("B_JoinLobby").interactable);
        // A second refresh must leave the list unchanged, with no duplicate Oak row.
        Do("wait 3");
        Assert.Equal(new[] { "Oak" }, Listed());
    }

    [Fact]
    public void CreatesPrivateRoomWithRelayCodeHostsAndBeats()
    {
        ToLobby();
        // The create panel reaches scale 1 within half a second, and B_Close brings it back to 0.
        Do("click B_CreatLobby", "wait 0.5");
        Assert.Equal(1f, Obj("CreatLobbyUI").transform.localScale.x);
        Do("click B_Close", "wait 0.5");
        Assert.Equal(0f, Obj("CreatLobbyUI").transform.localScale.x);
        Do("type InputRoomName Den", "toggle isPrivate on", "click B_CreatRoom", "wait 0.1");
        var room = GameLobby.Instance.GetRoom();
        Assert.Equal(("Den", true, 4), (room.Name, room.IsPrivate, room.MaxPlayers));
        Assert.Equal(AuthenticationService.Instance.PlayerId, room.HostId);
        Assert.NotNull(RelayService.Instance.JoinAllocationAsync(room.Data["RelayJoinCode"].Value).Result);
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Equal("Room", EngineHost.ActiveScene);
        // One heartbeat is counted right after creation and one more after 15 seconds.
        Assert.Equal(1, LobbyService.Instance.HeartbeatCount(room.Id));
        Do("wait 15");
        Assert.Equal(2, LobbyService.Instance.HeartbeatCount(room.Id));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void QuickJoinJoinsAnOpenRoomOrFails()
    {
        ToLobby();
        // With no rooms, QuickJoin leaves the player in no room and not connected as a client.
        Do("call GameLobby GameLobby.QuickJoin");
        Assert.Null(GameLobby.Instance.GetRoom());
        Assert.False(NetworkManager.Singleton.IsClient);
        Do("room Oak", "wait 3", "click B_JoinLobby");
        Assert.Equal("Oak", GameLobby.Instance.GetRoom().Name);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
    }

    [Fact]
    public void QuickJoinLeavesTheRoomAgainWhenItsRelayIsFull()
    {
        ToLobby();
        Do("room Oak", "wait 3");
        var oak = LobbyService.Instance.QueryLobbiesAsync(null).Result.Results[0];
        // Three outside joins with Oak's relay code use up its allocation, so the quick join that
        // follows has to leave the lobby again and end with Oak holding a single player.
        for (int i = 0; i < 3; i++)
        {
            RelayService.Instance.JoinAllocationAsync(oak.Data["RelayJoinCode"].Value).Wait();
        }
        Do("click B_JoinLobby");
        Assert.Null(GameLobby.Instance.GetRoom());
        Assert.Single(oak.Players);
        Assert.False(NetworkManager.Singleton.IsClient);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void JoinByCodeTakesPrivateRoomsAndRefusesWrongCodes()
    {
        ToLobby();
        Do("room Den private", "wait 3", "click B_JoinCode", "wait 0.5");
        Assert.Equal(1f, Obj("JoinCodeUI").transform.localScale.x);
        // A wrong code joins nothing, and the real code from LastRoomCode then joins the private
        // room Den as a client.
        Do("type Input_RoomCode NOPE00", "click B_JoinWithCode");
        Assert.Null(GameLobby.Instance.GetRoom());
        Assert.False(NetworkManager.Singleton.IsClient);
        Do("type Input_RoomCode " + runner.LastRoomCode, "click B_JoinWithCode");
        Assert.Equal("Den", GameLobby.Instance.GetRoom().Name);
        Assert.True(NetworkManager.Singleton.IsClient);
    }

    [Fact]
    public void ClickingAListedRoomJoinsIt()
    {
        ToLobby();
        Do("room Oak", "wait 3", "click LobbyTemplate(Clone)");
        Assert.Equal("Oak", GameLobby.Instance.GetRoom().Name);
        Assert.Contains(AuthenticationService.Instance.PlayerId, GameLobby.Instance.GetRoom().Players.Select(p => p.Id));
        Assert.True(NetworkManager.Singleton.IsClient);
    }

    [Fact]
    public void ConnectingPanelShowsOnJoinAndHidesWhenItFails()
    {
        ToLobby();
        Do("wait 0.1");
        Assert.False(Active("ConnectingUI"));
        Do("room Oak", "wait 3", "click B_JoinLobby");
        Assert.True(Active("ConnectingUI"));
        // drop is expected to make the connection fail, which must hide ConnectingUI again.
        Do("drop");
        Assert.False(Active("ConnectingUI"));
    }
}
