/*
 * Code-behind for TrackFilterWindow; its constructor only loads the XAML, with no other logic.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class TrackFilterWindow : Window
    {
        //--------------------------------------------------------------------------
        public TrackFilterWindow()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
