// The game-server stand-in: it stands in for the game's server. It listens on 127.0.0.1 at
// /ClientService and keeps the accounts and their characters in memory.
// A new account has no character, StartGold gold and StartCristals crystals; a new character
// starts at level 1 with full energy (MaxEnergy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;
using CombatSystem;
using Shared;
using Info = Shared.Character.Info;

namespace GameServer
{
    public partial class Account
    {
        public string Name;
        public int Gold = Server.StartGold;
        public int Cristals = Server.StartCristals;
        public List<Info> Characters = new List<Info>();
        public Dictionary<int, Encounter.Fighter> Fighters = new Dictionary<int, Encounter.Fighter>();
        // Sent with UserName{Set}; the client stores them in PlayerPrefs and reads them with GetInt.
        public Dictionary<string, int> Settings = new Dictionary<string, int> { { "ShowDebug", 0 }, { "TimeScale", 0 } };

        private DateTime _energyTime = DateTime.UtcNow;

        // Regenerates every character's energy for the time since the last call, by the game's rule.
        public void UpdateEnergy()
        {
            var now = DateTime.UtcNow;
            foreach (var info in Characters)
                info.UpdateEnergy((float)(now - _energyTime).TotalSeconds);
            _energyTime = now;
        }
    }

    public class Server
    {
        public const int StartGold = 1000;
        public const int StartCristals = 600;
        public const int MaxEnergy = 20;

        // Keyed by the Login's Account; lock it while reading or changing the accounts.
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public string RequiredVersion;

        private HttpListener _listener;
        private readonly List<WebSocket> _sockets = new List<WebSocket>();
        private int _lastCharacterId;

        // requiredVersion null takes any client version.
        public void Start(int port, string requiredVersion = null)
        {
            RequiredVersion = requiredVersion;
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/ClientService/");
            _listener.Prefixes.Add("http://localhost:" + port + "/ClientService/"); // the same 127.0.0.1 socket, for Host: localhost
            _listener.Start();
            Task.Run(() => Accept(_listener));
        }

        // Stops listening and drops every open connection; the accounts are kept.
        public void Stop()
        {
            lock (_sockets)
            {
                foreach (var socket in _sockets)
                    socket.Abort();
                _sockets.Clear();
            }
            _listener.Close();
        }

        private async Task Accept(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                lock (_sockets)
                    _sockets.Add(socket);
                _ = Task.Run(async () =>
                {
                    await new Session(this, socket).Run();
                    lock (_sockets)
                        _sockets.Remove(socket);
                });
            }
        }

        public Account GetAccount(string key)
        {
            Account account;
            if (!Accounts.TryGetValue(key, out account))
            {
                account = new Account { Name = "Player" + (Accounts.Count + 1) };
                Accounts[key] = account;
            }
            return account;
        }

        public Info CreateCharacter(Account account, CharacterTypes type)
        {
            var info = new Info { CharacterID = ++_lastCharacterId, CharacterType = type, Energy = MaxEnergy, MaxEnergy = MaxEnergy };
            account.Characters.Add(info);
            account.Fighters[info.CharacterID] = CombatRules.CreateFighter(type, info.Level, account.Name);
            account.Fighters[info.CharacterID].UserName = account.Name;
            return info;
        }
    }
}
