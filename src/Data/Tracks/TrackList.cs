/*
 * Keeps the single shared list of tracks, keyed by numeric id, each with a location text. It
 * raises collection-change events as entries are added, renamed or removed. Adding an id that
 * already exists updates that entry's location instead. Enumeration yields entries sorted by
 * location. Update requests are built from the list's Info.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Vitesse.Data.Tracks
{
	using Vitesse.SsrcApiAsync;

	internal class TrackList : SsrcListAsync<TrackListEntry>
	{
		Dictionary<ushort, TrackListEntry> tracks;
		private static TrackList instance;

		private TrackList()
		{
			tracks = new Dictionary<ushort, TrackListEntry>();
		}
		public override int Count
		{
			get { return tracks.Count; }
		}

		public override void Clear()
		{
			base.Clear();

			if ( tracks.Count > 0 )
			{
				tracks.Clear();
				// A Reset event is raised only when there were entries to remove.
				OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
			}
		}
		public void Add( ushort id, string location, bool notify = true )
		{
			if ( tracks.ContainsKey( id ) )
			{
				Update( id, location, notify );
			}
			else
			{
				Add( new TrackListEntry( id, location ), notify );
			}
		}
		public override void Add( TrackListEntry track, bool notify = true )
		{
			if ( tracks.ContainsKey( track.Id ) )
			{
				Update( track, notify );
			}
			else
			{
				tracks.Add( track.Id, track );
				if ( notify )
				{
					OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, track ) );
				}
			}
		}
		/// <summary>
		/// A missing id falls back to Add. Add then inserts it, because it checks the key first, so
		/// the two methods do not loop.
		/// </summary>
		public void Update( ushort id, string location, bool notify = true )
		{
			try
			{
				TrackListEntry track = tracks[id];
				track.Location = location;
				if ( notify )
				{
					// The same entry is passed as both the old and the new item, because it is
					// changed in place.
					OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, track, track ) );
				}
			}
			catch ( KeyNotFoundException )
			{
				Add( id, location, notify );
			}
		}
		public void Update( TrackListEntry newData, bool notify = true )
		{
			Update( newData.Id, newData.Location, notify );
		}
		/// <summary>
		/// Removing an unknown id does nothing and raises no event.
		/// </summary>
		public void Remove( ushort id )
		{
			try
			{
				TrackListEntry track = tracks[id];
				tracks.Remove( id );
				OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, track ) );
			}
			catch ( KeyNotFoundException )
			{
				/* Doesn't exist, OK */
			}
		}
		public override void Remove( TrackListEntry track )
		{
			Remove( track.Id );
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public TrackListEntry this[ushort id]
		{
			get
			{
				if ( tracks.ContainsKey( id ) )
				{
					return tracks[id];
				}
				return null;
			}
		}
		protected override ApiListRequest SsrcUpdateRequestAlloc()
		{
			return new TrackListRequest( Info );
		}

		/// <summary>
		/// Created on the first call and shared by every later call.
		/// </summary>
		public static TrackList GetInstance()
		{
			if ( instance == null )
			{
				instance = new TrackList();
			}
			return instance;
		}
		public override IEnumerator<TrackListEntry> GetEnumerator()
		{
			// Sorted by location on each call, so the order follows neither ids nor insertion.
			return tracks.Values.OrderBy( t => t.Location ).GetEnumerator();
		}
	}
}
