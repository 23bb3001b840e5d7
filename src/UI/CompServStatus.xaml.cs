using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class CompServStatus : UserControl
    {
        //--------------------------------------------------------------------------
        public CompServStatus()
        //--------------------------------------------------------------------------
        {
            // The XAML holds only an empty Grid, so the control shows nothing by itself.
            InitializeComponent();
        }
    }
}
