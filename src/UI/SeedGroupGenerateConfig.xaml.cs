/*
 * A user control holding the settings for automatic seed group generation: a
 * SeedGroupsAutoConfig.AutoMethod plus a group size and a group count, each exposed as a
 * dependency property. All three bind two-way by default, so bindings written in XAML push user
 * edits back to their source without an explicit Mode.
 */
using Vitesse.Competition.Races.PairsRace;
using System.Windows;
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class SeedGroupGenerateConfig : UserControl
    {
        public static readonly DependencyProperty MethodProperty =
        DependencyProperty.Register("Method", typeof(SeedGroupsAutoConfig.AutoMethod), typeof(SeedGroupGenerateConfig), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
        public SeedGroupsAutoConfig.AutoMethod Method
        {
            get { return (SeedGroupsAutoConfig.AutoMethod)GetValue(MethodProperty); }
            set { SetValue(MethodProperty, value); }
        }

        /// <summary>
        /// The byte type limits the size to 0–255, and with no default given in the metadata the
        /// initial value is 0.
        /// </summary>
        public static readonly DependencyProperty GroupSizeProperty =
            DependencyProperty.Register("GroupSize", typeof(byte), typeof(SeedGroupGenerateConfig), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
        public byte GroupSize
        {
            get { return (byte)GetValue(GroupSizeProperty); }
            set { SetValue(GroupSizeProperty, value); }
        }

        /// <summary>
        /// Same range and zero default as GroupSize; how the two are used together depends on
        /// Method.
        /// </summary>
        public static readonly DependencyProperty GroupCountProperty =
            DependencyProperty.Register("GroupCount", typeof(byte), typeof(SeedGroupGenerateConfig), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
        public byte GroupCount
        {
            get { return (byte)GetValue(GroupCountProperty); }
            set { SetValue(GroupCountProperty, value); }
        }

        public SeedGroupGenerateConfig()
        {
            InitializeComponent();
        }
    }
}
