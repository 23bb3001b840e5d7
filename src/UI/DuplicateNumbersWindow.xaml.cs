/*
 * A window whose grid and layout come entirely from its markup; the code-behind only runs
 * InitializeComponent.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;

namespace Vitesse.UI
{
    public partial class DuplicateNumbersWindow : Window
    {
        //----------------------------------------------------------------------
        public DuplicateNumbersWindow()
        //----------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
