/*
 * Modal dialog for picking one skater from a grid, reporting the choice to the
 * PotentialSelectionController set as data context. A double-click, or a key that KeyActions
 * treats as select, runs SkaterSelectedCommand with the selected item and closes the window with a
 * true DialogResult. A close key shuts the window without setting DialogResult.
 */
namespace Vitesse.UI
{
    using System.Windows;
    using System.Windows.Input;

    using Vitesse.UI.Controllers;

    public partial class PotentialSelection : Window
    {
        public PotentialSelection()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Yields the data item of the first selected record, or null when nothing is selected or
        /// that record is not a DataRecord.
        /// </summary>
        private object SelectedSkater
        {
            get
            {
                if (this.Grid.SelectedItems.Records.Count > 0)
                {
                    var row = this.Grid.SelectedItems.Records[0] as Infragistics.Windows.DataPresenter.DataRecord;
                    if (row != null)
                    {
                        return row.DataItem;
                    }
                }

                return null;
            }
        }

        private void SkaterSelected()
        {
            var ctrl = this.DataContext as PotentialSelectionController;
            if (ctrl != null)
            {
                var item = this.SelectedSkater;
                if (ctrl.SkaterSelectedCommand.CanExecute(item))
                {
                    ctrl.SkaterSelectedCommand.Execute(item);
                    // The dialog closes only when the command accepts the item, so a refused or
                    // empty selection leaves it open.
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.SkaterSelected();
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyActions.IsSelect(e.Key))
            {
                e.Handled = true;
                this.SkaterSelected();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyActions.IsClose(e.Key))
            {
                e.Handled = true;
                this.Close();
            }
        }
    }
}
