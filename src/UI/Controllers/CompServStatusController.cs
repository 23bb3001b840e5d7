/*
 * Status panel for the competition server. It shows whether the server is enabled and how many
 * clients are connected, and lets the user toggle it. Both values are read live from the
 * CompServer singleton. The controller subscribes to the server's state and property events so the
 * display updates when the server changes on its own. A settings command opens the setup dialog
 * modally.
 */
using System;

using Vitesse.Server;

namespace Vitesse.UI.Controllers
{
    internal class CompServStatusController : UIController<CompServStatus>
    {
        private CompServer CompServer { get; set; }

        public CompServStatusController(CompServStatus control)
            : base(control)
        {
            this.CompServer = CompServer.GetInstance();
            // Server state changes refresh ServerEnabled, and client count changes arrive through
            // the generic PropertyChanged event.
            this.CompServer.ServerStateChanged += new CompServer.ServerStateChangedHandler(this.CompServer_ServerStateChanged);
            this.CompServer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.CompServer_PropertyChanged);
            this.CommandsBind();
        }

        public bool ServerEnabled
        {
            get { return this.CompServer.Enabled; }
            set
            {
                this.CompServer.Enabled = value;
                this.OnPropertyChanged();
            }
        }

        public int ClientCount
        {
            get { return this.CompServer.ClientCount; }
        }

        private void CompServer_ServerStateChanged(CompServer sender, bool isEnabled)
        {
            this.OnPropertyChanged(nameof(this.ServerEnabled));
        }

        private void CompServer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ClientCount is passed on. Other property changes on the server are not shown on
            // this panel, so they are ignored.
            if (e.PropertyName.Equals(nameof(this.ClientCount)))
            {
                this.OnPropertyChanged(nameof(this.ClientCount));
            }
        }

        public RelayCommand ServerSettingsCommand { get; private set; }

        private void CommandsBind()
        {
            this.ServerSettingsCommand = new RelayCommand((p) => this.ServerSettings_Execute(p), null);
        }

        private void ServerSettings_Execute(Object p)
        {
            // A fresh window and controller are built on every call. The controller is not kept in
            // a field.
            CompServSetup w = new CompServSetup();
            new CompServSetupController(w);
            // The dialog is owned by the window that hosts this control.
            w.Owner = System.Windows.Window.GetWindow(this.Control);
            w.ShowDialog();
        }
    }
}
