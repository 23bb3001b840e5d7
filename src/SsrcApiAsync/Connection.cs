/*
 * Tracks one shared connection state for the task-based API. Connect awaits a status request, then
 * sets IsConnected to true when the request returns and to false when it throws. IsConnecting is
 * true while the request is pending and is announced through PropertyChanged. Changes to
 * IsConnected raise Connected or Disconnected.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using Vitesse.SsrcApi;

namespace Vitesse.SsrcApiAsync
{
    internal class Connection : INotifyPropertyChanged
    {
        private bool isConnected;

        /// <summary>
        /// Resolves to this namespace's StatusRequest, whose success shows only as the absence of
        /// an exception.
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
            // Every assignment raises an event, even when the value does not change.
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

        /// <summary>
        /// Declared async void, so callers cannot await it. The catch keeps every failure,
        /// including a non-success status or a cancellation, inside the method.
        /// </summary>
        public async void Connect()
        {

            // Prevents overlapping checks while one is pending or while already connected.
            if (!IsConnected && apiRequest == null)
            {
                apiRequest = new StatusRequest();
                OnPropertyChanged("IsConnecting");
                OnConnecting();
                try
                {
                    await apiRequest.Execute();
                    // Cleared before IsConnected is set, so connection listeners already see
                    // IsConnecting as false.
                    apiRequest = null;
                    OnPropertyChanged("IsConnecting");
                    IsConnected = true;
                    
                }
                catch(Exception)
                {
                    apiRequest = null;
                    OnPropertyChanged("IsConnecting");
                    IsConnected = false;
                }
            }
        }
        
        public void Disconnect()
        {
            // Only the local flag changes, and nothing is sent.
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
