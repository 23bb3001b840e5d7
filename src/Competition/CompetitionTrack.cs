/*
 * Describes the track a competition is held on: an id, location and venue text, and a set of track
 * records. It can be built from a bare id or from a track list entry; with an entry, the entry's
 * location is used unless one is given. Location and venue have invalid characters replaced on
 * every set. Assigning new records clears those outside the Ladies and Men categories. Changes
 * raise PropertyChanged through SetField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Data.Tracks;
using Vitesse.Data.Records;
using Vitesse.Lib;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Vitesse.Competition
{
    class CompetitionTrack : INotifyPropertyChanged
    {
        /// <summary>
        /// Id used for a track that has no track list entry.
        /// </summary>
        public const ushort NewTrackId = 0;

        private string location;
        private string venue;
        private Records trs;

        public ushort Id { get; private set; }
        public CompetitionTrack(ushort id = NewTrackId, string location = null, string venue = null, Records trs = null)
        {
            Init(id, location, venue, trs);
        }

        public CompetitionTrack(TrackListEntry track, string location = null, string venue = null, Records trs = null)
        {
            // An explicit location takes precedence over the one stored in the track list entry.
            if (location == null)
                location = track.Location;

            Init(track.Id, location: location, venue: venue, trs: trs);
        }
        private void Init(ushort id, string location, string venue, Records trs)
        {
            this.Id = id;
            // Nulls become empty strings. A missing record set is replaced by a new one limited to
            // the Ladies and Men categories.
            this.Location = location != null ? location : "";
            this.Venue = venue != null ? venue : "";
            this.TRs = trs != null ? trs : new Records(recordCategories);
        }
        public string Location
        {
            get { return location; }
            set
            {
                SetField(ref location, StringValidation.ReplaceInvalidChars(value, insertSpaces: true));
            }
        }
        public string Venue
        {
            get { return venue; }
            set
            {
                SetField(ref venue, StringValidation.ReplaceInvalidChars(value, insertSpaces: true));
            }
        }

        public Records TRs
        {
            get { return trs; }
            set
            {
                // Only a different record set is scanned. Each record whose category is neither
                // Ladies nor Men is cleared, so the track keeps records for those two categories
                // alone.
                if (SetField(ref trs, value))
                {
                    foreach (var cr in trs)
                    {
                        if (!recordCategories.Contains(cr.Category))
                        {
                            cr.Clear();
                        }
                    }
                }
            }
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

        /// <summary>
        /// Static fields are initialized before any instance constructor runs, so the list is ready
        /// when Init uses it.
        /// </summary>
        static List<Record.RecordCategory> recordCategories = new List<Record.RecordCategory> { Record.RecordCategory.Ladies, Record.RecordCategory.Men };

    }
}
