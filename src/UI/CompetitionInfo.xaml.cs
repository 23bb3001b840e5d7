/*
 * Code-behind for CompetitionInfo: besides loading its XAML, it exposes the track selector's items
 * provider as a typed property.
 */
using System.Windows.Controls;
using Vitesse.UI.VModels;

namespace Vitesse.UI
{
    public partial class CompetitionInfo : UserControl
    {
        //--------------------------------------------------------------------------
        public CompetitionInfo()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }

        //--------------------------------------------------------------------------
        public ItemsProviderSource TrackItemsSource
        //--------------------------------------------------------------------------
        {
            // The tracks offered by the track selector; the controller sets it.
            get { return (ItemsProviderSource)TrackSelector.ItemsProvider; }
            // The getter casts back to ItemsProviderSource, so a provider of another type set
            // straight on TrackSelector makes the getter throw.
            set { TrackSelector.ItemsProvider = value; }
        }
    }
}
