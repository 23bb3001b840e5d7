/*
 * Describes which tracks seed times may come from, either as an explicit set of track list entries
 * or as a set of track types. An action says whether matching tracks are the only ones used or are
 * excluded. The type flags are folded into bits by TypeFilter. A filter can copy another, as
 * SeedTimesConfig does with the preferences. The flag properties raise no events themselves;
 * assigning Changed is how listeners are told the filter was edited.
 */
using System;
using System.Collections.Generic;
using Vitesse.Data.Tracks;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Vitesse.Lib;

namespace Vitesse.Competition.Tracks
{
    class TrackFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// Values start at 1, so a zero FilterAction matches neither member.
        /// </summary>
        public enum FilterAction
        {
            [Description("Exclude")] Exclude = 1,
            [Description("Only")] Only = 2
        }

        public static EnumDescriptions<FilterAction> FilterActionDescriptions = new EnumDescriptions<FilterAction>();

        public FilterAction Action { get; set; } = FilterAction.Only;

        public bool Indoor { get; set; } = true;
        public bool Outdoor { get; set; } = true;
        public bool Covered { get; set; } = true;
        public bool HighAlt { get; set; } = true;
        public bool LowAlt { get; set; } = true;

        /// <summary>
        /// Bit values combined by TypeFilter; each track type has its own bit.
        /// </summary>
        private byte Type_Indoor = (byte)1;
        private byte Type_Covered = (byte)2;
        private byte Type_Outdoor = (byte)4;
        private byte Type_LowAlt = (byte)8;
        private byte Type_HighAlt = (byte)16;


        HashSet<TrackListEntry> tracks_ = new HashSet<TrackListEntry>();

        public TrackFilter( TrackFilter orig = null )
        {
            // A null source leaves every default in place: action Only, every type allowed and no
            // tracks listed.
            this.CopyFrom(orig);
        }

        public void CopyFrom( TrackFilter orig )
        {
            if( orig != null)
            {
                this.Action = orig.Action;
                this.Indoor = orig.Indoor;
                this.Outdoor = orig.Outdoor;
                this.Covered = orig.Covered;
                this.HighAlt = orig.HighAlt;
                this.LowAlt = orig.LowAlt;
                // The track set is rebuilt rather than shared, so later edits to the source's set
                // do not reach this copy.
                this.ReplaceTracks(orig.Tracks);
            }
        }

        public bool HasFilter { get { return this.ListFilterSet || this.TypeFilterSet; } }

        public IEnumerable<TrackListEntry> Tracks { get { return this.tracks_; } }

        public bool ListFilterSet { get { return this.tracks_.Count > 0; } }

        public void ReplaceTracks(IEnumerable<TrackListEntry> tracks)
        {
            // Clearing first makes this a replacement, not a merge.
            tracks_.Clear();
            foreach( var t in tracks)
            {
                tracks_.Add(t);
            }
        }

        /// <summary>
        /// The type filter counts as set when any type is switched off. With all five flags on,
        /// every track type is allowed.
        /// </summary>
        public bool TypeFilterSet { get { return !Indoor || !Outdoor || !Covered || !HighAlt || !LowAlt; } }

        public byte TypeFilter
        {
            get
            {
                // For example, Indoor and Outdoor alone give 1 | 4 = 5, and all five flags give
                // 31.
                byte ret = (byte)0;
                if (Indoor)
                    ret |= Type_Indoor;
                if (Covered)
                    ret |= Type_Covered;
                if (Outdoor)
                    ret |= Type_Outdoor;
                if (LowAlt)
                    ret |= Type_LowAlt;
                if (HighAlt)
                    ret |= Type_HighAlt;
                return ret;
            }
        }

        /// <summary>
        /// The getter always returns false. Any assignment, true or false, only raises
        /// PropertyChanged for Changed, which SeedTimesConfig forwards as a TrackFilter change.
        /// </summary>
        public bool Changed
        {
            get { return false; }
            set { OnPropertyChanged(nameof(Changed)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
