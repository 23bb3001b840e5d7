/*
 * A user control whose code-behind adds two dependency properties for its XAML: a Header string
 * and a GridBackground brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vitesse.UI
{
    public partial class SeedTimesDistanceSelector : UserControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(SeedTimesDistanceSelector));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Defaults to Brushes.Transparent, which paints nothing until another brush is assigned or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty GridBackgroundProperty =
            DependencyProperty.Register("GridBackground", typeof(Brush), typeof(SeedTimesDistanceSelector), new PropertyMetadata(Brushes.Transparent));
        public Brush GridBackground
        {
            get { return (Brush)GetValue(GridBackgroundProperty); }
            set { SetValue(GridBackgroundProperty, value); }
        }

        public SeedTimesDistanceSelector()
        {
            InitializeComponent();
        }
    }
}
