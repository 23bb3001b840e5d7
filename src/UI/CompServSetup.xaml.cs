/*
 * A dialog showing clients in a data grid named ClientGrid. SelectedClients collects the bound
 * data items behind the selected rows, and OK only closes the window without setting a dialog
 * result.
 */
using System.Collections.Generic;
using System.Windows;

namespace Vitesse.UI
{
    public partial class CompServSetup : Window
    {
        //--------------------------------------------------------------------------
        public CompServSetup()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }

        //--------------------------------------------------------------------------
        public List<object> SelectedClients
        //--------------------------------------------------------------------------
        {
            get
            {
                // A new list is built on every read, so the caller gets a snapshot of the
                // selection, which is empty when no row is selected.
                List<object> selectedClients = new List<object>();

                foreach (Infragistics.Windows.DataPresenter.Record record in ClientGrid.SelectedItems.Records)
                {
                    Infragistics.Windows.DataPresenter.DataRecord dataRecord = record as Infragistics.Windows.DataPresenter.DataRecord;
                    // Selected records that are not DataRecord instances carry no bound item and
                    // are skipped.
                    if (dataRecord != null)
                        selectedClients.Add(dataRecord.DataItem);
                }

                return selectedClients;
            }
        }

        //--------------------------------------------------------------------------
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            Close();
        }
    }
}
