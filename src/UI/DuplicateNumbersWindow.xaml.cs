using Infragistics.Windows.DataPresenter;
using System.Windows;
using Vitesse.Competitions;
using Vitesse.Models;
using Vitesse.Parsers;
using Vitesse.Skating.Domain;
using Vitesse.Skating.Domain.Reports;

namespace Vitesse.UI
{
    public partial class DuplicateNumbersWindow : Window
    {
        //----------------------------------------------------------------------
        public DuplicateNumbersWindow()
        //----------------------------------------------------------------------
        {
            // Only the XAML grid is created here; this class assigns no data source.
            InitializeComponent();
        }
    }
}
