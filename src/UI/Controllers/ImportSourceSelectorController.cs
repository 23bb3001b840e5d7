/*
 * Abstract base controller for an ImportSourceSelector control. It points a grid filter at the
 * control's grid and exposes a skater-selected command. Subclasses decide when that command is
 * available and what it does by overriding the two protected hooks. The command is built in the
 * constructor, so it exists before any binding reads it. By default the command is disabled and
 * does nothing, and race numbers are not shown.
 */
using System.Windows.Data;

using Vitesse.UI;
using Vitesse.UI.Controllers.BackingData;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Export;
using Vitesse.Competition.Races.MassStart;

using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Controls.Grids;

namespace Vitesse.UI.Controllers
{
    internal abstract class ImportSourceSelectorController : UIController<ImportSourceSelector>
    {
        #region Constructor

        public ImportSourceSelectorController(ImportSourceSelector control) :
            base(control)
        {
            CommandsBind();
        }
        #endregion // Constructor

        #region Binding

        public void BindFilter(XamDataGridFilter filter)
        {
            filter.DataGrid = Control.Grid;
        }

        public virtual bool ShowRaceNumber
        {
            get
            {
                return false;
            }
        }
        #endregion // Binding

        #region Skater Selected

        public RelayCommand SkaterSelectedCommand { get; private set; }

        protected virtual bool SkaterSelected_CanExecute(object p)
        {
            return false;
        }

        protected virtual void SkaterSelected_Execute(object p)
        {
        }
        #endregion // Skater Selected

        #region Commands

        private void CommandsBind()
        {
            // The RelayCommand wraps the virtual methods, so calls reach whatever overrides the
            // subclass provides.
            SkaterSelectedCommand =
                new RelayCommand(SkaterSelected_Execute, SkaterSelected_CanExecute);
        }
        #endregion // Commands
    }
}
