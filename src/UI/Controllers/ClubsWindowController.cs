/*
 * Backs the clubs window with a Clubs collection built from the given competition. Save pushes the
 * club edits to the skaters through SkatersUpdate and then closes the window. Cancel closes
 * without calling SkatersUpdate.
 */
using System;
using System.Collections.Generic;


using Vitesse.UI.Controllers.BackingData;
using Vitesse.Competition;

namespace Vitesse.UI.Controllers
{
    internal class ClubsWindowController : UIController<ClubsWindow>
    {
        private Clubs clubs;
        public IEnumerable<Club> Clubs { get { return this.clubs; } }

        public ClubsWindowController(ClubsWindow window, Competition.Competition competition)
            : base(window)
        {
            // The collection must exist before CommandsBind, because the Save command works on it.
            this.clubs = new Clubs(competition);
            this.CommandsBind();
        }

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        protected virtual void CommandsBind()
        {
            this.SaveCommand = new RelayCommand((p) => this.Save_Executed(p), null);
            this.CancelCommand = new RelayCommand((p) => this.Cancel_Executed(p), null);
        }

        private void Save_Executed(Object p)
        {
            // SkatersUpdate runs before Close, so the edits are applied while the window is still
            // open.
            this.clubs.SkatersUpdate();
            this.Control.Close();
        }

        private void Cancel_Executed(Object p)
        {
            this.Control.Close();
        }
    }
}
