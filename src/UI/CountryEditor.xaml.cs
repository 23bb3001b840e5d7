/*
 * A window defined entirely in its markup; its constructor does nothing beyond loading that
 * markup.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class CountryEditor : Window
    {
        //==========================================================================
        public CountryEditor()
        //==========================================================================
        {
            InitializeComponent();
        }
    }
}
