/*
 * Edits the columns of an import format through a grid named ColGrid, with an
 * ImportFormatSetupController expected as DataContext. The Add and Delete buttons and the add and
 * delete keys in the grid all lead to ColumnAdd and ColumnDelete. Each runs the controller's
 * command only when the data context is that controller and CanExecute allows it. SelectedColumn
 * reads the grid's active item and, when set, makes an item both selected and active.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Vitesse.UI.Controllers;
using System.Windows.Input;

namespace Vitesse.UI
{
    public partial class ImportFormatSetup : UserControl
    {
        //==========================================================================
        public ImportFormatSetup()
        //==========================================================================
        {
            InitializeComponent();
        }

        //==========================================================================
        public object SelectedColumn
        //==========================================================================
        {
            get
            {
                return ColGrid.ActiveDataItem;
            }

            set
            {
                // Setting both keeps the highlighted row and the keyboard-active row on the same
                // item, because the getter reads only the active one.
                ColGrid.SelectedDataItem = value;
                ColGrid.ActiveDataItem = value;
            }
        }

        //--------------------------------------------------------------------------
        private void ColumnAdd()
        //--------------------------------------------------------------------------
        {
            ImportFormatSetupController controller = DataContext as ImportFormatSetupController;
            // With any other data context, including none, the add request is silently ignored.
            if (controller != null)
            {
                if (controller.AddCommand.CanExecute(null))
                    controller.AddCommand.Execute(null);
            }
        }

        //--------------------------------------------------------------------------
        private void ColumnDelete()
        //--------------------------------------------------------------------------
        {
            ImportFormatSetupController controller = DataContext as ImportFormatSetupController;
            // CanExecute and Execute both receive the currently active item, so a null active item
            // is passed to the command unchanged.
            if (controller != null && controller.DeleteCommand.CanExecute(SelectedColumn))
            {
                controller.DeleteCommand.Execute(SelectedColumn);
            }
        }

        //--------------------------------------------------------------------------
        private void ColGrid_KeyDown(object sender, KeyEventArgs e)
        //--------------------------------------------------------------------------
        {
            if (KeyActions.IsAdd(e.Key))
            {
                // Marking the key handled stops its routing, so the grid's own handling of that
                // key does not also run.
                e.Handled = true;
                ColumnAdd();
            }
            else if (KeyActions.IsDelete(e.Key))
            {
                e.Handled = true;
                ColumnDelete();
            }
        }

        //--------------------------------------------------------------------------
        private void Add_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            ColumnAdd();
        }

        //--------------------------------------------------------------------------
        private void Del_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            ColumnDelete();
        }
    }
}
