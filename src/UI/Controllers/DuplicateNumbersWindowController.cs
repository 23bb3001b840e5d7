/*
 * Backs a window that lists duplicate skater numbers among the participants, through a
 * ResolvedDuplicatesList built once from them. The window offers only an OK command, which closes
 * it.
 */
using Vitesse.Competition.Skaters;
using Vitesse.UI.Controllers.BackingData;

namespace Vitesse.UI.Controllers
{
    internal class DuplicateNumbersWindowController : UIController<DuplicateNumbersWindow>
    {
        public ResolvedDuplicatesList Duplicates { get; private set; }

        public DuplicateNumbersWindowController(DuplicateNumbersWindow window, Participants participants)
            : base(window)
        {
            this.Duplicates = new ResolvedDuplicatesList(participants);
            this.CommandsBind();
        }

        public RelayCommand OKCommand { get; private set; }

        private void CommandsBind()
        {
            this.OKCommand = new RelayCommand((p) => this.OKCommand_Execute(p), null);
        }

        private void OKCommand_Execute(object p)
        {
            this.Control.Close();
        }
    }
}
