using System;
using System.Windows.Controls;
using Vitesse.Competition;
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
            SourceList.ItemsSource = Enum.GetValues(typeof(SeedTimesConfig.TimeSource));
        }

        //--------------------------------------------------------------------------
        public ItemsProviderSource TrackItemsSource
        //--------------------------------------------------------------------------
        {
            // The tracks offered by the track selector; the controller sets it.
            get { return (ItemsProviderSource)TrackSelector.ItemsProvider; }
            set { TrackSelector.ItemsProvider = value; }
        }
    }
}
