// Stand-in for BestHTTP's WebSocket: a thin wrapper over System.Net.WebSockets.ClientWebSocket.
// Every callback is delivered on the player loop (UnityEngine.EngineHost.RunOnMainThread), never on a socket thread.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only the two timeouts this stub's socket reads are declared here, whereas BestHTTP's
    /// HTTPRequest also carries the request itself, with its URI, method and headers.
    /// </summary>
    public class HTTPRequest
    {
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
    }
}

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);

    public sealed class WebSocket
    {
        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketErrorDelegate OnError;
        public OnWebSocketClosedDelegate OnClosed;

        private readonly Uri _uri;
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private Task _sending = Task.CompletedTask;
        private volatile bool _closing;

        public HTTPRequest InternalRequest { get; private set; }

        public WebSocket(Uri uri)
        {
            _uri = uri;
            InternalRequest = new HTTPRequest();
        }

        public void Open()
        {
            Task.Run(Receive);
        }

        public void Send(string message)
        {
            Send(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);
        }

        public void Send(byte[] buffer)
        {
            Send(buffer, WebSocketMessageType.Binary);
        }

        public void Close()
        {
            Close(1000, string.Empty);
        }

        public void Close(ushort code, string message)
        {
            _closing = true;
            Task.Run(async () =>
            {
                try
                {
                    await _sending;
                    await _socket.CloseOutputAsync((WebSocketCloseStatus)code, message, CancellationToken.None);
                }
                catch (Exception) { }
                EngineHost.RunOnMainThread(() => OnClosed?.Invoke(this, code, message));
            });
        }

        private void Send(byte[] data, WebSocketMessageType type)
        {
            lock (_socket)
            {
                _sending = _sending.ContinueWith(async _ =>
                {
                    try
                    {
                        using (var timeout = new CancellationTokenSource(InternalRequest.Timeout))
                            await _socket.SendAsync(new ArraySegment<byte>(data), type, true, timeout.Token);
                    }
                    catch (Exception e)
                    {
                        if (!_closing)
                            EngineHost.RunOnMainThread(() => OnError?.Invoke(this, e));
                    }
                }).Unwrap();
            }
        }

        private async Task Receive()
        {
            try
            {
                using (var timeout = new CancellationTokenSource(InternalRequest.ConnectTimeout))
                    await _socket.ConnectAsync(_uri, timeout.Token);
                EngineHost.RunOnMainThread(() => OnOpen?.Invoke(this));

                var buffer = new byte[8192];
                var frame = new MemoryStream();
                while (true)
                {
                    var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (_closing)
                            return;
                        ushort code = (ushort)(_socket.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string reason = _socket.CloseStatusDescription ?? string.Empty;
                        _closing = true;
                        EngineHost.RunOnMainThread(() => OnClosed?.Invoke(this, code, reason));
                        await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }
                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    // A finished binary message is dropped here, whereas BestHTTP passes it to an
                    // OnBinary callback, which this stub does not declare.
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string message = Encoding.UTF8.GetString(frame.GetBuffer(), 0, (int)frame.Length);
                        EngineHost.RunOnMainThread(() => OnMessage?.Invoke(this, message));
                    }
                    frame.SetLength(0);
                }
            }
            catch (Exception e)
            {
                if (!_closing)
                    EngineHost.RunOnMainThread(() => OnError?.Invoke(this, e));
            }
        }
    }
}
