using System.ComponentModel;
using System.Windows;

namespace Vitesse.UI
{
    /// <summary>
    /// Interaction logic for MassStartSetup.xaml
    /// </summary>
    public partial class MassStartSetup : Window
    {
        /// <summary>
        /// Cancel rolls back to the backup taken of an existing race; a new race has none, so
        /// Cancel is offered only for an existing one.
        /// </summary>
        public MassStartSetup(bool existingRace)
        {
            InitializeComponent();
            ButtonCancel.IsEnabled = existingRace;
        }

        public void ShowParticipants()
        {
            Tabs.SelectedItem = TabParticipants;
        }

        public void ShowDraw()
        {
            Tabs.SelectedItem = TabDraw;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Participants.SaveGridWidths();
            Draw.SaveGridWidths();
        }
    }
}
