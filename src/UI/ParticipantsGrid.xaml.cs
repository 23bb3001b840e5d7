/*
 * Hosts the participants grid and exposes an IsMale flag as a dependency property so markup can
 * bind it. After a tab or shift-tab command has run, if the newly active cell belongs to a field
 * whose AllowEdit is false, the same command is issued again, moving one more cell in that
 * direction so keyboard entry passes over read-only columns.
 */
namespace Vitesse.UI
{
    using System.Windows;
    using System.Windows.Controls;

    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.DataPresenter.Events;
    using Infragistics.Windows.Editors;

    using Microsoft.Win32;

    using Vitesse.UI.Controllers;

    public partial class ParticipantsGrid : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value starts as false.
        /// </summary>
        public static readonly DependencyProperty IsMaleProperty = DependencyProperty.Register(
            "IsMale", 
            typeof(bool), 
            typeof(ParticipantsGrid));

        public ParticipantsGrid()
        {
            this.InitializeComponent();
        }

        public bool IsMale
        {
            get
            {
                return (bool)this.GetValue(IsMaleProperty);
            }

            set
            {
                this.SetValue(IsMaleProperty, value);
            }
        }

        private void Grid_ExecutedCommand(object sender, Infragistics.Windows.Controls.Events.ExecutedCommandEventArgs e)
        {
            var grid = (XamDataGrid)sender;
            if (e.Command == DataPresenterCommands.CellNextByTab && grid.ActiveCell.Field.Settings.AllowEdit == false)
            {
                grid.ExecuteCommand(DataPresenterCommands.CellNextByTab);
            }
            else if (e.Command == DataPresenterCommands.CellPreviousByTab && grid.ActiveCell.Field.Settings.AllowEdit == false)
            {
                grid.ExecuteCommand(DataPresenterCommands.CellPreviousByTab);
            }
        }
    }
}
