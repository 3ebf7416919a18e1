// The host's part of the Unity player: loads the Start scene, runs the frame loop and turns typed
// commands into what the event system, the Input System, physics and the network would deliver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Runner
{
    /// <summary>
    /// Seconds per simulated frame. Commands whose effect needs a frame pass it to EngineHost.Step,
    /// and wait uses it as its step size.
    /// </summary>
    public const float FrameStep = 0.02f;
    /// <summary>
    /// Every echo, error and show line goes through this delegate, so a caller can replace it to
    /// capture output instead of writing to the console.
    /// </summary>
    public Action<string> Print = Console.WriteLine;
    /// <summary>
    /// Only the room command sets this, to the code of the lobby it created, so a later step can
    /// read the code back.
    /// </summary>
    public string LastRoomCode { get; private set; }

    /// <summary>
    /// Marks a bad command. Execute catches only this type and prints its message, so the loop
    /// reads the next line; other exception types are not caught there.
    /// </summary>
    class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    /// <summary>
    /// The order matters. Reset comes first so scenes register into a fresh host, Register comes
    /// before LoadScene so the name "Start" is known, and one step follows before any command is
    /// read.
    /// </summary>
    public Runner()
    {
        EngineHost.Reset();
        Scenes.Register();
        SceneManager.LoadScene("Start");
        EngineHost.Step(FrameStep);
    }

    public void Execute(string line)
    {
        // Everything from the first '#' is dropped, so "click B_Start  # go" runs as "click
        // B_Start". A blank or comment-only line returns before it is echoed.
        line = line.Split('#')[0].Trim();
        if (line.Length == 0)
        {
            return;
        }
        Print("> " + line);
        EngineHost.Invoke(() =>
        {
            try
            {
                Run(line);
            }
            catch (CommandException e)
            {
                Print(e.Message);
            }
        });
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same on any machine. Malformed text
    /// throws FormatException, which is not a CommandException.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    void Run(string line)
    {
        // Empty entries are removed, so runs of spaces collapse. For "type Input_PlayerName  Ann
        // Lee", rest is "Ann Lee"; for "as 3 click B_ready", rest is the nested command "click
        // B_ready".
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(' ', w.Skip(2));
        // The line is non-empty here, so w[0] exists. A command missing a later word throws
        // IndexOutOfRangeException when that index is read.
        switch (w[0])
        {
            case "click":
                Button button = Get<Button>(w[1]);
                // A button that is not interactable is reported instead of invoked, the way a
                // disabled button ignores a real click.
                if (button.interactable) button.onClick.Invoke(); else Print(w[1] + " is not interactable");
                break;
            // Setting text does not fire onEndEdit; the separate enter command fires it with
            // whatever text the field then holds.
            case "type": Get<TMP_InputField>(w[1]).text = rest; break;
            case "enter":
                TMP_InputField field = Get<TMP_InputField>(w[1]);
                field.onEndEdit.Invoke(field.text);
                break;
            // Any third word other than "on" turns the toggle off.
            case "toggle": Get<Toggle>(w[1]).isOn = w[2] == "on"; break;
            case "slide": Get<Slider>(w[1]).value = F(w[2]); break;
            case "hover":
                // Each handler on that object itself is called with event data that has no event
                // system; handlers on parents are not reached.
                foreach (IPointerEnterHandler h in Find(w[1]).GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(null));
                break;
            case "unhover":
                foreach (IPointerExitHandler h in Find(w[1]).GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData(null));
                break;
            case "move":
                Vector2 v = new Vector2(F(w[1]), F(w[2]));
                // A zero vector is sent as Canceled and any other as Performed, so "move 0 0" ends
                // movement and "move 0 1" sets it.
                Act("Move", v.x == 0 && v.y == 0 ? InputActionPhase.Canceled : InputActionPhase.Performed, v);
                break;
            case "press":
                // A press is Started followed by Performed; release sends only Canceled.
                Act(w[1], InputActionPhase.Started, null);
                Act(w[1], InputActionPhase.Performed, null);
                break;
            case "release": Act(w[1], InputActionPhase.Canceled, null); break;
            case "mouse":
                // Both axes are set before a single step, so that frame sees them together.
                EngineHost.SetAxis("Mouse X", F(w[1]));
                EngineHost.SetAxis("Mouse Y", F(w[2]));
                EngineHost.Step(FrameStep);
                break;
            case "key":
                // Enum.Parse here is case-sensitive, and an unknown key name throws
                // ArgumentException.
                EngineHost.PressKey(Enum.Parse<KeyCode>(w[1]));
                EngineHost.Step(FrameStep);
                break;
            case "wait": EngineHost.Run(F(w[1]), FrameStep); break;
            // SendMessage delivers the second object's Collider to the first object's scripts in
            // place of a physics contact; hit builds its ControllerColliderHit from the first
            // object's CharacterController.
            case "trigger": Find(w[1]).SendMessage("OnTriggerEnter", Get<Collider>(w[2])); break;
            case "stay": Find(w[1]).SendMessage("OnTriggerStay", Get<Collider>(w[2])); break;
            case "hit": Find(w[1]).SendMessage("OnControllerColliderHit", new ControllerColliderHit(Get<CharacterController>(w[1]), Get<Collider>(w[2]))); break;
            case "join": Join(w[1]); break;
            // The nested command goes back through Run, so its CommandException reaches the same
            // catch in Execute.
            case "as": NetworkManager.Singleton.AsClient(ulong.Parse(w[1]), () => Run(rest), true); break;
            case "drop": NetworkManager.Singleton.DropServer(); break;
            // Only a third word of exactly "private" makes the room private; a missing or
            // different word gives a public room.
            case "room": Room(w[1], w.Length > 2 && w[2] == "private"); break;
            case "load":
                SceneManager.LoadScene(w[1]);
                EngineHost.Step(FrameStep);
                break;
            // Words from index 3 onward become the method's arguments.
            case "call": Call(w[1], w[2], w.Skip(3).ToArray()); break;
            case "show":
                // Naming an object also searches inactive objects; with no name the whole active
                // scene is listed.
                if (w.Length > 1) ShowObject(Find(w[1], true)); else Show();
                break;
            default: throw new CommandException("unknown command " + w[0]);
        }
    }

    // An object by its name among active objects, or by a path such as Slot1/B_kick.
    GameObject Find(string path, bool includeInactive = false)
    {
        // Path segments are matched from the last one upward against the object's ancestors, and
        // ancestors that do not match are skipped. For "Slot1/B_kick", i starts at 0; the walk
        // goes up from B_kick's parent, skips Player, meets Slot1, and i becomes -1, so the match
        // holds at any depth. An i below zero means every leading segment was found in order.
        string[] parts = path.Split('/');
        Func<GameObject, bool> matches = go =>
        {
            int i = parts.Length - 2;
            for (Transform t = go.transform.parent; t != null && i >= 0; t = t.parent)
            {
                if (t.name == parts[i]) i--;
            }
            return go.name == parts.Last() && i < 0;
        };
        // The first match in EngineHost.Objects order wins. Inactive objects are tried only when
        // active ones give no match and includeInactive is set.
        return EngineHost.Objects().FirstOrDefault(matches)
            ?? (includeInactive ? EngineHost.Objects(true).FirstOrDefault(matches) : null)
            ?? throw new CommandException("no active object " + path);
    }

    /// <summary>
    /// Uses Find without inactive objects, so a component on an inactive object is reported as a
    /// missing object.
    /// </summary>
    T Get<T>(string path) => Find(path).GetComponent<T>() ?? throw new CommandException($"{path} has no {typeof(T).Name}");

    // The Input System's part: the local player's Player_Input, while its action map is PlayerNomal.
    void Act(string action, InputActionPhase phase, object value)
    {
        // Only players whose PlayerInput's current map is named "PlayerNomal" take input. The
        // owner is preferred, then the first one found.
        var inputs = Object.FindObjectsOfType<Player_Input>().Where(p => p.GetComponent<PlayerInput>().currentActionMap?.name == "PlayerNomal").ToList();
        Player_Input input = inputs.FirstOrDefault(p => p.IsOwner) ?? inputs.FirstOrDefault() ?? throw new CommandException("no player takes input");
        // The action name is capitalized to find the public handler, so "jump" calls Jump with a
        // context carrying the phase and value.
        MethodInfo method = typeof(Player_Input).GetMethod(char.ToUpper(action[0]) + action.Substring(1)) ?? throw new CommandException("no action " + action);
        method.Invoke(input, new object[] { new InputAction.CallbackContext(phase, value) });
    }

    /// <summary>
    /// Switches the authentication player to playerId for the duration of the call and blocks until
    /// it finishes. The finally block restores the previous player even when the call throws.
    /// </summary>
    T AsPlayer<T>(string playerId, Func<Task<T>> call)
    {
        string self = AuthenticationService.Instance.PlayerId;
        AuthenticationService.Instance.SwitchPlayer(playerId);
        try
        {
            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException.
            return call().GetAwaiter().GetResult();
        }
        finally
        {
            AuthenticationService.Instance.SwitchPlayer(self);
        }
    }

    // Another player joins this host's lobby room, connects, and sends its name and lobby player id.
    void Join(string name)
    {
        // The player id is "player-" plus the name, so "join Ann" uses "player-Ann". The lobby
        // join and the two RPCs stand in for what a real client's connect handler in
        // GameMultyPlayer sends for itself.
        Lobby lobby = GameLobby.Instance.GetRoom() ?? throw new CommandException("not in a room");
        string playerId = "player-" + name;
        AsPlayer(playerId, () => LobbyService.Instance.JoinLobbyByIdAsync(lobby.Id));
        ulong clientId = NetworkManager.Singleton.ConnectRemoteClient();
        NetworkManager.Singleton.AsClient(clientId, () =>
        {
            GameMultyPlayer.Instance.SetPlayerNameServerRpc(name);
            GameMultyPlayer.Instance.SetPlayerIdServerRpc(playerId);
        });
        Print($"{name} joined as client {clientId}");
    }

    // A room that another player hosts, with a relay join code in its data.
    void Room(string name, bool isPrivate)
    {
        // The host id is "host-" plus the room name. The relay allocation and the lobby both take
        // 4 players, and the relay join code is stored as public lobby data under "RelayJoinCode"
        // for joiners to read.
        Lobby lobby = AsPlayer("host-" + name, async () =>
        {
            var allocation = await RelayService.Instance.CreateAllocationAsync(4);
            string relayJoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            return await LobbyService.Instance.CreateLobbyAsync(name, 4, new CreateLobbyOptions
            {
                IsPrivate = isPrivate,
                Data = new Dictionary<string, DataObject> { { "RelayJoinCode", new DataObject(DataObject.VisibilityOptions.Public, relayJoinCode) } }
            });
        });
        LastRoomCode = lobby.LobbyCode;
        Print($"room {name} hosted elsewhere, code {lobby.LobbyCode}");
    }

    // A public method, as an inspector-wired event would call it.
    void Call(string path, string target, string[] args)
    {
        // target is "Type.Method", for example "call GameMultyPlayer GameMultyPlayer.KickPlayer
        // 2". The component must match by its exact type name, and the first method with that name
        // and argument count is used.
        string[] parts = target.Split('.');
        Component component = Find(path).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0])
            ?? throw new CommandException($"{path} has no {parts[0]}");
        MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Length)
            ?? throw new CommandException($"{parts[0]} has no public {parts[1]} taking {args.Length} arguments");
        // Each word is converted to its parameter's type through Convert below; in the example
        // above, "2" becomes a ulong.
        object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        // Netcode sends a ServerRpc that requires ownership only from the object's owner.
        if (method.GetCustomAttribute<ServerRpcAttribute>()?.RequireOwnership == true && component is NetworkBehaviour behaviour
            && behaviour.OwnerClientId != NetworkManager.Singleton.LocalClientId)
        {
            Print($"{target} refused: only the owner can send it");
            return;
        }
        object result = method.Invoke(component, values);
        // An awaited task that fails is printed and ends the command; an exception thrown
        // synchronously by Invoke is not caught here. A completed Task<T> gives its value through
        // the Result property.
        if (result is Task task)
        {
            try
            {
                task.GetAwaiter().GetResult();
                result = task.GetType().GetProperty("Result")?.GetValue(task);
            }
            catch (Exception e)
            {
                Print($"{target} threw {e.GetType().Name}: {e.Message}");
                return;
            }
        }
        // Only methods that declare a return value print one.
        if (method.ReturnType != typeof(void))
        {
            Print($"{target} returned {Format(result)}");
        }
    }

    /// <summary>
    /// Converts one word into a parameter. Enums parse by name and Vector3 is "x,y,z", for example
    /// "1,0,2.5". GameObject and Component arguments are object paths, and a Component argument is
    /// the first component there of a matching type. Anything else goes through ChangeType with the
    /// invariant culture, as in "true" to bool.
    /// </summary>
    object Convert(string arg, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, arg);
        if (type == typeof(Vector3))
        {
            float[] v = arg.Split(',').Select(F).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (type == typeof(GameObject)) return Find(arg);
        if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponents<Component>().First(type.IsInstanceOfType);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The order of cases matters. string comes before IEnumerable, or "abc" would print as "[a, b,
    /// c]". Unity objects use Unity's truth test, so a destroyed object prints "null". A
    /// NetworkVariable is unwrapped through its Value property and formatted again.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        Material m => m.ToString(),
        Object o => o ? o.name : "null",
        string s => s,
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
        _ when value.GetType().Name.StartsWith("NetworkVariable") => Format(value.GetType().GetProperty("Value").GetValue(value)),
        _ => System.Convert.ToString(value, CultureInfo.InvariantCulture)
    };

    /// <summary>
    /// Builds the path from the root down, for example "Canvas/StartUI", in the same form that Find
    /// accepts.
    /// </summary>
    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

    // What a player sees: texts, input fields, buttons, toggles and sliders on active objects.
    void Show()
    {
        Print("scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in EngineHost.Objects())
        {
            bool shrunk = false;
            // The object is marked when it or any ancestor has a local x scale of zero, so an
            // object that is active but scaled away can be told apart.
            for (Transform t = go.transform; t != null; t = t.parent) shrunk |= t.localScale.x == 0;
            string name = PathOf(go) + (shrunk ? " (scale 0)" : "");
            foreach (Component c in go.GetComponents<Component>())
            {
                // Prints one line for each matching component, so an object with several of them,
                // or a button with a text child, gives several lines.
                string line = c switch
                {
                    TMP_Text t => $"text {name}: {t.text}",
                    Text t => $"text {name}: {t.text}",
                    TMP_InputField f => $"input {name}: {f.text}",
                    Button b => $"button {name}" + (b.interactable ? "" : " (disabled)"),
                    Toggle t => $"toggle {name}: " + (t.isOn ? "on" : "off"),
                    Slider s => $"slider {name}: {Format(s.value)}",
                    _ => null
                };
                if (line != null) Print(line);
            }
        }
    }

    // One object: where it is, and its scripts' public fields and properties.
    void ShowObject(GameObject go)
    {
        Transform t = go.transform;
        // Position and rotation are world values; scale is local.
        Print($"{PathOf(go)}: active {go.activeInHierarchy}, position {t.position}, rotation {t.eulerAngles}, scale {t.localScale}");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            Print("  " + c.GetType().Name);
            // Public instance fields include inherited ones. Properties are limited to those
            // declared on the script's own type, readable and without an index, which keeps out
            // the Component properties inherited by every script.
            var members = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => (f.Name, f.GetValue(c)))
                .Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).Select(p => (p.Name, p.GetValue(c))));
            foreach (var (name, value) in members) Print($"    {name} = {Format(value)}");
        }
    }
}
