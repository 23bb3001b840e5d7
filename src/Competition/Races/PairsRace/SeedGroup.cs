/*
 * A set of skaters used for seeding. It has a zero-based Index and records which auto-creation
 * method produced it. Property changes go through SetField, which raises PropertyChanged. Any
 * change to the skater list clears AutoCreated, so a group edited by hand no longer counts as
 * auto-created.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Skaters;
using static Vitesse.Competition.Races.PairsRace.SeedGroupsAutoConfig;

namespace Vitesse.Competition.Races.PairsRace
{
    class SeedGroup : INotifyPropertyChanged
    {
        #region Constants

        public const int NoIndex = -1;

        #endregion

        #region Instance Variables

        int index;
        string name;
        AutoMethod? autoCreated;
        
        #endregion

        #region Constructors

        public SeedGroup(string name = null)
        {
            Index = NoIndex;
            Name = name;
            Skaters = new SeedGroupSkaters(this);
            Skaters.CollectionChanged += Skaters_CollectionChanged;
        }
        #endregion

        #region Properties

        /// <summary>
        /// When no explicit name is set, Name is derived from Index, so an Index change also raises
        /// a change for Name.
        /// </summary>
        public int Index  { get => index; set
            {
                if (SetField(ref index, value) && !IsNameSet)
                    OnPropertyChanged("Name");
            } }

        /// <summary>
        /// Without an explicit name, NoIndex gives "New Group" and Index 0 gives "Group 1". Because
        /// IsNameSet treats an empty string like null, assigning "" brings the derived name back.
        /// </summary>
        public string Name { get => !IsNameSet ? (index == NoIndex ? "New Group" : "Group " + (index + 1)) : name; set => SetField(ref name, value); }
        public AutoMethod? AutoCreated { get => autoCreated; set => SetField(ref autoCreated, value); }

        public bool IsNameSet => !string.IsNullOrEmpty(name);

        public SeedGroupSkaters Skaters { get; private set; }
        #endregion

        #region Events

        private void Skaters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AutoCreated = null;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Assigns and raises PropertyChanged only when the value differs by default equality. It
        /// returns whether it changed, which the Index setter uses.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }
        #endregion
    }
}
