/*
 * Code-behind for UpdateWindow; its constructor only loads the XAML, with no other logic.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class UpdateWindow : Window
    {
        //--------------------------------------------------------------------------
        public UpdateWindow()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
