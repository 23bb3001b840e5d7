/*
 * A window for managing import formats through an ImportFormatsEditorController set as its
 * DataContext, with a grid named FormatGrid listing them. Buttons and the grid's add and delete
 * keys go through FormatAdd, FormatDelete and FormatCopy. Each of these runs the matching
 * controller command only after CanExecute allows it. Selection changes in the grid are
 * republished as SelectedFormatChanged, carrying the grid's active item, and Done closes the
 * window.
 */
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter.Events;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
    public partial class ImportFormatsEditor : Window
    {
        //==========================================================================
        public ImportFormatsEditor()
        //==========================================================================
        {
            InitializeComponent();
        }

        //==========================================================================
        public object SelectedFormat
        //==========================================================================
        {
            get
            {
                return FormatGrid.ActiveDataItem;
            }

            set
            {
                // The active item is set before the selected one here, the reverse of
                // ImportFormatSetup; the getter returns only the active item.
                FormatGrid.ActiveDataItem = value;
                FormatGrid.SelectedDataItem = value;
            }
        }

        //--------------------------------------------------------------------------
        private void FormatAdd()
        //--------------------------------------------------------------------------
        {
            // A data context that is not an ImportFormatsEditorController, including null, makes
            // the request do nothing.
            ImportFormatsEditorController controller = DataContext as ImportFormatsEditorController;
            if (controller != null)
            {
                if (controller.AddCommand.CanExecute(null))
                    controller.AddCommand.Execute(null);
            }
        }

        //--------------------------------------------------------------------------
        private void FormatDelete()
        //--------------------------------------------------------------------------
        {
            ImportFormatsEditorController controller = DataContext as ImportFormatsEditorController;
            // Delete acts on the grid's active item as returned by SelectedFormat; the
            // controller's CanExecute decides whether that item, possibly null, may be removed.
            if (controller != null && controller.DeleteCommand.CanExecute(SelectedFormat))
            {
                controller.DeleteCommand.Execute(SelectedFormat);
            }
        }

        //--------------------------------------------------------------------------
        private void FormatCopy()
        //--------------------------------------------------------------------------
        {
            ImportFormatsEditorController controller = DataContext as ImportFormatsEditorController;
            // Copy passes the same active item to the controller's copy command; it has no key
            // binding, only the Copy button.
            if (controller != null && controller.CopyCommand.CanExecute(SelectedFormat))
            {
                controller.CopyCommand.Execute(SelectedFormat);
            }
        }

        //--------------------------------------------------------------------------
        private void FormatGrid_KeyDown(object sender, KeyEventArgs e)
        //--------------------------------------------------------------------------
        {
            if (KeyActions.IsAdd(e.Key))
            {
                // Handling the key here keeps the grid from processing the add or delete key
                // itself.
                e.Handled = true;
                FormatAdd();
            }
            else if (KeyActions.IsDelete(e.Key))
            {
                e.Handled = true;
                FormatDelete();
            }
        }

        //--------------------------------------------------------------------------
        private void Add_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            FormatAdd();
        }

        //--------------------------------------------------------------------------
        private void Del_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            FormatDelete();
        }

        //--------------------------------------------------------------------------
        private void Copy_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            FormatCopy();
        }

        //--------------------------------------------------------------------------
        private void ButtonDone_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            Close();
        }

        //--------------------------------------------------------------------------
        private void FormatGrid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        //--------------------------------------------------------------------------
        {
            // The event arguments are ignored; subscribers get SelectedFormat, which is the grid's
            // active item rather than the set of selected items.
            OnSelectedFormatChanged();
        }

        /// <summary>
        /// Subscribers receive the format as an untyped object, which is null when the grid has no
        /// active item.
        /// </summary>
        public delegate void SelectedFormatChangedHandler(object format);
        //--------------------------------------------------------------------------
        public event SelectedFormatChangedHandler SelectedFormatChanged;
        //--------------------------------------------------------------------------

        //--------------------------------------------------------------------------
        private void OnSelectedFormatChanged()
        //--------------------------------------------------------------------------
        {
            // SelectedFormatChanged is raised only when at least one handler is attached.
            if (SelectedFormatChanged != null)
                SelectedFormatChanged(SelectedFormat);
        }
    }
}
