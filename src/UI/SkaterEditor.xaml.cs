/*
 * Window code-behind whose constructor only loads the layout and bindings defined in its XAML.
 */
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System.Windows;
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class SkaterEditor : Window
    {

        public SkaterEditor()
        {
            InitializeComponent();
        }
    }
}
