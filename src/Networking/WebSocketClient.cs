/*
 * WebSocket implementation of Client that speaks XML text messages. Connect builds the socket,
 * hooks its open, message, error and close callbacks, sets timeouts and reuses one persistent
 * WebSocketTimer, which both times out awaited replies and sends pings after quiet periods.
 * Incoming messages refresh that timer, stop any pending timeout and are handed to EventSystem.
 * Errors and timeouts tear the socket down and raise ConnectionFailure, while closes raise
 * Disconnected with a clean flag. A null _clientServiceWebSocket marks the idle state, so teardown
 * must clear it for Connect to work again.
 */
using BestHTTP.WebSocket;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Networking
{
    public class WebSocketClient : Client
    {
        /// <summary>
        /// Ten seconds, used for both the HTTP request and connect timeouts and for the response
        /// timer.
        /// </summary>
        private static float _Timeout = 10f;
        /// <summary>
        /// Host comes from the GAME_SERVER_HOST environment variable, with a fixed fallback when it
        /// is unset.
        /// </summary>
        private static string _ServerIP = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "203.0.113.10";
        private static Queue<DefferedMessage> _SendQueue = new Queue<DefferedMessage>();
        private static float _MinDelayBetweenSend = 0.02f; // 50 msg per second
        private static float _SendTimePoint = 0;
        /// <summary>
        /// Seconds of no traffic in either direction before SendPing fires.
        /// </summary>
        private static float _PingInterval = 15f;
        private static byte[] _PingData = new byte[] { 1, 0, 1 };

        /// <summary>
        /// Created once on first Connect and kept across reconnections.
        /// </summary>
        private WebSocketTimer _responseTimer;
        private BestHTTP.WebSocket.WebSocket _clientServiceWebSocket;

        public event Action ToManyMessagesAtOnceEvent;

        /// <summary>
        /// Set true only in OnServerConnection and false on any error or close.
        /// </summary>
        private bool _isConnected;

        struct DefferedMessage
        {
            public WebSocketClient Client;
            public string XmlMsg;
            public bool ResponseNeeded;
        }

        public WebSocketClient()
        {
            _isConnected = false;
            // Each instance gets its own message dispatcher.
            EventSystem = new MessageEventSystem();
        }

        public override bool IsConnected
        {
            get
            {
                return _isConnected;
            }
        }

        public override void Connect()
        {
            // A non-null socket means a connection is open or still opening, so a second Connect
            // during either is refused.
            if (_clientServiceWebSocket != null)
            {
                Debug.LogWarning("Error! This client already connected or started connection process.");
                return;
            }
            if (_isConnected)
            {
                Debug.LogWarning("Warning! Client already connected, but you try to connect.");
                return;
            }

            var uri = new Uri(
                "ws://" + _ServerIP + ":" + (int)NetworkingSettings.ServerPort + "/ClientService");
            _clientServiceWebSocket = new BestHTTP.WebSocket.WebSocket(uri);

            _clientServiceWebSocket.OnOpen += OnServerConnection;
            _clientServiceWebSocket.OnMessage += OnServerMessage;
            _clientServiceWebSocket.OnError += OnServerError;
            _clientServiceWebSocket.OnClosed += OnServerDisconnection;

            // initial client timeout value, see WebSocketTimer.Timeout field for server-client negotiation communication features
            _clientServiceWebSocket.InternalRequest.Timeout = TimeSpan.FromSeconds(_Timeout); 
            _clientServiceWebSocket.InternalRequest.ConnectTimeout = TimeSpan.FromSeconds(_Timeout);

            // Unity objects compare equal to false when null or destroyed, so a destroyed timer is
            // replaced; handlers are added only here, once per timer.
            if (_responseTimer == false)
            {
                _responseTimer = new GameObject("WebSocketResponseTimer").AddComponent<WebSocketTimer>();
                _responseTimer.TimerEvent += TimeoutError;
                _responseTimer.OneSecondEvent += OnResponsePending;
                _responseTimer.PingEvent += SendPing;
                _responseTimer.Timeout = _Timeout;
                _responseTimer.PingInterval = _PingInterval;
                _responseTimer.UpdateSeenTime();
            }
            else
            {
                // Restarts the ping countdown from the moment of this attempt.
                _responseTimer.UpdateSeenTime();
            }
            Debug.Log("Client version " + Application.version + " Connecting...");
            _clientServiceWebSocket.Open();
        }

        public override void Disconnect()
        {
            // Returns while the socket is still opening as well, since _isConnected turns true
            // only on open.
            if (_isConnected == false)
            {
                if (ApplicationManager.DebugMode)
                    Debug.LogWarning("Error! Tried to disconnect from server when ain't not connected.");
                return;
            }
            // Code 1000 makes OnServerDisconnection report a clean close, so Connection shows the
            // message box instead of reconnecting at once.
            _clientServiceWebSocket.Close(1000, string.Empty);
        }

        public override void Send(Message message, bool responseNeeded = false)
        {
            // Messages sent while not connected are dropped, with a warning only in debug mode.
            if (_isConnected == false)
            {
                if (ApplicationManager.DebugMode)
                    Debug.LogWarning("Error! Tried to send data to server when ain't connected.");
                return;
            }
            string xmlMsg = message.XML;
            // The timer starts before the send; unless some server message arrives within Timeout,
            // TimeoutError tears the connection down.
            if (responseNeeded)
            {
                _responseTimer.StartTimer();
            }

            _clientServiceWebSocket.Send(xmlMsg);
            if (ApplicationManager.DebugMode)
                Debug.Log("Client send:->>>> " + xmlMsg);
            // Outgoing traffic also counts as activity and pushes the next ping back.
            _responseTimer.UpdateSeenTime();
        }

        private IEnumerator DeferredSending(DefferedMessage deffMsg)
        {
            if (_SendQueue.Count == 0) // it's not a queue, i'm processing just one deff
            {
                if (Time.realtimeSinceStartup > _SendTimePoint + _MinDelayBetweenSend)
                {
                    _SendTimePoint = Time.realtimeSinceStartup;
                    if (deffMsg.ResponseNeeded)
                    {
                        deffMsg.Client._responseTimer.StartTimer();
                    }
                    deffMsg.Client._clientServiceWebSocket.Send(deffMsg.XmlMsg);
                    _responseTimer.UpdateSeenTime();
                    if (ApplicationManager.DebugMode)
                        Debug.Log("Client send:->>>> " + deffMsg.XmlMsg);
                }
                else
                {
                    _SendQueue.Enqueue(deffMsg);
                    OnToManyMessagesAtOnce();
                    while (_SendQueue.Count > 0)
                    {
                        yield return null;
                        if (Time.realtimeSinceStartup > _SendTimePoint + _MinDelayBetweenSend)
                        {
                            _SendTimePoint = Time.realtimeSinceStartup;
                            lock (_SendQueue)
                            {
                                deffMsg = _SendQueue.Dequeue();
                            }
                            if (deffMsg.Client.IsConnected)
                            {
                                if (deffMsg.ResponseNeeded)
                                {
                                    deffMsg.Client._responseTimer.StartTimer();
                                }
                                deffMsg.Client._responseTimer.UpdateSeenTime();
                                deffMsg.Client._clientServiceWebSocket.Send(deffMsg.XmlMsg);
                                if (ApplicationManager.DebugMode)
                                    Debug.Log("Client deferred send:->>>> " + deffMsg.XmlMsg);
                            }
                            else
                            {
                                Debug.LogWarning("Client can't to send deferred because is disconnected early, message: " + deffMsg.XmlMsg);
                                _SendTimePoint -= _MinDelayBetweenSend;
                            }
                        }
                    }
                }
            }
            else
            {
                lock (_SendQueue)
                {
                    _SendQueue.Enqueue(deffMsg);
                }
                OnToManyMessagesAtOnce();
            }
        }

        private void TimeoutError()
        {
            // Routes a timeout through the same teardown as a socket error, so Connection retries
            // after its delay.
            OnServerError(_clientServiceWebSocket, new TimeoutException("Waiting for server response timed out."));
        }

        private void SendPing()
        {
            // When not connected nothing is sent; the timer has already refreshed its seen time,
            // so the next ping check is a full interval later.
            if (_isConnected)
            {
                _clientServiceWebSocket.Send(_PingData);
                if (ApplicationManager.DebugMode)
                    Debug.Log("Client send:->>>> PingData");
            }
        }

        private void OnServerConnection(BestHTTP.WebSocket.WebSocket webSocket)
        {
            if (ApplicationManager.DebugMode)
                Debug.Log("Websocket connected.");
            // Set before OnConnection so handlers already see IsConnected as true.
            _isConnected = true;
            _responseTimer.UpdateSeenTime();
            OnConnection();
        }

        private void OnServerMessage(BestHTTP.WebSocket.WebSocket webSocket, string message)
        {
            if (ApplicationManager.DebugMode)
                Debug.Log("<<<<-Server message:" + message);
            // Any server message stops the response timer, and ResponseReceived fires before
            // dispatch so the waiting panel hides before handlers run.
            _responseTimer.UpdateSeenTime();
            _responseTimer.StopTimer();
            OnResponseReceived();
            EventSystem.InvokeEventFromXML(message);
        }

        private void OnServerError(BestHTTP.WebSocket.WebSocket webSocket, Exception exception)
        {
            if (ApplicationManager.DebugMode)
                Debug.LogWarning("ConnectionError: " + exception);

            // Callbacks are cleared before Close, so this close cannot also reach
            // OnServerDisconnection and raise a disconnection event on top of the failure event.
            try
            {
                _clientServiceWebSocket.OnMessage = null;
                _clientServiceWebSocket.OnError = null;
                _clientServiceWebSocket.OnClosed = null;
                _clientServiceWebSocket.OnOpen = null;
                _clientServiceWebSocket.Close();
            }
            catch (Exception e)
            {
                // A throwing Close is only logged, so the state reset below still happens.
                Debug.LogWarning(e);
            }

            _isConnected = false;
            // Clearing the socket lets the next Connect pass its first guard.
            _clientServiceWebSocket = null;
            OnConnectionFailture();
        }

        private void OnServerDisconnection(BestHTTP.WebSocket.WebSocket webSocket, ushort code, string message)
        {
            // Only code 1000 counts as clean; 1006 for an abnormal drop, for example, is unclean
            // and makes Connection reconnect at once.
            bool wasClean = code == 1000;
            if (ApplicationManager.DebugMode)
                Debug.Log("Websocket disconnected: " + message + " WasClean=" + wasClean);
            _isConnected = false;
            _clientServiceWebSocket = null;
            OnDisconnection(this, new DisconnectionEventArg() { WasClean = wasClean, Message = "Client disconnected: " + message });
        }

        private void OnToManyMessagesAtOnce()
        {
            ToManyMessagesAtOnceEvent.SafeInvoke();
        }
    }
}
