/*
 * Holds one connected client's endpoint and three flags that decide which broadcasts it receives:
 * competition info, participants and races. All three flags start true. Each flag setter goes
 * through SetField, so PropertyChanged fires only when a value really changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Server
{
    class CompServClient : INotifyPropertyChanged
    {
        public CompServClient(string endpoint)
        {
            Endpoint = endpoint;
        }

        public string Endpoint { get; private set; }


        /// <summary>
        /// Backing fields are changed only through their properties, so the change notice is
        /// raised.
        /// </summary>
        public bool sendCompInfo = true;
        public bool SendCompInfo
        {
            get
            {
                return sendCompInfo;
            }
            set
            {
                SetField(ref sendCompInfo, value);
            }
        }


        public bool sendParticipants = true;
        public bool SendParticipants
        {
            get
            {
                return sendParticipants;
            }
            set
            {
                SetField(ref sendParticipants, value);
            }
        }


        public bool sendRaces = true;
        public bool SendRaces
        {
            get
            {
                return sendRaces;
            }
            set
            {
                SetField(ref sendRaces, value);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Compares with the type's default equality comparer, then stores and notifies only when
        /// the value differs, and returns whether it changed. CallerMemberName supplies the calling
        /// property's name, so the SendRaces setter reports "SendRaces".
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
    }
}
