using System.Windows;

namespace Vitesse.UI
{
    /// <summary>
    /// Import dialog for participants and race participants: imported rows on the left, the
    /// skaters to match them to on the right.
    /// </summary>
    public partial class ParticipantImport : Window
    {
        public ParticipantImport()
        {
            InitializeComponent();
        }
    }
}
