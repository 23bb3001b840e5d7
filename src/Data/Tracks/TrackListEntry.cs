/*
 * Holds one track's fixed id and changeable location, and raises PropertyChanged when the location
 * takes a new value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Data.Tracks
{
	internal class TrackListEntry : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		
		public UInt16 Id { get; private set; }
		string location = "";

		public TrackListEntry( UInt16 id, string location )
		{
			Id = id;
			Location = location;
		}

		public string Location
		{
			get { return location; }
			// SetField skips the event when the text is equal, so setting the same location twice
			// notifies only once.
			set { SetField(ref location, value, "Location" ); }
		}

		protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
		protected bool SetField<T>( ref T field, T value, [CallerMemberName] string propertyName = null )
		{
			if ( EqualityComparer<T>.Default.Equals( field, value ) )
				return false;

			field = value;
			OnPropertyChanged( propertyName );
			return true;
		}
	}
}
