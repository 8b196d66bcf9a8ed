/*
 * Abstract contract for a server connection: subclasses implement Connect, Disconnect and Send,
 * and report what happens by calling the protected On* methods, which raise the matching public
 * events for listeners such as Connection. EventSystem carries incoming message dispatch and is
 * left for the subclass to assign.
 */
using System;

namespace Networking
{
    public abstract class Client
    {
        /// <summary>
        /// Filled in by the implementation when the link closes; WasClean tells listeners whether
        /// to show Message or to reconnect at once, and Message starts empty.
        /// </summary>
        public class DisconnectionEventArg : EventArgs
        {
            public bool WasClean;
            public string Message = string.Empty;
        }

        public MessageEventSystem EventSystem;
        public abstract bool IsConnected { get; }


        public event Action ConnectedEvent;
        public event Action<object, DisconnectionEventArg> DisconnectedEvent;
        public event Action ConnectionFailureEvent;
        public event Action ResponsePendingEvent;
        public event Action ResponseReceivedEvent;
        public abstract void Connect();
        public abstract void Disconnect();
        /// <summary>
        /// responseNeeded asks the implementation to watch for a reply; WebSocketClient uses it to
        /// start its response timeout.
        /// </summary>
        public abstract void Send(Message message, bool responseNeeded = false);

        protected virtual void OnDisconnection(object client, DisconnectionEventArg eventArgs)
        {
            DisconnectedEvent.SafeInvoke(client, eventArgs);
        }

        protected virtual void OnConnection()
        {
            ConnectedEvent.SafeInvoke();
        }

        protected virtual void OnConnectionFailture()
        {
            ConnectionFailureEvent.SafeInvoke();
        }

        protected virtual void OnResponsePending()
        {
            ResponsePendingEvent.SafeInvoke();
        }

        protected virtual void OnResponseReceived()
        {
            ResponseReceivedEvent.SafeInvoke();
        }
    }
}
