// Stand-ins for Unity Gaming Services (Core, Authentication, Lobby, Relay), working in memory in this process.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;
using static System.Threading.Tasks.Task;

namespace Unity.Services.Core {
public enum ServicesInitializationState { Uninitialized, Initialized }
/// <summary>
/// SetProfile keeps nothing here, so every profile shares one signed-in player, unlike the real
/// options, which store the profile.
/// </summary>
public class InitializationOptions { public InitializationOptions SetProfile(string profile) => this; }
public static class UnityServices {
	public static ServicesInitializationState State { get; private set; }
	public static Task InitializeAsync(InitializationOptions options) => FromResult(State = ServicesInitializationState.Initialized);
	internal static void Reset() => State = 0;
}
static class Codes {
	internal static string Make(int n, Predicate<string> taken = null) {
		string s;
		do s = new(Array.ConvertAll(new char[n], _ => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[Random.Shared.Next(36)])); while (taken?.Invoke(s) == true);
		return s;
	}
}
}

namespace Unity.Services.Authentication {
public class AuthenticationService {
	public static AuthenticationService Instance { get; } = new();
	public bool IsSignedIn => PlayerId != null;
	public string PlayerId { get; private set; }
	/// <summary>
	/// Each sign-in makes a fresh random player id and replaces any current one; the real service
	/// keeps a session token per profile and returns the same player.
	/// </summary>
	public Task SignInAnonymouslyAsync() => UnityServices.State == 0 ? FromException(new InvalidOperationException("UnityServices not initialized")) : FromResult(PlayerId = Codes.Make(28));
	public void SwitchPlayer(string playerId) => PlayerId = playerId;
	internal static void Reset() => Instance.PlayerId = null;
}
}

namespace Unity.Services.Lobbies.Models {
public class Player { public string Id; }
public class DataObject {
	public enum VisibilityOptions { Public }
	public DataObject(VisibilityOptions visibility, string value) => Value = value;
	public string Value { get; }
}
public class Lobby {
	public string Id, LobbyCode, Name, HostId;
	public int MaxPlayers;
	public bool IsPrivate;
	public int AvailableSlots => MaxPlayers - Players.Count;
	public Dictionary<string, DataObject> Data;
	public List<Player> Players = new();
}
public class CreateLobbyOptions { public bool IsPrivate; public Dictionary<string, DataObject> Data; }
public class QueryFilter {
	public enum FieldOptions { AvailableSlots }
	public enum OpOptions { GT }
	/// <summary>
	/// Only the value is kept: every filter is read as available slots greater than that number,
	/// whatever field and operator are given.
	/// </summary>
	public QueryFilter(FieldOptions field, string value, OpOptions op) => Value = value;
	internal string Value { get; }
}
public class QueryLobbiesOptions { public List<QueryFilter> Filters; }
public class QueryResponse { public List<Lobby> Results; }
}

namespace Unity.Services.Lobbies {
public class LobbyServiceException(string message) : Exception(message);
public class LobbyService {
	public static LobbyService Instance { get; } = new();
	readonly List<Lobby> lobbies = new();
	readonly Dictionary<string, int> beats = new();
	static Task<T> Fail<T>(string m) => FromException<T>(new LobbyServiceException(m));
	static Task<Lobby> Fail(string m) => Fail<Lobby>(m);
	static string Me => Authentication.AuthenticationService.Instance.PlayerId;
	static bool Has(Lobby l, string id) => l.Players.Exists(p => p.Id == id);
	Lobby Find(string id) => lobbies.Find(l => l.Id == id);
	public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options) {
		if (Me == null) return Fail("Not signed in");
		Lobby l = new() { Id = Guid.NewGuid().ToString(), LobbyCode = Codes.Make(6, c => lobbies.Exists(x => x.LobbyCode == c)), Name = lobbyName, HostId = Me,
			MaxPlayers = maxPlayers, IsPrivate = options?.IsPrivate == true, Data = new(options?.Data ?? new()), Players = { new() { Id = Me } } };
		lobbies.Add(l);
		return FromResult(l);
	}
	public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options) => Me == null ? Fail<QueryResponse>("Not signed in")
		: FromResult(new QueryResponse { Results = lobbies.FindAll(l => !l.IsPrivate && (options?.Filters ?? new()).TrueForAll(f => l.AvailableSlots > (int.TryParse(f.Value, out int v) ? v : 0))) });
	public Task<Lobby> QuickJoinLobbyAsync() {
		Lobby l = lobbies.Find(x => !x.IsPrivate && x.AvailableSlots > 0 && !Has(x, Me));
		return Me != null && l == null ? Fail("No lobby available") : Join(l);
	}
	public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode) => Join(lobbies.Find(l => l.LobbyCode == lobbyCode));
	public Task<Lobby> JoinLobbyByIdAsync(string lobbyId) => Join(Find(lobbyId));
	Task<Lobby> Join(Lobby l) {
		if (Me == null || l == null) return Fail(Me == null ? "Not signed in" : "Lobby not found");
		if (!Has(l, Me)) { if (l.AvailableSlots <= 0) return Fail("Lobby is full"); l.Players.Add(new() { Id = Me }); }
		return FromResult(l);
	}
	/// <summary>
	/// Any signed-in player can remove anyone here; the real service allows only the host or the
	/// player themself.
	/// </summary>
	public Task RemovePlayerAsync(string lobbyId, string playerId) => Me == null || !(Find(lobbyId)?.Players.RemoveAll(p => p.Id == playerId) > 0) ? Fail("Cannot remove player") : CompletedTask;
	public Task DeleteLobbyAsync(string lobbyId) {
		Lobby l = Find(lobbyId);
		if (Me == null || l?.HostId != Me) return Fail("Cannot delete lobby");
		lobbies.Remove(l); beats.Remove(lobbyId);
		return CompletedTask;
	}
	/// <summary>
	/// Heartbeats are only counted; a lobby here never expires without them, whereas the real
	/// service lets it go inactive.
	/// </summary>
	public Task SendHeartbeatPingAsync(string lobbyId) => Me == null || Find(lobbyId) == null ? Fail("Cannot send heartbeat") : FromResult(beats[lobbyId] = HeartbeatCount(lobbyId) + 1);
	public int HeartbeatCount(string lobbyId) => lobbyId != null && beats.TryGetValue(lobbyId, out int n) ? n : 0;
	internal static void Reset() { Instance.lobbies.Clear(); Instance.beats.Clear(); }
}
}

namespace Unity.Services.Relay.Models {
public class Allocation { public Guid AllocationId; }
public class JoinAllocation { }
}

namespace Unity.Services.Relay {
public class RelayServiceException(string message) : Exception(message);
public class RelayService {
	class Host { public int Left; public string Code; }
	public static RelayService Instance { get; } = new();
	readonly Dictionary<Guid, Host> hosts = new();
	readonly Dictionary<string, Guid> codes = new();
	static Task<T> Fail<T>(string m) => FromException<T>(new RelayServiceException(m));
	public Task<Allocation> CreateAllocationAsync(int maxConnections) {
		Allocation a = new() { AllocationId = Guid.NewGuid() };
		hosts[a.AllocationId] = new() { Left = maxConnections - 1 };
		return FromResult(a);
	}
	public Task<string> GetJoinCodeAsync(Guid allocationId) {
		if (!hosts.TryGetValue(allocationId, out Host h)) return Fail<string>("Unknown allocation");
		codes[h.Code ??= Codes.Make(6, codes.ContainsKey)] = allocationId;
		return FromResult(h.Code);
	}
	public Task<JoinAllocation> JoinAllocationAsync(string joinCode) {
		if (joinCode == null || !codes.TryGetValue(joinCode, out Guid id)) return Fail<JoinAllocation>("Unknown join code");
		if (hosts[id].Left <= 0) return Fail<JoinAllocation>("Allocation is full");
		hosts[id].Left--;
		return FromResult(new JoinAllocation());
	}
	internal static void Reset() { Instance.hosts.Clear(); Instance.codes.Clear(); }
}
}
