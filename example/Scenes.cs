// The scenes, built in code as the Unity editor would hold them: only the objects and fields that the
// scripts use, with blank placeholders for art. Fields are set as the inspector sets them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DissolveExample;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>
    /// Number of body choices. It sizes playerBodyList, playerAvatarList and the B_Body buttons, so
    /// valid body ids are 0 to 2.
    /// </summary>
    public const int BodyCount = 3;

    public static void Register()
    {
        // These names must match the ones passed to SceneManager.LoadScene; Final holds only a
        // camera.
        EngineHost.RegisterScene("Start", BuildStart);
        EngineHost.RegisterScene("Lobby", BuildLobby);
        EngineHost.RegisterScene("Room", BuildRoom);
        EngineHost.RegisterScene("Game", BuildGame);
        EngineHost.RegisterScene("Final", () => MainCamera());
        EngineHost.RegisterScene("Test", BuildTest);
    }

    static GameObject Go(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        // worldPositionStays is false, so a position set later through At is relative to the
        // parent; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform is put first in the type list, so the object is created as a UI object.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] types) => Go(name, parent, types.Prepend(typeof(RectTransform)).ToArray());

    static T At<T>(T c, float x, float y, float z) where T : Component
    {
        // Sets the local position and returns the same component, so the call can sit inside
        // another expression.
        c.transform.localPosition = new Vector3(x, y, z);
        return c;
    }

    // Sets serialized fields by name, as the inspector does.
    static T Set<T>(T target, params object[] pairs)
    {
        // pairs alternate field name and value, as in Set(text, "text", "hi"). Each name is looked
        // up on the type and then on its base types, since GetField on a derived type does not
        // return a base class's private fields. Every name must exist and every value must suit
        // the field's type.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            string name = (string)pairs[i];
            FieldInfo field = null;
            for (Type t = target.GetType(); field == null && t != null; t = t.BaseType)
            {
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, pairs[i + 1]);
        }
        return target;
    }

    /// <summary>
    /// The component is added and its fields are filled before it is returned.
    /// </summary>
    static T Add<T>(GameObject go, params object[] pairs) where T : Component => Set(go.AddComponent<T>(), pairs);

    // A holder that stays inactive, for prefabs and templates ("assets" not in play).
    static Transform Assets() => Go("Assets").transform.Also(t => t.gameObject.SetActive(false));

    static T Also<T>(this T value, Action<T> action)
    {
        // Runs the action on the value and returns the value, so an object can be configured
        // inline within an expression.
        action(value);
        return value;
    }

    /// <summary>
    /// The "MainCamera" tag is what Camera.main looks for.
    /// </summary>
    static void MainCamera() => Go("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";

    static Button Btn(string name, Transform parent, bool tween = true)
    {
        GameObject go = Ui(name, parent, typeof(Image), typeof(Button));
        // A tweened button gets DoTween_Button with a placeholder sprite named after the button
        // plus "Selected". B_kick and the B_Body buttons pass false and get none.
        if (tween)
        {
            Add<DoTween_Button>(go, "selectSprite", new Sprite { name = name + "Selected" });
        }
        return go.GetComponent<Button>();
    }

    /// <summary>
    /// The text is written through Set as a field, not through a property.
    /// </summary>
    static TextMeshProUGUI Txt(string name, Transform parent, string text = "") => Set(Ui(name, parent).AddComponent<TextMeshProUGUI>(), "text", text);
    static TMP_InputField Field(string name, Transform parent) => Ui(name, parent).AddComponent<TMP_InputField>();

    /// <summary>
    /// Makes a new material on each call with _Dissolve at 0, so no two renderers share one.
    /// </summary>
    static Material Dissolve() => new Material("Dissolve").Also(m => m.SetFloat("_Dissolve", 0));
    static Renderer Mesh<T>(string name, Transform parent) where T : Renderer => Set(Go(name, parent).AddComponent<T>(), "sharedMaterials", new[] { Dissolve() });

    static DoTween_Panel Panel(string name, Transform parent)
    {
        // The panel's start point is a sibling named after the panel plus "Start", placed 600
        // units below.
        Transform start = At(Ui(name + "Start", parent).transform, 0, -600, 0);
        return Add<DoTween_Panel>(Ui(name, parent), "startTransform", start);
    }

    static void BuildStart()
    {
        Go("StartCleanUp", null, typeof(StartCleanUp));
        MainCamera();
        Transform canvas = Ui("Canvas", null).transform;
        // The buttons are children of the canvas, not of StartUI, so their paths are
        // Canvas/B_Start and Canvas/B_Quit.
        Add<NewStartUI>(Ui("StartUI", canvas), "B_Start", Btn("B_Start", canvas), "B_Quit", Btn("B_Quit", canvas));
    }

    static void BuildLobby()
    {
        // The body objects go under an inactive holder. GameMultyPlayer keeps itself across loads
        // in its own Awake, so the network set up here lives on into Room and Game.
        Network(Assets());
        Go("GameLobby", null, typeof(GameLobby));
        MainCamera();

        Transform canvas = Ui("Canvas", null).transform;
        Transform buttons = Ui("LobbyButtons", canvas, typeof(DoTween_LobbyUI)).transform;
        // The room list sits 200 units below the canvas origin, and each room entry is a copy of
        // the template inside its container.
        Transform list = At(Ui("RoomList", canvas, typeof(DoTween_LobbyUI)).transform, 0, -200, 0);
        Transform container = Ui("LobbyContainer", list).transform;
        GameObject template = Ui("LobbyTemplate", container, typeof(Button));
        Add<LobbyListSingleUI>(template, "T_roomName", Ui("T_roomName", template.transform).AddComponent<Text>());

        GameObject creat = Panel("CreatLobbyUI", canvas).gameObject;
        // Each name must be the exact spelling of a field on the script, for example "B_CreatRoom"
        // and "isPrivate".
        Add<CreatLobbyUI>(creat, "B_Close", Btn("B_Close", creat.transform), "B_CreatRoom", Btn("B_CreatRoom", creat.transform),
            "InputRoomName", Field("InputRoomName", creat.transform), "isPrivate", Ui("isPrivate", creat.transform).AddComponent<Toggle>());
        GameObject joinCode = Panel("JoinCodeUI", canvas).gameObject;
        // The field is "input_RoomCode" while the object is Input_RoomCode, so commands use the
        // object's name.
        Add<JoinCodeUI>(joinCode, "B_JoinWithCode", Btn("B_JoinWithCode", joinCode.transform), "input_RoomCode", Field("Input_RoomCode", joinCode.transform));

        // LobbyUI receives the same input field that JoinCodeUI holds, found through
        // GetComponentInChildren. The player name field sits 300 units up.
        Add<LobbyUI>(Ui("LobbyUI", canvas), "B_CreatLobby", Btn("B_CreatLobby", buttons), "B_JoinLobby", Btn("B_JoinLobby", buttons),
            "creatLobbyUI", creat.GetComponent<CreatLobbyUI>(), "B_JoinCode", Btn("B_JoinCode", buttons), "joinCodeUI", joinCode.GetComponent<JoinCodeUI>(),
            "Input_RoomCode", joinCode.GetComponentInChildren<TMP_InputField>(), "Input_PlayerName", At(Field("Input_PlayerName", canvas), 0, 300, 0),
            "lobbyContainer", container, "lobbyTemplate", template.transform, "T_Noroomfound", Txt("T_Noroomfound", list, "no room found").gameObject);
        GameObject connecting = Ui("ConnectingUI", canvas, typeof(ConnectingUI));
        Txt("T_Connecting", connecting.transform, "Connecting...");
    }

    // The network and the players' data, which live on from the scene that holds them.
    static void Network(Transform assets)
    {
        Go("NetworkManager", null, typeof(NetworkManager), typeof(UnityTransport));
        // NetworkObject is added with the object and GameMultyPlayer is added after it.
        GameObject multyPlayer = Go("GameMultyPlayer", null, typeof(NetworkObject));
        // Makes Body0 to Body2, each with a skinned "Mesh" child, and Avatar0 to Avatar2; both
        // lists are indexed by body id.
        var bodies = Enumerable.Range(0, BodyCount).Select(i => Go("Body" + i, assets).Also(b => Mesh<SkinnedMeshRenderer>("Mesh", b.transform))).ToList();
        Add<GameMultyPlayer>(multyPlayer, "playerBodyList", bodies,
            "playerAvatarList", Enumerable.Range(0, BodyCount).Select(i => new Avatar { name = "Avatar" + i }).ToList());
    }

    static void BuildRoom()
    {
        Transform assets = Assets();
        // Objects carrying NetworkObject are the scene's networked objects.
        Go("CharacterSelectReady", null, typeof(NetworkObject), typeof(CharacterSelectReady));
        Go("RoomManager", null, typeof(NetworkObject), typeof(RoomManager));
        Go("RoomCamera", null, typeof(NetworkObject), typeof(RoomCamera));
        MainCamera();
        Transform canvas = Ui("Canvas", null).transform;
        GameObject roomUI = Ui("RoomUI", canvas);
        Add<DoTween_RoomUI>(roomUI, "startPos", new Vector3(0, -500, 0));
        Add<RoomUI>(roomUI, "B_ready", Btn("B_ready", roomUI.transform));
        Add<RoomInfo>(Ui("RoomInfo", canvas), "T_RoomName", Txt("T_RoomName", canvas), "T_RoomCode", Field("T_RoomCode", canvas));
        // Four slots, one per possible player. Slot i sits at x = i * 3 (0, 3, 6, 9), and its
        // characterIndex i matches the player list index in GameMultyPlayer.
        for (int i = 0; i < 4; i++)
        {
            Transform slot = At(Go("Slot" + i).transform, i * 3, 0, 0);
            GameObject player = Go("Player", slot);
            Transform body = Go("Body", player.transform).transform;
            PlayerValue value = Add<PlayerValue>(player, "T_Power", Txt("T_Power", player.transform));
            var animation = Add<PlayerAnimation>(player, "playerValue", value, "animator", body.gameObject.AddComponent<Animator>());
            var visual = Add<PlayerVisual>(player, "body", body);
            // The kick button has no tween, and each slot's camera sits 1.5 up and 4 back from the
            // slot.
            Add<CharacterSelectPlayer>(slot.gameObject, "characterIndex", i, "readyUi", Go("ReadyMark", player.transform), "playerObj", player,
                "characterCamera", At(Go("SlotCamera", slot).transform, 0, 1.5f, -4).gameObject, "B_kick", Btn("B_kick", player.transform, false),
                "T_PlayerName", Txt("T_PlayerName", player.transform), "playerVisual", visual, "playerAnimation", animation, "playerValue", value);
        }
        for (int i = 0; i < BodyCount; i++)
        {
            // One selection button per body, with bodyId i, so "click B_Body2" picks body 2.
            GameObject button = Btn("B_Body" + i, canvas, false).gameObject;
            Add<CharacterSelectButton>(button, "bodyId", i, "image", button.GetComponent<Image>());
        }
        HostDisconnect(canvas);
    }

    /// <summary>
    /// Room and Game both build this same panel.
    /// </summary>
    static void HostDisconnect(Transform canvas)
    {
        GameObject panel = Ui("HostDisconnectUI", canvas);
        Add<HostDisconnectUI>(panel, "B_BackToLobby", Btn("B_BackToLobby", panel.transform));
    }

    // The player prefab, kept under an inactive holder as an asset.
    static GameObject PlayerPrefab(Transform assets)
    {
        // The hierarchy is Player/Model/Body/Mesh and Player/Haed/LocoCamera. The "Player" tag is
        // set on the root.
        GameObject player = Go("Player", assets, typeof(NetworkObject), typeof(CharacterController), typeof(PlayerInput));
        player.tag = "Player";
        // The player root is the WholeBody that looking turns; SkillManager copies its first grandchild as the model.
        GameObject body = Go("Body", Go("Model", player.transform).transform, typeof(Animator));
        Mesh<SkinnedMeshRenderer>("Mesh", body.transform);
        GameObject head = Go("Haed", player.transform);
        GameObject camera = LocoCamera(head.transform);
        // Every spawned player starts with the Ninja skill.
        Add<SetSkill>(Go("SetSkill", player.transform), "skill", Skill.Ninja);
        Transform groundCheck = Go("GroundCheck", player.transform).transform;
        var ui = Add<PlayerUIManager>(player, "T_nickName", Txt("T_nickName", player.transform));
        var visual = Add<PlayerVisual>(player, "body", body.transform);
        // maxFalling is set to -10 here.
        var value = Add<PlayerValue>(player, "playerUI", ui, "playerVisual", visual, "T_Power", Txt("T_Power", player.transform), "maxFalling", -10f);
        var movement = Add<PlayerMovement>(player, "Haed", head, "Body", body, "WholeBody", player, "groundCheck", groundCheck);
        Add<PlayerAnimation>(player, "playerValue", value, "playerMovement", movement, "animator", body.GetComponent<Animator>());
        // Player_Input has no fields to set; the Runner's Act finds it by component.
        player.AddComponent<Player_Input>();
        Add<SkillManager>(player, "body", body);
        camera.AddComponent<LocoCameraManager>();
        return player;
    }

    static GameObject LocoCamera(Transform head)
    {
        // The camera sits 1.6 up and 3 behind the head. Its camera and audio listener start
        // disabled, and callers add LocoCameraManager.
        GameObject camera = At(Go("LocoCamera", head, typeof(Camera), typeof(AudioListener)).transform, 0, 1.6f, -3).gameObject;
        camera.GetComponent<Camera>().enabled = false;
        camera.GetComponent<AudioListener>().enabled = false;
        return camera;
    }

    static void BuildGame()
    {
        Transform assets = Assets();
        MainCamera();
        Transform canvas = Ui("Canvas", null).transform;
        // Index 0 is the X sensitivity and index 1 the Y. "XY"[i] picks the letter, so i = 0 makes
        // SliderX, MouseXSensitivity and InputX.
        MouseSensitivity[] sensitivities = new MouseSensitivity[2];
        GameObject setting = Ui("SettingUI", canvas);
        GameObject pause = Panel("PauseList", setting.transform).gameObject;
        GameObject move = Panel("MoveSettingUI", setting.transform).gameObject;
        for (int i = 0; i < 2; i++)
        {
            // The sliders range from 1 to 100.
            Slider slider = Set(Ui("Slider" + "XY"[i], move.transform).AddComponent<Slider>(), "minValue", 1f, "maxValue", 100f);
            sensitivities[i] = Add<MouseSensitivity>(Ui("Mouse" + "XY"[i] + "Sensitivity", move.transform), "slider", slider, "inputField", Field("Input" + "XY"[i], move.transform));
        }
        SettingUI settingUI = Add<SettingUI>(setting, "pauseList", pause, "moveSettingUI", move, "B_Leave", Btn("B_Leave", pause.transform));
        // These three buttons are wired through onClick listeners rather than script fields, the
        // way inspector events are.
        Btn("B_Resume", pause.transform).onClick.AddListener(settingUI.HidePause);
        Btn("B_MoveSetting", pause.transform).onClick.AddListener(settingUI.ShowMoveSetting);
        Btn("B_CloseMoveSetting", move.transform).onClick.AddListener(settingUI.HideMoveSetting);
        Add<DoTween_RoomUI>(Ui("RoomPanel", canvas), "startPos", new Vector3(0, -500, 0));
        // The winner panel waits under the inactive holder.
        GameObject winner = Ui("P_Winner", assets);
        Txt("T_Winner", winner.transform);
        Add<GameUI>(Ui("GameUI", canvas), "P_Winner", winner, "T_playersCount", Txt("T_playersCount", canvas), "T_teamAScore", Txt("T_teamAScore", canvas, "0"),
            "T_teamBScore", Txt("T_teamBScore", canvas, "0"), "settingUI", settingUI);
        GameObject enemys = Ui("EnemysUI", canvas);
        var bg = (RectTransform)Ui("EnemyBg", enemys.transform).transform;
        var icons = Enumerable.Range(0, 3).Select(i => Ui("B_enemy" + i, enemys.transform, typeof(DoTween_EnemyUI))).ToList();
        Add<EnemysUI>(enemys, "bg", bg, "B_enemys", icons);
        HostDisconnect(canvas);

        foreach (Team team in new[] { Team.TeamA, Team.TeamB })
        {
            // Substring(4) keeps the letter after "Team", so TeamA gives "A", the base BaseA and
            // the tag "TeamASpawn".
            string letter = team.ToString().Substring(4);
            GameObject teamBase = Go("Base" + letter, null, typeof(NetworkObject), typeof(Collider));
            teamBase.tag = team + "Spawn";
            // BaseA is at z 0 and BaseB at z 40.
            At(teamBase.transform, 0, 0, team == Team.TeamA ? 0 : 40);
            // Two spawn points per base, at x = -1 and x = 1 (i * 2 - 1); z is +3 for team A and
            // -3 for team B.
            var spawns = Enumerable.Range(0, 2).Select(i => At(Go("Spawn" + letter + i, teamBase.transform).transform, i * 2 - 1, 0, team == Team.TeamA ? 3 : -3)).ToList();
            Power power = Add<Power>(teamBase, "team", team, "SpawnPosition", spawns, "T_Team", Txt("T_Team" + letter, teamBase.transform));
            // The recharge collider is tied to its own base's Power.
            Add<PowerUp>(Go("Recharge" + letter, teamBase.transform, typeof(Collider)), "power", power);
        }
        // GameManager receives the prefab's transform and both sensitivity scripts.
        Add<GameManager>(Go("GameManager", null, typeof(NetworkObject)), "playerPrefab", PlayerPrefab(assets).transform,
            "mouseXSensitivity", sensitivities[0], "mouseYSensitivity", sensitivities[1]);
    }

    static void BuildTest()
    {
        Transform assets = Assets();
        // On its own the scene holds the network too; opened after the Lobby, it uses the one kept from there.
        if (NetworkManager.Singleton == null)
        {
            Network(assets);
        }
        MainCamera();
        Transform canvas = Ui("Canvas", null).transform;
        // The warning panel waits under the inactive holder.
        GameObject warning = Ui("P_Warring", assets);
        Txt("T_Warring", warning.transform);
        Add<StartUI>(Ui("StartUI", canvas), "B_Host", Btn("B_Host", canvas), "B_Client", Btn("B_Client", canvas),
            "P_Warring", warning, "input_PlayerName", Field("Input_PlayerName", canvas));
        Go("RelayManager", null, typeof(RelayManager));
        Go("TestCharacterSelectReady", null, typeof(NetworkObject), typeof(TestCharacterSelectReady));
        GameObject test = Go("Test", null, typeof(Test));
        Mesh<MeshRenderer>("TestMesh0", test.transform);
        Mesh<MeshRenderer>("TestMesh1", test.transform);
        GameObject childs = Go("DissolveChilds", null, typeof(DissolveChilds));
        Mesh<MeshRenderer>("ChildMesh", childs.transform);
        // This object is at the root with no parent.
        Mesh<MeshRenderer>("DissolveOffest", null).gameObject.AddComponent<DissolveOffest>();
        Add<Follow>(Go("Follow"), "speed", 1f, "height", 2f);
        // Not a networked player: only what TeastMove and its Player_Input use.
        GameObject player = Go("TestPlayer", null, typeof(Rigidbody), typeof(PlayerInput));
        GameObject head = Go("Haed", player.transform);
        // Only the head and the whole-body references are set here.
        Add<PlayerMovement>(player, "Haed", head, "WholeBody", player);
        LocoCamera(head.transform).AddComponent<LocoCameraManager>();
        player.AddComponent<Player_Input>();
        player.AddComponent<TeastMove>();
    }
}
