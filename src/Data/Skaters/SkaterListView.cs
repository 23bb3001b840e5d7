/*
 * Presents a filtered, sorted copy of a SkaterList for binding, optionally limited to one sex, and
 * re-raises changes as its own collection events. Full rebuilds order by Name then Country and
 * drop entries with the unknown id. Incremental Add and Remove events from the list are applied to
 * the copy without re-sorting, while Reset and Move trigger a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Vitesse.Data.Skaters
{
	class SkaterListView : IEnumerable<SkaterListEntry>, INotifyCollectionChanged, ISkaterMatchList<SkaterListEntry>
	{
		protected SkaterList List { get; private set; }
		private List<SkaterListEntry> view;
		private bool? male;

		/// <summary>
		/// Passing false skips the first build, since BuildView calls the virtual GetSkaters, which
		/// would otherwise run before a derived constructor has finished.
		/// </summary>
		public SkaterListView(SkaterList list, bool? male = null, bool buildView = true)
		{
			List = list;
			list.CollectionChanged += List_CollectionChanged;
			this.male = male;
			view = new List<SkaterListEntry>();
			if (buildView)
				BuildView();
		}

		private bool FilterMatch(SkaterListEntry s)
		{
			if (!Male.HasValue)
				return true;
			return s.Male == Male.Value;
		}
		protected void BuildView()
		{
			view.Clear();
			foreach(SkaterListEntry s in GetSkaters())
			{
				if (s.Id != SkaterListEntry.UnknownId)
				{
					view.Add(s);
				}
			}
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		protected virtual IEnumerable<SkaterListEntry> GetSkaters()
		{
			return List.Where(s => FilterMatch(s)).OrderBy(s => s.Name).ThenBy(s => s.Country);
		}

		public bool? Male
		{
			get { return male; }
			set
			{
				if (male != value)
				{
					male = value;
					BuildView();
				}
			}
		}

		// CollectionChanged event handlers
		void CollectionChangedReset()
		{
			BuildView();
		}
		void CollectionChangedAdd(IList newItems)
		{
			foreach(object obj in newItems)
			{
				SkaterListEntry s = obj as SkaterListEntry;
				if (s != null && !view.Contains(s) && FilterMatch(s))
				{
					// New skaters are appended at the end rather than in sorted order until the
					// next rebuild; the Contains check skips items already present.
					view.Add(s);
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, s));
				}
			}
		}
		void CollectionChangedRemove(IList oldItems)
		{
			foreach (object obj in oldItems)
			{
				SkaterListEntry s = obj as SkaterListEntry;
				if (s != null && view.Contains(s))
				{
					// The index is taken before removal because the Remove event reports the
					// item's former position.
					int i = view.IndexOf(s);
					view.Remove(s);
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, s, i));
				}
			}
		}
		void CollectionChangedMove(IList items)
		{
			BuildView();
		}

		private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					CollectionChangedReset();
					break;
				case NotifyCollectionChangedAction.Add:
					CollectionChangedAdd(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					CollectionChangedRemove(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Move:
					CollectionChangedMove(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					// Replace is ignored because the list updates entries in place, so the view
					// already holds the changed object.
					break;
			}
		}

		public IEnumerator<SkaterListEntry> GetEnumerator()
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
