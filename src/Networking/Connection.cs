/*
 * Keeps the shared static Client connected and drives two UI panels from its events. Enabling the
 * component subscribes its handlers and starts a connection; disabling removes them. An unclean
 * drop reconnects at once, a clean close first shows the server's message, and a failed attempt
 * retries after a short delay. Response pending and received events show and hide the waiting
 * panel.
 */
using System.Collections;
using UnityEngine;

namespace Networking
{
    public class Connection : MonoBehaviour
    {
        private const float TimeBetweenConnections = 5f;
        /// <summary>
        /// One Client for the whole app, created with the class; every Connection instance
        /// subscribes to this same object.
        /// </summary>
        public static Client Client = new WebSocketClient();
        public static Connection Instance;

        public GameObject ConnectionUI;
        public GameObject WaitForResponseUI;
        /// <summary>
        /// Seconds OnConnectionFailure waits before trying again.
        /// </summary>
        private float _reconnectionPending = 3.0f;

        private bool isFirstConnect = true;

        private void OnEnable()
        {
            Client.DisconnectedEvent += OnDisconnected;
            Client.ConnectionFailureEvent += OnConnectionFailure;
            Client.ConnectedEvent += OnConnected;
            Client.ResponsePendingEvent += OnResponsePending;
            Client.ResponseReceivedEvent += OnResponseReceived;
            Connect();
        }

        private void OnDisable()
        {
            Client.DisconnectedEvent -= OnDisconnected;
            Client.ConnectionFailureEvent -= OnConnectionFailure;
            Client.ConnectedEvent -= OnConnected;
            Client.ResponsePendingEvent -= OnResponsePending;
            Client.ResponseReceivedEvent -= OnResponseReceived;
        }

        private void Awake()
        {
            Instance = this;
            // Deactivates itself, so connecting starts only when something later activates the
            // object and OnEnable runs.
            gameObject.SetActive(false);
        }

        private void Connect()
        {
            Debug.Log("Connection => Connect()");
            // The first call connects quietly; every later call is a reconnection and shows both
            // panels and sets CharacterAutochoice.
            if (isFirstConnect)
                isFirstConnect = false;
            else
            {
                ConnectionUI.SetActive(true);
                WaitForResponseUI.SetActive(true);
                ValbeLia.UI.LoginState.CharacterAutochoice = true;
            }
            Client.Connect();
        }

        private void OnDisconnected(object client, Client.DisconnectionEventArg eventArgs)
        {
            if (eventArgs.WasClean)
            {
                // Connect is passed as the callback, so after a clean close the reconnection waits
                // for the message box.
                ValbeLia.UI.MessageBox.Show(eventArgs.Message, Connect);
            }
            else
            {
                Connect();
            }
        }

        private void OnConnectionFailure()
        {
            StartCoroutine(ReconnectionPending());
        }

        private IEnumerator ReconnectionPending()
        {
            yield return new WaitForSeconds(_reconnectionPending);
            Connect();
        }

        private void OnConnected()
        {
            ConnectionUI.SetActive(false);
        }

        private void OnResponsePending()
        {
            WaitForResponseUI.SetActive(true);
        }

        private void OnResponseReceived()
        {
            WaitForResponseUI.SetActive(false);
        }
    }
}
