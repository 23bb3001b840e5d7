/*
 * Edits the report preferences, paper size and colour printing, on local copies. Values are read
 * from Preferences at construction, changed only through the bound properties, and written back
 * and saved by Save. Cancel closes the window and leaves Preferences as they were.
 */
using Vitesse.Lib;
using Vitesse.Reports;

namespace Vitesse.UI.Controllers
{
    class ReportsSetupController : UIController<ReportsSetup>
    {
        #region members

        PaperSize paperSize;
        bool printColor;

        #endregion //members

        /// <summary>
        /// Readable descriptions of the PaperSize values, for the paper-size choice to bind to.
        /// </summary>
        public EnumDescriptions<PaperSize> PaperSizeDescriptions { get; } =
                                    new EnumDescriptions<PaperSize>();

        public ReportsSetupController(ReportsSetup window) : base(window)
        {
            Preferences prefs = Preferences.GetInstance();
            paperSize = prefs.PaperSize;
            printColor = prefs.PrintColor;

            CommandsBind();
        }

        #region notification properties

        public PaperSize PaperSize
        {
            get { return paperSize; }
            set { SetField(ref paperSize, value); }
        }

        public bool PrintColor
        {
            get { return printColor; }
            set { SetField(ref printColor, value); }
        }

        #endregion //notification properties

        #region commands

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Execute);
            CancelCommand = new RelayCommand(Cancel_Execute);
        }

        private void Save_Execute(object p)
        {
            Preferences prefs = Preferences.GetInstance();
            prefs.PaperSize = PaperSize;
            prefs.PrintColor = PrintColor;
            // Writes both values back and saves them before closing; until now the edits lived
            // only in this controller.
            prefs.Save();

            Control.Close();
        }

        private void Cancel_Execute(object p)
        {
            Control.Close();
        }

        #endregion //commmands
    }
}
