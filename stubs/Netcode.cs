// Stands in for Netcode for GameObjects (Unity.Netcode): one process, no wire; the host program acts for remote clients.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode;

public class NetworkManager : MonoBehaviour {
	public const ulong ServerClientId = 0;
	internal static ulong? sender, local;
	ulong nextClientId = 1;
	readonly List<ulong> clients = new();
	internal readonly List<NetworkObject> spawned = new();
	NetworkSceneManager sceneManager;
	static NetworkManager() {
		EngineHost.Resetting += () => { Singleton = null; sender = local = null; };
		EngineHost.SceneLoaded += name => { if (Singleton) Singleton.SceneManager.Loaded(name); };
	}
	public static NetworkManager Singleton { get; private set; }
	public NetworkSceneManager SceneManager => sceneManager ??= new(this);
	public bool IsServer { get; private set; }
	public bool IsClient { get; private set; }
	public bool IsHost => IsServer;
	public ulong LocalClientId => local ?? ServerClientId;
	public IReadOnlyList<ulong> ConnectedClientsIds => clients;
	public event Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;
	internal static bool Warn(string m) { Debug.LogWarning("[Netcode] " + m); return false; }
	void Awake() { Singleton = this; DontDestroyOnLoad(gameObject); }
	void OnDestroy() { Shutdown(); if (ReferenceEquals(Singleton, this)) Singleton = null; }
	bool CanStart() {
		if (IsServer || IsClient) return Warn("Already running");
		clients.Clear(); sceneManager = new(this); return true;
	}
	public bool StartHost() {
		if (!CanStart()) return false;
		IsServer = IsClient = true; clients.Add(ServerClientId); nextClientId = 1;
		SpawnSceneObjects(); Raise(OnClientConnectedCallback, ServerClientId); return true;
	}
	/// <summary>
	/// StartClient only marks this manager as a client: nothing connects, and LocalClientId stays
	/// the server's id unless AsClient sets it, whereas the library connects to a server, which
	/// assigns the id.
	/// </summary>
	public bool StartClient() => CanStart() && (IsClient = true);
	public void Shutdown() {
		IsServer = IsClient = false; clients.Clear();
		foreach (NetworkObject no in spawned.ToArray()) no.Despawn();
		spawned.Clear();
	}
	public void DisconnectClient(ulong clientId) {
		if (!IsServer || clientId == ServerClientId) Warn("Only the server can disconnect a remote client");
		else if (clients.Remove(clientId)) {
			foreach (NetworkObject no in spawned.ToArray()) if (no.OwnerClientId == clientId && no.isPlayer) { no.Despawn(); Destroy(no.gameObject); }
			Raise(OnClientDisconnectCallback, clientId);
		}
	}
	public ulong ConnectRemoteClient() {
		if (!IsServer) throw new InvalidOperationException("Not a server");
		ulong id = nextClientId++; clients.Add(id); Raise(OnClientConnectedCallback, id); return id;
	}
	// Runs action with the client's id on its RPCs; on its own machine, LocalClientId is that id too.
	public void AsClient(ulong clientId, Action action, bool onItsMachine = false) {
		var previous = (sender, local); sender = clientId; if (onItsMachine) local = clientId;
		try { action(); } finally { (sender, local) = previous; }
	}
	public void DropServer() {
		if (!IsClient || IsServer) Warn("DropServer: not a running client");
		else { Raise(OnClientDisconnectCallback, ServerClientId); Shutdown(); }
	}
	internal void SpawnSceneObjects() { foreach (NetworkObject no in FindObjectsOfType<NetworkObject>()) no.Spawn(); }
	internal static void Raise(Delegate handlers, params object[] args) {
		foreach (Delegate d in handlers?.GetInvocationList() ?? [])
			try { d.DynamicInvoke(args); } catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}
}

public class NetworkSceneManager(NetworkManager manager) {
	public event Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;
	string pending; LoadSceneMode pendingMode;
	public void LoadScene(string sceneName, LoadSceneMode loadSceneMode) {
		if (!manager.IsServer) NetworkManager.Warn("LoadScene is a server-only action");
		else { pending = sceneName; pendingMode = loadSceneMode; SceneManager.LoadScene(sceneName); }
	}
	internal void Loaded(string sceneName) {
		bool requested = pending == sceneName; pending = null;
		if (!manager.IsServer) return;
		manager.SpawnSceneObjects();
		// Every connected client is reported as done and none as timed out, since no client loads
		// anything in this stub.
		if (requested) NetworkManager.Raise(OnLoadEventCompleted, sceneName, pendingMode, new List<ulong>(manager.ConnectedClientsIds), new List<ulong>());
	}
}

public class NetworkObject : MonoBehaviour {
	NetworkManager manager;
	internal bool isPlayer;
	public bool IsSpawned => manager is not null && Alive(this);
	public ulong OwnerClientId { get; private set; }
	/// <summary>
	/// destroyWithScene is ignored in this stub.
	/// </summary>
	public void Spawn(bool destroyWithScene = false) => SpawnWith(NetworkManager.ServerClientId, false);
	public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) => SpawnWith(clientId, true);
	void SpawnWith(ulong owner, bool player) {
		if (IsSpawned) return;
		NetworkManager m = NetworkManager.Singleton;
		// The library throws its NotServerException here; this stub throws
		// InvalidOperationException instead.
		if (m?.IsServer != true) throw new InvalidOperationException("Only the server can spawn");
		OwnerClientId = owner; isPlayer = player; (manager = m).spawned.Add(this);
		Each(b => b.OnNetworkSpawn());
	}
	void Each(Action<NetworkBehaviour> action) {
		foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true))
			try { action(b); } catch (Exception e) { Debug.LogException(e); }
	}
	internal void Despawn() {
		if (manager is null) return;
		Each(b => b.OnNetworkDespawn()); manager.spawned.Remove(this); manager = null;
	}
	void OnDestroy() => Despawn();
}

public abstract class NetworkBehaviour : MonoBehaviour {
	public NetworkManager NetworkManager => NetworkManager.Singleton;
	public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
	public bool IsServer => NetworkManager?.IsServer == true;
	public bool IsClient => NetworkManager?.IsClient == true;
	public bool IsHost => NetworkManager?.IsHost == true;
	public ulong OwnerClientId => NetworkObject ? NetworkObject.OwnerClientId : 0;
	public bool IsOwner => NetworkManager && NetworkObject?.IsSpawned == true && OwnerClientId == NetworkManager.LocalClientId;
	public virtual void OnNetworkSpawn() { }
	public virtual void OnNetworkDespawn() { }
}

public enum NetworkVariableReadPermission { Everyone }
public enum NetworkVariableWritePermission { Server, Owner }

[Serializable]
public class NetworkVariable<T> {
	[NonSerialized] public Action<T, T> OnValueChanged;
	[SerializeField] private T current;
	public NetworkVariable() { }
	public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = 0, NetworkVariableWritePermission writePerm = 0) => current = value;
	public T Value {
		get => current;
		// Any code may set the value and OnValueChanged fires at once; the read and write
		// permissions passed in are ignored, while the library checks write permission.
		set { if (EqualityComparer<T>.Default.Equals(current, value)) return; T previous = current; current = value; OnValueChanged?.Invoke(previous, value); }
	}
}

public struct NetworkListEvent<T> { }

public class NetworkList<T> : IEnumerable<T> where T : IEquatable<T> {
	public event Action<NetworkListEvent<T>> OnListChanged;
	readonly List<T> items = new();
	public int Count => items.Count;
	/// <summary>
	/// OnListChanged gets an empty event with no change type, index or value, unlike the library's
	/// NetworkListEvent.
	/// </summary>
	public T this[int index] { get => items[index]; set { items[index] = value; OnListChanged?.Invoke(default); } }
	public void Add(T item) { items.Add(item); OnListChanged?.Invoke(default); }
	public void RemoveAt(int index) { items.RemoveAt(index); OnListChanged?.Invoke(default); }
	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < items.Count; i++) yield return items[i]; }
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public enum SendTo { Server }
/// <summary>
/// These attributes change nothing here, so RPC methods run as plain local calls; the library
/// routes them over the network.
/// </summary>
public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
public class ClientRpcAttribute : Attribute { }
public class RpcAttribute : Attribute { public RpcAttribute(SendTo target) { } }
public struct ServerRpcReceiveParams { public ulong SenderClientId; }
/// <summary>
/// The sender is whatever id AsClient set, else the server's, instead of the real caller the
/// library fills in.
/// </summary>
public struct ServerRpcParams { public ServerRpcReceiveParams Receive => new() { SenderClientId = NetworkManager.sender ?? NetworkManager.ServerClientId }; }
public interface IReaderWriter { }
public interface INetworkSerializable { void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter; }
/// <summary>
/// SerializeValue leaves the value untouched; nothing is written or read.
/// </summary>
public struct BufferSerializer<T> where T : IReaderWriter { public void SerializeValue<V>(ref V value) { } }
