/*
 * Covers the Start scene and the direct host/join panel in the Test scene. Loading Start resets
 * time scale and tears down the session objects kept from earlier scenes, and B_Start builds a
 * fresh, idle session. The name checks on the panel gate hosting and joining.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartMenuOpensLobbyQuitsAndResetsTimeScale()
    {
        // The time scale is set to 0 beforehand, so the assert shows that loading Start restores
        // it to 1.
        Time.timeScale = 0;
        Do("load Start");
        Assert.Equal(1f, Time.timeScale);
        Do("click B_Start", "wait 0.1");
        Assert.Equal("Lobby", EngineHost.ActiveScene);
        Do("load Start", "click B_Quit");
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    [Fact]
    public void CleanStartDestroysKeptSessionObjects()
    {
        HostRoom();
        Object[] kept = { NetworkManager.Singleton, GameMultyPlayer.Instance, GameLobby.Instance };
        // The implicit bool of a Unity Object is false once the object is destroyed. The same
        // array therefore shows the objects alive here and gone after Start loads.
        Assert.All(kept, o => Assert.True(o));
        Do("load Start", "wait 0.1");
        Assert.All(kept, o => Assert.False(o));
        Do("click B_Start", "wait 0.1");
        // The new session is neither server nor client and has an empty player list.
        Assert.False(NetworkManager.Singleton.IsListening());
        Assert.Empty(GameMultyPlayer.Instance.playerDataNetworkList);
    }

    /// <summary>
    /// Collects the text of every warning object that exists at the moment, so warnings that
    /// overlap can be counted.
    /// </summary>
    string[] Warnings() => EngineHost.Objects().Where(o => o.name == "T_Warring").Select(o => o.GetComponent<TMPro.TMP_Text>().text).ToArray();

    [Fact]
    public void DirectPanelChecksTheNameThenHostsOrJoins()
    {
        Do("load Test");
        Do("click B_Host");
        // With an empty name, Host shows one warning and Client adds a second. Both warnings are
        // gone after 3.1 s.
        Assert.Equal(new[] { "Please enter anick name" }, Warnings());
        Do("click B_Client");
        Assert.Contains("Please enter nick name", Warnings());
        Do("wait 3.1");
        Assert.Empty(Warnings());
        Do("type Input_PlayerName " + new string('a', 40));
        // The input field cuts 40 typed characters down to 31. That still fails the length check,
        // so no host is started.
        Assert.Equal(31, Get<TMPro.TMP_InputField>("Input_PlayerName").text.Length);
        Do("click B_Host");
        Assert.Equal(new[] { "Please shorten your name" }, Warnings());
        Assert.False(NetworkManager.Singleton.IsHost);
        Do("type Input_PlayerName Bea", "click B_Host", "wait 0.5");
        Assert.Equal("Bea", GameMultyPlayer.Instance.GetPlayerName());
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.False(Active("StartUI"));
        Assert.Equal(0, EngineHost.ExceptionCount);
        // A 30-character name is accepted, and the panel joins as a plain client.
        Do("call NetworkManager NetworkManager.Shutdown", "load Test", "type Input_PlayerName " + new string('a', 30), "click B_Client");
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsHost);
        Assert.False(Active("StartUI"));
    }
}

static class NetworkManagerTestExtensions
{
    /// <summary>
    /// True while the manager runs in either the server or the client role.
    /// </summary>
    public static bool IsListening(this NetworkManager manager) => manager.IsServer || manager.IsClient;
}
