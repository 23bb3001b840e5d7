using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.Data.Tracks;

namespace Vitesse.UI.VModels
{
	/// <summary>
	/// Location-sorted snapshot of the TrackList that follows its changes. With includeOther it
	/// starts with an "Other" entry of Id 0, for a track that is not in the list.
	/// </summary>
	class TrackListView : IEnumerable<TrackListEntry>, INotifyCollectionChanged
	{
		private List<TrackListEntry> view = new List<TrackListEntry>();
		private bool includeOther;

		public TrackListEntry OtherTrack { get; private set; } = new TrackListEntry(0, "Other");

		public TrackListView(bool includeOther)
		{
			this.includeOther = includeOther;
			// The view subscribes to the list and never unsubscribes, so the list keeps it alive.
			TrackList.GetInstance().CollectionChanged += List_CollectionChanged;
			BuildView();
		}

		private void BuildView()
		{
			view.Clear();
			if (includeOther)
				view.Add(OtherTrack);
			// The track list enumerates in location order.
			view.AddRange(TrackList.GetInstance());
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// The entry of the given id in this view, or null when the view has none.
		/// </summary>
		public TrackListEntry this[ushort id]
		{
			get { return view.FirstOrDefault(t => t.Id == id); }
		}

		// Every change rebuilds the view, so added and renamed tracks keep their place by location.
		private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			BuildView();
		}

		public IEnumerator<TrackListEntry> GetEnumerator()
		{
			return view.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return view.GetEnumerator();
		}

		// INotifyCollectionChanged
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
				CollectionChanged(this, e);
		}
	}
}
