// Stands in for Netcode for GameObjects (Unity.Netcode): one process, no wire; the host program acts for remote clients.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode;

public class NetworkManager : MonoBehaviour
{
    public const ulong ServerClientId = 0;
    static ulong? sender;
    static ulong nextClientId = 1;
    readonly List<ulong> clients = new List<ulong>();
    internal readonly List<NetworkObject> spawned = new List<NetworkObject>();
    NetworkSceneManager sceneManager;

    static NetworkManager()
    {
        EngineHost.Resetting += () => { Singleton = null; sender = null; nextClientId = 1; };
        EngineHost.SceneLoaded += name =>
        {
            if (Singleton != null)
            {
                Singleton.SceneManager.Loaded(name);
            }
        };
    }

    public static NetworkManager Singleton { get; private set; }
    public NetworkSceneManager SceneManager => sceneManager ??= new NetworkSceneManager(this);
    public bool IsServer { get; private set; }
    public bool IsClient { get; private set; }
    public bool IsHost { get; private set; }
    public ulong LocalClientId { get; }
    public IReadOnlyList<ulong> ConnectedClientsIds => clients;
    public event Action<ulong> OnClientConnectedCallback;
    public event Action<ulong> OnClientDisconnectCallback;
    internal static ulong CurrentSender => sender ?? (Singleton != null ? Singleton.LocalClientId : ServerClientId);

    void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        Shutdown();
        if (ReferenceEquals(Singleton, this))
        {
            Singleton = null;
        }
    }

    bool CanStart()
    {
        if (IsServer || IsClient)
        {
            Debug.LogWarning("[Netcode] Already running");
            return false;
        }
        clients.Clear();
        sceneManager = new NetworkSceneManager(this);
        return true;
    }

    public bool StartHost()
    {
        if (!CanStart())
        {
            return false;
        }
        IsServer = IsClient = IsHost = true;
        clients.Add(ServerClientId);
        nextClientId = 1;
        SpawnSceneObjects();
        Raise(OnClientConnectedCallback, ServerClientId);
        return true;
    }

    public bool StartClient()
    {
        if (!CanStart())
        {
            return false;
        }
        IsClient = true;
        return true;
    }

    public void Shutdown()
    {
        IsServer = IsClient = IsHost = false;
        clients.Clear();
        foreach (NetworkObject no in spawned.ToArray())
        {
            no.Despawn();
        }
        spawned.Clear();
    }

    public void DisconnectClient(ulong clientId)
    {
        if (!IsServer || clientId == ServerClientId)
        {
            Debug.LogWarning("[Netcode] Only the server can disconnect a remote client");
            return;
        }
        if (!clients.Remove(clientId))
        {
            return;
        }
        foreach (NetworkObject no in spawned.ToArray())
        {
            if (no.OwnerClientId == clientId && no.isPlayer)
            {
                no.Despawn();
                Destroy(no.gameObject);
            }
        }
        Raise(OnClientDisconnectCallback, clientId);
    }

    public ulong ConnectRemoteClient()
    {
        if (!IsServer)
        {
            throw new InvalidOperationException("Not a server");
        }
        ulong id = nextClientId++;
        clients.Add(id);
        Raise(OnClientConnectedCallback, id);
        return id;
    }

    public void AsClient(ulong clientId, Action action)
    {
        ulong? previous = sender;
        sender = clientId;
        try
        {
            action();
        }
        finally
        {
            sender = previous;
        }
    }

    public void DropServer()
    {
        if (!IsClient || IsServer)
        {
            Debug.LogWarning("[Netcode] DropServer: not a running client");
            return;
        }
        Raise(OnClientDisconnectCallback, ServerClientId);
        Shutdown();
    }

    internal void SpawnSceneObjects()
    {
        foreach (NetworkObject no in FindObjectsOfType<NetworkObject>())
        {
            no.Spawn();
        }
    }

    internal static void Raise(Delegate handlers, params object[] args)
    {
        foreach (Delegate d in handlers?.GetInvocationList() ?? new Delegate[0])
        {
            try
            {
                d.DynamicInvoke(args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}

public enum SceneEventProgressStatus { Started, ServerOnlyAction }

public class NetworkSceneManager
{
    public delegate void OnEventCompletedDelegateHandler(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut);
    public event OnEventCompletedDelegateHandler OnLoadEventCompleted;
    readonly NetworkManager manager;
    string pending;
    LoadSceneMode pendingMode;

    internal NetworkSceneManager(NetworkManager manager)
    {
        this.manager = manager;
    }

    public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
    {
        if (!manager.IsServer)
        {
            Debug.LogWarning("[Netcode] LoadScene is a server-only action");
            return SceneEventProgressStatus.ServerOnlyAction;
        }
        pending = sceneName;
        pendingMode = loadSceneMode;
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        return SceneEventProgressStatus.Started;
    }

    internal void Loaded(string sceneName)
    {
        bool requested = pending == sceneName;
        pending = null;
        if (manager.IsServer)
        {
            manager.SpawnSceneObjects();
        }
        if (requested && manager.IsServer)
        {
            NetworkManager.Raise(OnLoadEventCompleted, sceneName, pendingMode, new List<ulong>(manager.ConnectedClientsIds), new List<ulong>());
        }
    }
}

public class NetworkObject : MonoBehaviour
{
    NetworkManager manager;
    NetworkBehaviour[] behaviours;
    bool spawnedState;
    public bool IsSpawned => spawnedState && Alive(this);
    public ulong OwnerClientId { get; private set; }
    internal bool isPlayer;

    public void Spawn(bool destroyWithScene = false) => SpawnWith(NetworkManager.ServerClientId, false);

    public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) => SpawnWith(clientId, true);

    void SpawnWith(ulong owner, bool player)
    {
        if (IsSpawned)
        {
            return;
        }
        manager = NetworkManager.Singleton;
        if (manager == null || !manager.IsServer)
        {
            throw new InvalidOperationException("Only the server can spawn");
        }
        OwnerClientId = owner;
        isPlayer = player;
        spawnedState = true;
        manager.spawned.Add(this);
        behaviours = GetComponentsInChildren<NetworkBehaviour>(true);
        Each(b => b.OnNetworkSpawn());
    }

    internal void Despawn()
    {
        if (!spawnedState)
        {
            return;
        }
        spawnedState = false;
        manager?.spawned.Remove(this);
        Each(b => b.OnNetworkDespawn());
    }

    void Each(Action<NetworkBehaviour> call)
    {
        foreach (NetworkBehaviour b in behaviours)
        {
            try
            {
                call(b);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    void OnDestroy() => Despawn();
}

public abstract class NetworkBehaviour : MonoBehaviour
{
    public NetworkManager NetworkManager => Unity.Netcode.NetworkManager.Singleton;
    public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
    public bool IsServer => NetworkManager?.IsServer == true;
    public bool IsClient => NetworkManager?.IsClient == true;
    public bool IsHost => NetworkManager?.IsHost == true;
    public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
    public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : 0;
    public bool IsOwner => NetworkManager != null && IsSpawned && OwnerClientId == NetworkManager.LocalClientId;

    public virtual void OnNetworkSpawn()
    {
    }

    public virtual void OnNetworkDespawn()
    {
    }
}

public enum NetworkVariableReadPermission { Everyone, Owner }

public enum NetworkVariableWritePermission { Server, Owner }

[Serializable]
public class NetworkVariable<T>
{
    public delegate void OnValueChangedDelegate(T previousValue, T newValue);
    [NonSerialized] public OnValueChangedDelegate OnValueChanged;
    [SerializeField] private T current;

    public NetworkVariable()
    {
    }

    public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
    {
        current = value;
    }

    public T Value
    {
        get => current;
        set
        {
            if (EqualityComparer<T>.Default.Equals(current, value))
            {
                return;
            }
            T previous = current;
            current = value;
            OnValueChanged?.Invoke(previous, value);
        }
    }
}

public struct NetworkListEvent<T>
{
    public enum EventType { Add, Insert, Remove, RemoveAt, Value, Clear }
    public EventType Type;
    public T Value;
    public int Index;
}

public class NetworkList<T> : IEnumerable<T> where T : IEquatable<T>
{
    public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);
    public event OnListChangedDelegate OnListChanged;
    readonly List<T> items = new List<T>();

    public int Count => items.Count;

    public T this[int index]
    {
        get => items[index];
        set
        {
            items[index] = value;
            Changed(NetworkListEvent<T>.EventType.Value, value, index);
        }
    }

    void Changed(NetworkListEvent<T>.EventType type, T value, int index) =>
        OnListChanged?.Invoke(new NetworkListEvent<T> { Type = type, Value = value, Index = index });

    public void Add(T item)
    {
        items.Add(item);
        Changed(NetworkListEvent<T>.EventType.Add, item, items.Count - 1);
    }

    public void RemoveAt(int index)
    {
        T item = items[index];
        items.RemoveAt(index);
        Changed(NetworkListEvent<T>.EventType.RemoveAt, item, index);
    }

    public bool Remove(T item)
    {
        int index = items.IndexOf(item);
        if (index < 0)
        {
            return false;
        }
        items.RemoveAt(index);
        Changed(NetworkListEvent<T>.EventType.Remove, item, index);
        return true;
    }

    public void Clear()
    {
        items.Clear();
        Changed(NetworkListEvent<T>.EventType.Clear, default, 0);
    }

    public bool Contains(T item) => items.Contains(item);

    public int IndexOf(T item) => items.IndexOf(item);

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < items.Count; i++)
        {
            yield return items[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public enum SendTo { Server, Owner, NotServer, Everyone, ClientsAndHost }

public class ServerRpcAttribute : Attribute
{
    public bool RequireOwnership = true;
}

public class ClientRpcAttribute : Attribute
{
}

public class RpcAttribute : Attribute
{
    public RpcAttribute(SendTo target)
    {
    }
}

public struct ServerRpcReceiveParams
{
    public ulong SenderClientId;
}

public struct ServerRpcParams
{
    public ServerRpcReceiveParams Receive => new ServerRpcReceiveParams { SenderClientId = NetworkManager.CurrentSender };
}

public interface IReaderWriter
{
}

public interface INetworkSerializable
{
    void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
}

public struct BufferSerializer<T> where T : IReaderWriter
{
    public void SerializeValue<V>(ref V value)
    {
    }
}
