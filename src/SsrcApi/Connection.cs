/*
 * Keeps one shared connection state for the callback-based request API. Connect sends a status
 * request, and when it completes, IsConnected is set from the result's Success flag. IsConnecting
 * is true while that request is outstanding, and its changes are announced through
 * PropertyChanged. Changes to IsConnected raise Connected or Disconnected.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Vitesse.SsrcApi
{
    internal class Connection : INotifyPropertyChanged
    {
        private bool isConnected;
        
        /// <summary>
        /// Non-null exactly while a status check is in flight, and IsConnecting is derived from it.
        /// </summary>
        private StatusRequest apiRequest;

        private static Connection instance = null;

        private Connection()
        {
            isConnected = false;
        }

        public bool IsConnected
        {
            get { return isConnected; }
            // Raises Connected or Disconnected on every assignment, even when the value does not
            // change.
            private set
            {
                isConnected = value;
                if (isConnected) { OnConnected(); }
                else { OnDisconnected(); }
            }
        }

        public bool IsConnecting
        {
            get { return apiRequest != null; }
        }

        public delegate void ConnectionEventHandler();

        public event ConnectionEventHandler Connected;
        public event ConnectionEventHandler Connecting;
        public event ConnectionEventHandler Disconnected;

        private void OnConnected()
        {
            if (Connected != null) { Connected(); }
        }

        private void OnConnecting()
        {
            if (Connecting != null) { Connecting(); }
        }

        private void OnDisconnected()
        {
            if (Disconnected != null) { Disconnected(); }
        }

        public void Connect()
        {

            // Prevents a second check while already connected or while one is pending.
            if (!IsConnected && apiRequest == null)
            {
                apiRequest = new StatusRequest(ConnectCompleted);
                OnPropertyChanged("IsConnecting");
                OnConnecting();
                // The completion can arrive on the thread that finished the web call, so
                // ConnectCompleted and the events it raises may run off the caller's thread.
                apiRequest.Execute();
            }
        }

        private void ConnectCompleted(ApiResult result)
        {
            // Cleared before IsConnected is set, so listeners reacting to Connected or
            // Disconnected already see IsConnecting as false.
            apiRequest = null;
            OnPropertyChanged("IsConnecting");
            IsConnected = result.Success;
        }

        public void Disconnect()
        {
            // Only changes local state, and no request is sent.
            if (IsConnected)
            {
                IsConnected = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns true and raises PropertyChanged only when the value differs under the default
        /// equality comparer.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the single instance lazily on the first call.
        /// </summary>
        public static Connection GetInstance()
        {
            if (instance == null)
            {
                instance = new Connection();
            }
            return instance;
        }
    }
}
