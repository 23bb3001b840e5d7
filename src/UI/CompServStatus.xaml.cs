/*
 * A user control whose layout and bindings live wholly in its markup; the code-behind only calls
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class CompServStatus : UserControl
    {
        //--------------------------------------------------------------------------
        public CompServStatus()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
