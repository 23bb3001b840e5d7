/*
 * Code-behind for ApiConnection; its constructor only loads the XAML, and the class has no other
 * logic.
 */
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class ApiConnection : UserControl
    {
        //--------------------------------------------------------------------------
        public ApiConnection()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
