/*
 * A user control whose Distance value is a dependency property, so XAML can bind to it and have
 * changes flow back.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;

namespace Vitesse.UI
{
    public partial class MassStartDistanceSelector : UserControl
    {
        #region properties

        public ushort Distance
        {
            get { return (ushort)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }
        /// <summary>
        /// BindsTwoWayByDefault makes a binding written without a Mode send edits back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register(
                "Distance",
                typeof(ushort),
                typeof(MassStartDistanceSelector),
                new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        #endregion

        public MassStartDistanceSelector()
        {
            InitializeComponent();
        }
    }
}
