// The game-server stand-in: one client's connection. It opens with Login{Request}, reads the game's
// XML messages through the game's own MessageEventSystem and answers each request from the account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Networking;
using Info = Shared.Character.Info;

namespace GameServer
{
    partial class Session
    {
        private readonly Server _server;
        private readonly WebSocket _socket;
        private readonly MessageEventSystem _events = new MessageEventSystem();
        private readonly List<string> _outbox = new List<string>();
        private readonly SemaphoreSlim _queued = new SemaphoreSlim(0);
        private bool _ended;
        private Account _account;
        private Info _character;

        public Session(Server server, WebSocket socket)
        {
            _server = server;
            _socket = socket;
            _events.LoginEvent += OnLogin;
            _events.CharacterEvent += OnCharacter;
            CharacterEvents();
            InventoryEvents();
            ShopEvents();
            RatingEvents();
            CombatEvents();
        }

        public async Task Run()
        {
            var sending = Flush();
            lock (_server.Accounts)
                Send(new Message.Login { OpCode = Message.Login.OperationCodes.Request });
            var buffer = new byte[8192];
            var text = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await _socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        lock (_server.Accounts)
                            _ended = true;
                        _queued.Release();
                        await sending;
                        await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }
                    if (result.MessageType == WebSocketMessageType.Binary)
                        continue; // the client's ping
                    text.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    string message = Encoding.UTF8.GetString(text.ToArray());
                    text.SetLength(0);
                    Console.WriteLine("<- " + message);
                    lock (_server.Accounts)
                        _events.InvokeEventFromXML(message);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Connection ended: " + e.Message);
            }
            finally
            {
                lock (_server.Accounts)
                {
                    _ended = true;
                    Unschedule();
                }
                _queued.Release();
            }
        }

        // Writes the queued messages to the socket in order, as soon as they are queued: after a
        // handler, or when the server sends on its own (the opponent's moves, a turn's time-out).
        private async Task Flush()
        {
            try
            {
                while (true)
                {
                    await _queued.WaitAsync();
                    string[] queued;
                    lock (_server.Accounts)
                    {
                        queued = _outbox.ToArray();
                        _outbox.Clear();
                        if (queued.Length == 0 && _ended)
                            return;
                    }
                    foreach (var xml in queued)
                        await _socket.SendAsync(Encoding.UTF8.GetBytes(xml), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Sending ended: " + e.Message);
            }
        }

        // Queued under the accounts lock and written to the socket in order.
        private void Send(Message message)
        {
            string xml = message.XML;
            Console.WriteLine("-> " + xml);
            _outbox.Add(xml);
            _queued.Release();
        }

        private void OnLogin(Message.Login message)
        {
            if (_server.RequiredVersion != null && message.Version != _server.RequiredVersion)
            {
                Send(new Message.Login { OpCode = Message.Login.OperationCodes.IncompatibleVersion, Version = _server.RequiredVersion });
                return;
            }
            _account = _server.GetAccount(message.Account);
            Send(new Message.UserName
            {
                OpCode = Message.UserName.OperationCodes.Set,
                Username = _account.Name,
                Settings = _account.Settings.Select(s => new Message.UserName.Setting(s.Key, s.Value)).ToList()
            });
            Send(new Message.Login { OpCode = Message.Login.OperationCodes.Login });
        }

        private void OnCharacter(Message.Character message)
        {
            _account.UpdateEnergy();
            switch (message.OpCode)
            {
                case Message.Character.OperationCodes.ListRequest:
                    Send(new Message.Character
                    {
                        OpCode = Message.Character.OperationCodes.ListResponse,
                        CharacterInfoList = _account.Characters,
                        Gold = _account.Gold,
                        Cristals = _account.Cristals
                    });
                    break;
                case Message.Character.OperationCodes.Set:
                    var info = _account.Characters.Find(c => c.CharacterID == message.CharacterInfo.CharacterID);
                    if (info != null)
                        SendCharacter(info);
                    else
                        Send(new Message.Character { OpCode = Message.Character.OperationCodes.Request });
                    break;
                case Message.Character.OperationCodes.Request:
                    // Request back means no character is selected on this connection.
                    if (_character != null)
                        SendCharacter(_character);
                    else
                        Send(new Message.Character { OpCode = Message.Character.OperationCodes.Request });
                    break;
                case Message.Character.OperationCodes.CreateFirst:
                case Message.Character.OperationCodes.Create:
                    // Only the account's first character is free.
                    int cost = message.OpCode == Message.Character.OperationCodes.CreateFirst && _account.Characters.Count == 0
                        ? 0 : Shared.Character.NewCharacterCost;
                    if (_account.Cristals < cost)
                    {
                        Send(new Message.Character { OpCode = Message.Character.OperationCodes.NoEnoughtFunds, Cristals = _account.Cristals - cost });
                        break;
                    }
                    _account.Cristals -= cost;
                    SendCharacter(_server.CreateCharacter(_account, message.CharacterInfo.CharacterType));
                    break;
            }
        }

        // Selects the character on this connection and sends it with its fighter and the account's funds.
        private void SendCharacter(Info info)
        {
            _character = info;
            Send(new Message.Character
            {
                OpCode = Message.Character.OperationCodes.Set,
                CharacterInfo = info,
                Fighter = _account.Fighters[info.CharacterID],
                Gold = _account.Gold,
                Cristals = _account.Cristals
            });
        }
    }
}
