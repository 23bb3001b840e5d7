/*
 * A user control whose code-behind adds one bool dependency property, IsMale, for its XAML to bind
 * to; with no metadata it starts as false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class SkaterBestsGrid : UserControl
    {

        public static readonly DependencyProperty IsMaleProperty =
            DependencyProperty.Register("IsMale", typeof(bool), typeof(SkaterBestsGrid));
        public bool IsMale
        {
            get { return (bool)GetValue(IsMaleProperty); }
            set { SetValue(IsMaleProperty, value); }
        }

        public SkaterBestsGrid()
        {
            InitializeComponent();
        }
    }
}
