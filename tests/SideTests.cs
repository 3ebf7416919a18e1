/*
 * Covers the smaller behaviours around the main flow: button hover tweens, entrance animations,
 * the scripts in the Test scene, the relay helper, the ready counter and the room camera. Several
 * asserts compute their expected value from Time.time at the moment of the check, so they test the
 * formula and not a fixed frame.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SideTests : GameTest
{
    [Fact]
    public void ButtonsGrowOnHoverUnlessDisabledAndPanelsFlyOut()
    {
        ToLobby();
        // Hovering scales a button to 1.2 within 0.2 s and swaps in its "Selected" sprite.
        // Unhovering restores scale 1 and a null sprite.
        Do("wait 0.5", "hover B_CreatLobby", "wait 0.2");
        Assert.Equal(1.2f, Obj("B_CreatLobby").transform.localScale.x, 3);
        Assert.Equal("B_CreatLobbySelected", Get<Image>("B_CreatLobby").sprite.name);
        Do("unhover B_CreatLobby", "hover B_JoinLobby", "wait 0.2");
        Assert.Equal(1f, Obj("B_CreatLobby").transform.localScale.x, 3);
        Assert.Null(Get<Image>("B_CreatLobby").sprite);
        // B_JoinLobby stays at scale 1 with no sprite even while hovered.
        Assert.Equal(1f, Obj("B_JoinLobby").transform.localScale.x);
        Assert.Null(Get<Image>("B_JoinLobby").sprite);
        // ButtonDoTween grows B_JoinCode to 1.5 within 0.3 s.
        Do("call LobbyUI LobbyUI.ButtonDoTween B_JoinCode", "wait 0.3");
        Assert.Equal(1.5f, Obj("B_JoinCode").transform.localScale.x, 3);
    }

    [Fact]
    public void EnemyIconsPopInAndRoomUiSlidesIn()
    {
        ToGame();
        // Right after the match loads, the tweens are still running: the enemy icon is part-way to
        // scale 1 and the room panel part-way up from below.
        Assert.InRange(Obj("B_enemy0").transform.localScale.x, 0.1f, 0.5f);
        Assert.InRange(Obj("RoomPanel").transform.localPosition.y, -450f, -350f);
        Do("wait 0.5");
        Assert.Equal(1f, Obj("B_enemy0").transform.localScale.x);
        Assert.Equal(Vector3.zero, Obj("RoomPanel").transform.localPosition);
    }

    [Fact]
    public void TestSceneScriptsDissolveSweepBobAndPush()
    {
        ToLobby();
        Do("load Test", "wait 1");
        Assert.Equal(1f, Obj("TestMesh0").GetComponent<Renderer>().material.GetFloat("_Dissolve"));
        // Both values follow Mathf.PingPong. At Time.time = 3, the dissolve sweep is PingPong(1.5,
        // 1) = 0.5 and the Follow height is PingPong(3, 2) = 1.
        Assert.Equal(Mathf.PingPong(Time.time * .5f, 1f), Obj("ChildMesh").GetComponent<Renderer>().material.GetFloat("_Dissolve"), 4);
        Assert.Equal(Mathf.PingPong(Time.time, 2f), Obj("Follow").transform.position.y, 4);
        Material offset = Obj("DissolveOffest").GetComponent<Renderer>().material;
        Assert.Equal(0f, offset.GetVector("_DissolveOffest").y);
        Do("key I", "wait 1");
        Assert.Equal(Mathf.PingPong(Time.time * .5f, 1.6f) - .5f, offset.GetVector("_DissolveOffest").y, 4);
        // After SetNomal, the test player responds to forward input.
        Do("call TestPlayer Player_Input.SetNomal", "move 0 1", "wait 1");
        Assert.True(Obj("TestPlayer").transform.position.z > 0.2f);
    }

    [Fact]
    public void RelayHelperIssuesCodesThatJoinAndRefusesOthers()
    {
        ToLobby();
        Do("load Test", "call RelayManager RelayManager.CreatRelay 4");
        // The join code is the last word of the line printed for the CreatRelay call.
        string code = printed.Last().Split(' ').Last();
        Do("call RelayManager RelayManager.JoinRelay " + code);
        Assert.Equal("RelayManager.JoinRelay returned True", printed.Last());
        // A bad code makes JoinRelay throw RelayServiceException, which is reported as a printed
        // line.
        Do("call RelayManager RelayManager.JoinRelay WRONG0");
        Assert.StartsWith("RelayManager.JoinRelay threw RelayServiceException", printed.Last());
    }

    [Fact]
    public void ReadyCounterLoadsGameWhenRequestsReachThePlayers()
    {
        HostRoom();
        // The counter's player count follows the connected clients, here 2.
        Do("join Bob", "load Test", "wait 0.1");
        var counter = Get<TestCharacterSelectReady>("TestCharacterSelectReady");
        Assert.Equal(2, counter.playerNum.Value);
        // Ready, not ready and ready again from the host leave one ready player, so the game does
        // not load.
        Do("call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerReadyServerRpc",
            "call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerNotReadyRpc",
            "call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerReadyServerRpc", "wait 0.1");
        Assert.Equal(1, counter.readyPlayer.Value);
        Assert.Equal("Test", EngineHost.ActiveScene);
        // The second client's request makes 2 of 2 ready, which loads the Game scene and clears
        // the lobby.
        Do("as 1 call TestCharacterSelectReady TestCharacterSelectReady.SetPlayerReadyServerRpc", "wait 0.1");
        Assert.Equal("Game", EngineHost.ActiveScene);
        Assert.Null(GameLobby.Instance.GetRoom());
    }

    [Fact]
    public void RoomCameraFacesByLocalClientId()
    {
        HostRoom();
        // The room camera's yaw depends on the local client id: 180 for client 0 and 0 for client
        // 1.
        Do("call RoomCamera RoomCamera.SetCameraTransfrom");
        Assert.Equal(180f, Obj("RoomCamera").transform.eulerAngles.y, 3);
        Do("join Bob", "as 1 call RoomCamera RoomCamera.SetCameraTransfrom");
        Assert.Equal(0f, Obj("RoomCamera").transform.eulerAngles.y, 3);
    }
}
