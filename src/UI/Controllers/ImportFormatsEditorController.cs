/*
 * Manages the list of skater import formats held by the ImportFormats singleton. It hands the
 * selected format to an embedded ImportFormatSetupController for editing. Add, copy and delete
 * commands change the list and move the selection. Whenever a format is missing or unknown, the
 * first format in the list is used, so the list must never be empty, because First throws on an
 * empty sequence.
 */
using System.Linq;
using System.Windows;

using Vitesse.Competition.Skaters;
using Vitesse.UI;

namespace Vitesse.UI.Controllers
{
    internal class ImportFormatsEditorController : UIController<ImportFormatsEditor>
    {
        private ImportFormatSetupController FormatController { get; set; }

        public ImportFormatsEditorController(ImportFormatsEditor control, ImportFormat currentFormat = null)
            : base(control)
        {
            // A null argument, or a format not in the list, falls back to the first format.
            if (currentFormat == null
                || !this.Formats.Contains(currentFormat))
            {
                currentFormat = this.Formats.First();
            }

            // The setup controller is created before the selection handler is attached, because
            // that handler writes to it.
            this.FormatController = new ImportFormatSetupController(this.Control.FormatSetup, currentFormat);
            this.Control.SelectedFormatChanged += new ImportFormatsEditor.SelectedFormatChangedHandler(this.Formats_SelectedFormatChanged);

            this.CommandsBind();
            // The selection is set last, after the handler and the commands exist.
            this.Control.SelectedFormat = currentFormat;
        }

        private void EditFormatSet(ImportFormat format)
        {
            // The same fallback as the constructor applies when the selection is cleared or
            // unknown.
            if (format != null && this.Formats.Contains(format))
            {
                this.FormatController.Format = format;
            }
            else
            {
                this.FormatController.Format = this.Formats.First();
            }
        }

        public ImportFormats Formats { get { return ImportFormats.GetInstance(); } }

        private ImportFormat FormatAdd(string name = "New Format")
        {
            // Make sure it is unique
            if (this.Formats.FormatFind(name) != null)
            {
                int i = 1;
                while (this.Formats.FormatFind(name + i.ToString()) != null)
                {
                    i++;
                }
                name += i.ToString();
            }

            ImportFormat format = new ImportFormat(name);
            this.Formats.FormatAdd(format);
            // The new format is selected in the list right away.
            this.Control.SelectedFormat = format;
            return format;
        }

        private void FormatDelete(ImportFormat format)
        {
            this.Formats.FormatDelete(format);
            // After a delete, the selection moves to the first format.
            this.Control.SelectedFormat = this.Formats.First();
        }

        private void FormatCopy(ImportFormat orig)
        {
            // The copy gets the original's name plus " - Copy", and is numbered further if that
            // name is taken too.
            ImportFormat format = this.FormatAdd(orig.Name + " - Copy");
            foreach (ImportFormat.ColumnInfo ci in orig.Columns)
            {
                // Only the column types are copied, into new ColumnInfo objects.
                format.ColumnAdd(new ImportFormat.ColumnInfo(ci.ColType, 0));
            }
            format.FamilyNameFirst = orig.FamilyNameFirst;
            format.Separator = orig.Separator;
        }

        private void Formats_SelectedFormatChanged(object format)
        {
            this.EditFormatSet(format as ImportFormat);
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand CopyCommand { get; private set; }

        private void CommandsBind()
        {
            this.AddCommand = new RelayCommand((p) => this.AddCommand_Execute(p), null);
            this.DeleteCommand = new RelayCommand((p) => this.DeleteCommand_Execute(p), (p) => this.DeleteCommand_CanExecute(p));
            this.CopyCommand = new RelayCommand((p) => this.CopyCommand_Execute(p), (p) => this.CopyCommand_CanExecute(p));
        }

        private void AddCommand_Execute(object p)
        {
            this.FormatAdd();
        }

        private bool DeleteCommand_CanExecute(object p)
        {
            ImportFormat format = p as ImportFormat;
            // The default format can never be deleted, which keeps at least one format in the
            // list.
            return (format != null && format != this.Formats.DefaultFormat);
        }

        private void DeleteCommand_Execute(object p)
        {
            this.FormatDelete(p as ImportFormat);
        }

        private bool CopyCommand_CanExecute(object p)
        {
            return (p != null && p is ImportFormat);
        }

        private void CopyCommand_Execute(object p)
        {
            this.FormatCopy(p as ImportFormat);
        }
    }
}
