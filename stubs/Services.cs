// Stand-ins for Unity Gaming Services (Core, Authentication, Lobby, Relay) and the relay
// transport data, working in memory in this process.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public class InitializationOptions
    {
        internal string Profile { get; private set; }
        public InitializationOptions SetProfile(string profile)
        {
            Profile = profile;
            return this;
        }
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }
        public static Task InitializeAsync(InitializationOptions options)
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
        internal static void Reset() => State = ServicesInitializationState.Uninitialized;
    }

    internal static class Codes
    {
        static readonly Random Rng = new Random();
        internal static string Make(int n)
        {
            char[] c = new char[n];
            for (int i = 0; i < n; i++)
            {
                c[i] = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[Rng.Next(36)];
            }
            return new string(c);
        }
    }
}

namespace Unity.Services.Authentication
{
    using Unity.Services.Core;

    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public bool IsSignedIn => PlayerId != null;
        public string PlayerId { get; private set; }
        public Task SignInAnonymouslyAsync()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                return Task.FromException(new InvalidOperationException("UnityServices not initialized"));
            }
            PlayerId = Codes.Make(28);
            return Task.CompletedTask;
        }
        public void SwitchPlayer(string playerId) => PlayerId = playerId;
        internal static void Reset() => Instance.PlayerId = null;
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Player
    {
        public string Id { get; set; }
    }

    public class DataObject(DataObject.VisibilityOptions visibility, string value)
    {
        public enum VisibilityOptions { Public, Member, Private }
        public string Value { get; } = value;
        public VisibilityOptions Visibility { get; } = visibility;
    }

    public class Lobby
    {
        public string Id { get; set; }
        public string LobbyCode { get; set; }
        public string Name { get; set; }
        public string HostId { get; set; }
        public int MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public int AvailableSlots => MaxPlayers - Players.Count;
        public Dictionary<string, DataObject> Data { get; set; } = new Dictionary<string, DataObject>();
        public List<Player> Players { get; set; } = new List<Player>();
    }

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class QueryFilter(QueryFilter.FieldOptions field, string value, QueryFilter.OpOptions op)
    {
        public enum FieldOptions { AvailableSlots, MaxPlayers, Name }
        public enum OpOptions { EQ, NE, GT, GE, LT, LE }
        internal FieldOptions Field { get; } = field;
        internal string Value { get; } = value;
        internal OpOptions Op { get; } = op;
    }

    public class QueryLobbiesOptions
    {
        public List<QueryFilter> Filters { get; set; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; set; }
    }
}

namespace Unity.Services.Lobbies
{
    using Unity.Services.Authentication;
    using Unity.Services.Core;

    public class LobbyServiceException(string message) : Exception(message);

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();
        readonly List<Lobby> lobbies = new List<Lobby>();
        readonly Dictionary<string, int> beats = new Dictionary<string, int>();

        static Task<Lobby> Fail(string m) => Task.FromException<Lobby>(new LobbyServiceException(m));
        static string Me => AuthenticationService.Instance.PlayerId;
        static bool Has(Lobby l, string id) => l.Players.Exists(p => p.Id == id);
        Lobby Find(string id) => lobbies.Find(l => l.Id == id);

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            if (Me == null)
            {
                return Fail("Not signed in");
            }
            string code = Codes.Make(6);
            while (lobbies.Exists(l => l.LobbyCode == code))
            {
                code = Codes.Make(6);
            }
            Lobby l = new Lobby { Id = Guid.NewGuid().ToString(), LobbyCode = code, Name = lobbyName, MaxPlayers = maxPlayers };
            l.IsPrivate = options != null && options.IsPrivate;
            l.Data = new Dictionary<string, DataObject>(options?.Data ?? l.Data);
            l.HostId = Me;
            l.Players.Add(new Player { Id = Me });
            lobbies.Add(l);
            return Task.FromResult(l);
        }

        static bool Passes(Lobby l, QueryFilter f)
        {
            int c = l.AvailableSlots.CompareTo(int.TryParse(f.Value, out int v) ? v : 0);
            switch (f.Op)
            {
                case QueryFilter.OpOptions.EQ: return c == 0;
                case QueryFilter.OpOptions.NE: return c != 0;
                case QueryFilter.OpOptions.GT: return c > 0;
                case QueryFilter.OpOptions.GE: return c >= 0;
                case QueryFilter.OpOptions.LT: return c < 0;
                default: return c <= 0;
            }
        }

        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options)
        {
            List<QueryFilter> fs = options?.Filters ?? new List<QueryFilter>();
            List<Lobby> r = lobbies.FindAll(l => !l.IsPrivate && fs.TrueForAll(f => Passes(l, f)));
            return Me == null ? Task.FromException<QueryResponse>(new LobbyServiceException("Not signed in")) : Task.FromResult(new QueryResponse { Results = r });
        }

        public Task<Lobby> QuickJoinLobbyAsync()
        {
            Lobby l = lobbies.Find(x => !x.IsPrivate && x.AvailableSlots > 0 && !Has(x, Me));
            return Me != null && l == null ? Fail("No lobby available") : Join(l);
        }

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode) => Join(lobbies.Find(l => l.LobbyCode == lobbyCode));

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId) => Join(Find(lobbyId));

        Task<Lobby> Join(Lobby l)
        {
            if (Me == null || l == null)
            {
                return Fail(Me == null ? "Not signed in" : "Lobby not found");
            }
            if (!Has(l, Me))
            {
                if (l.AvailableSlots <= 0)
                {
                    return Fail("Lobby is full");
                }
                l.Players.Add(new Player { Id = Me });
            }
            return Task.FromResult(l);
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            Lobby l = Find(lobbyId);
            if (Me == null || l == null || !Has(l, playerId))
            {
                return Fail("Cannot remove player");
            }
            l.Players.RemoveAll(p => p.Id == playerId);
            return Task.CompletedTask;
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            Lobby l = Find(lobbyId);
            if (Me == null || l == null || l.HostId != Me)
            {
                return Fail("Cannot delete lobby");
            }
            lobbies.Remove(l);
            beats.Remove(lobbyId);
            return Task.CompletedTask;
        }

        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            if (Me == null || Find(lobbyId) == null)
            {
                return Fail("Cannot send heartbeat");
            }
            beats[lobbyId] = HeartbeatCount(lobbyId) + 1;
            return Task.CompletedTask;
        }

        public int HeartbeatCount(string lobbyId) => lobbyId != null && beats.TryGetValue(lobbyId, out int n) ? n : 0;

        internal static void Reset()
        {
            Instance.lobbies.Clear();
            Instance.beats.Clear();
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId { get; set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; set; }
        public Guid HostAllocationId { get; set; }
    }
}

namespace Unity.Services.Relay
{
    using Unity.Services.Core;

    public class RelayServiceException(string message) : Exception(message);

    public class RelayService
    {
        class Host
        {
            public int Left;
            public string Code;
        }

        public static RelayService Instance { get; } = new RelayService();
        readonly Dictionary<Guid, Host> hosts = new Dictionary<Guid, Host>();
        readonly Dictionary<string, Guid> codes = new Dictionary<string, Guid>();

        static Task<T> Fail<T>(string m) => Task.FromException<T>(new RelayServiceException(m));

        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            Allocation a = new Allocation { AllocationId = Guid.NewGuid() };
            hosts[a.AllocationId] = new Host { Left = maxConnections - 1 };
            return Task.FromResult(a);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            if (!hosts.TryGetValue(allocationId, out Host h))
            {
                return Fail<string>("Unknown allocation");
            }
            while (h.Code == null || codes.ContainsKey(h.Code) && codes[h.Code] != allocationId)
            {
                h.Code = Codes.Make(6);
            }
            codes[h.Code] = allocationId;
            return Task.FromResult(h.Code);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            if (joinCode == null || !codes.TryGetValue(joinCode, out Guid id))
            {
                return Fail<JoinAllocation>("Unknown join code");
            }
            if (hosts[id].Left <= 0)
            {
                return Fail<JoinAllocation>("Allocation is full");
            }
            hosts[id].Left--;
            return Task.FromResult(new JoinAllocation { AllocationId = Guid.NewGuid(), HostAllocationId = id });
        }

        internal static void Reset()
        {
            Instance.hosts.Clear();
            Instance.codes.Clear();
        }
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        public RelayServerData(Allocation allocation, string connectionType)
        {
            AllocationId = HostAllocationId = allocation.AllocationId;
            IsHost = true;
            ConnectionType = connectionType;
        }

        public RelayServerData(JoinAllocation allocation, string connectionType)
        {
            AllocationId = allocation.AllocationId;
            HostAllocationId = allocation.HostAllocationId;
            IsHost = false;
            ConnectionType = connectionType;
        }

        public Guid AllocationId { get; }
        public Guid HostAllocationId { get; }
        public bool IsHost { get; }
        public string ConnectionType { get; }
    }
}
