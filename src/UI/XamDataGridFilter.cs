using Infragistics.Windows.DataPresenter;

namespace Vitesse.UI
{
    /// <summary>
    /// A filter over a grid; ImportSourceSelectorController.BindFilter hands it the grid.
    /// </summary>
    class XamDataGridFilter
    {
        public XamDataGrid DataGrid { get; set; }
    }
}
