/*
 * Gives each test a new Runner whose printed lines collect in a list, with helpers that run
 * command lines and find scene objects and their components. The setup helpers chain, ToGame on
 * HostRoom on ToLobby, so each picks up the state the previous one leaves: first the player is
 * named, then room Den is created, then Bob is joined and readied.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example's commands on its scenes, as a player would type them.
public abstract class GameTest
{
    protected readonly Runner runner;
    protected readonly List<string> printed = new List<string>();

    protected GameTest()
    {
        EngineHost.Output = null;
        runner = new Runner { Print = printed.Add };
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            runner.Execute(line);
        }
    }

    // An object by name (or Parent/Name), active or not.
    protected static GameObject Obj(string path)
    {
        string[] parts = path.Split('/');
        // Matches the last path part by name and the first part against the parent's or
        // grandparent's name, so A/B finds B one or two levels below A; First throws when nothing
        // matches.
        return EngineHost.Objects(true).First(o => o.name == parts[parts.Length - 1]
            && (parts.Length == 1 || o.transform.parent.name == parts[0] || o.transform.parent.parent?.name == parts[0]));
    }

    protected static T Get<T>(string path) => Obj(path).GetComponent<T>();
    protected static string Text(string path) => Get<TMP_Text>(path).text;
    protected static bool Active(string path) => Obj(path).activeInHierarchy;

    protected void ToLobby(string name = "Ann") => Do("click B_Start", "wait 0.1", "type Input_PlayerName " + name, "enter Input_PlayerName");

    protected void HostRoom(string room = "Den")
    {
        ToLobby();
        Do("click B_CreatLobby", "type InputRoomName " + room, "click B_CreatRoom", "wait 0.1");
    }

    protected void ToGame()
    {
        HostRoom();
        Do("join Bob", "click B_ready", "as 1 call GameMultyPlayer GameMultyPlayer.SetPlayerReady true", "wait 0.1");
    }
}
