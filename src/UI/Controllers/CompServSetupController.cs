/*
 * Backs the competition server setup window. It reads and writes the CompServer singleton's
 * address, port and enabled state, and lists the local addresses to pick from, filtered by the
 * IPv4/IPv6 choices saved in application settings. Changing either choice saves the setting and
 * rebuilds the address list. A subscription to ServerStateChanged refreshes AllowAddressChange, so
 * the address fields lock while the server runs. The close-client command disconnects each client
 * selected in the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Vitesse.Properties;
using Vitesse.Server;

namespace Vitesse.UI.Controllers
{
    internal class CompServSetupController : UIController<CompServSetup>
    {
        private CompServer Server { get; set; } = CompServer.GetInstance();

        public CompServSetupController(CompServSetup window)
            : base(window)
        {
            // The saved flags are read into the fields first, because the address list just below
            // is filtered by them.
            this.v4 = Settings.Default.CompServSetupV4;
            this.v6 = Settings.Default.CompServSetupV6;
            this.addresses = new ServerAddresses(this.v4, this.v6);
            // A blank server address defaults to the Value of the first listed address. It stays
            // blank if no address passes the filter.
            if (string.IsNullOrWhiteSpace(this.Server.Address)
                && this.ServerAddresses.Count() > 0)
            {
                this.Address = this.ServerAddresses.First().Value;
            }
            this.Server.ServerStateChanged += new CompServer.ServerStateChangedHandler(this.Server_ServerStateChanged);
            this.CommandsBind();
        }

        public string Address
        {
            get { return this.Server.Address; }
            set
            {
                // A notification is raised only when the value really differs from the server's
                // current address.
                if (!this.Server.Address.Equals(value))
                {
                    this.Server.Address = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public int Port
        {
            get { return this.Server.Port; }
            set
            {
                if (this.Server.Port != value)
                {
                    this.Server.Port = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Address and port can be edited only while the server is disabled.
        /// </summary>
        public bool AllowAddressChange
        {
            get { return !this.Server.Enabled; }
        }

        private bool v4;
        public bool V4
        {
            get { return this.v4; }
            set
            {
                // SetField returns true only on a real change, so the setting is saved and the
                // list rebuilt only then.
                if (this.SetField(ref this.v4, value))
                {
                    Settings.Default.CompServSetupV4 = this.v4;
                    Settings.Default.Save();
                    this.addresses = new ServerAddresses(this.v4, this.v6);
                    // The list is a new object each time, so the binding is told to read
                    // ServerAddresses again.
                    this.OnPropertyChanged(nameof(this.ServerAddresses));
                }
            }
        }

        private bool v6;
        public bool V6
        {
            get { return this.v6; }
            set
            {
                if (this.SetField(ref this.v6, value))
                {
                    Settings.Default.CompServSetupV6 = this.v6;
                    Settings.Default.Save();
                    this.addresses = new ServerAddresses(this.v4, this.v6);
                    this.OnPropertyChanged(nameof(this.ServerAddresses));
                }
            }
        }

        private ServerAddresses addresses;
        public IEnumerable<KeyValuePair<String, String>> ServerAddresses
        {
            get { return this.addresses.Addresses; }
        }

        public ObservableCollection<CompServClient> Clients
        {
            get { return this.Server.Clients; }
        }

        public bool Enabled
        {
            get { return this.Server.Enabled; }
            set
            {
                // A notification is raised on every assignment, even when the value is unchanged.
                this.Server.Enabled = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any state change refreshes AllowAddressChange, whichever way the server went.
        /// </summary>
        private void Server_ServerStateChanged(CompServer sender, bool isEnabled)
        {
            this.OnPropertyChanged(nameof(this.AllowAddressChange));
        }

        public RelayCommand ClientCloseCommand { get; private set; }

        private void CommandsBind()
        {
            this.ClientCloseCommand = new RelayCommand((p) => this.ClientClose_Execute(p), (p) => this.ClientClose_CanExecute(p));
        }

        private bool ClientClose_CanExecute(Object p)
        {
            // The command stays disabled until at least one client row is selected in the window.
            return this.Control.SelectedClients.Count > 0;
        }

        private void ClientClose_Execute(Object p)
        {
            foreach (Object o in this.Control.SelectedClients)
            {
                CompServClient c = o as CompServClient;
                if (o != null)
                {
                    // Each client is closed on the server singleton by its endpoint.
                    CompServer.GetInstance().ClientClose(c.Endpoint);
                }
            }
        }
    }
}
