/*
 * Holds a competition's race groups keyed by Id and hands out Ids for new groups. IdAlloc keeps a
 * free, non-zero requested Id and moves nextId past it; otherwise it scans upward from nextId for
 * the first unused key. Removing or clearing groups first detaches their races, so no race keeps
 * pointing at a dropped group. Collection events report positions in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.Competition.Races;
using Vitesse.Data;
using Vitesse.Lib;
using Vitesse.Server;

namespace Vitesse.Competition.Races
{
	class RaceGroups : System.Collections.Generic.IEnumerable<RaceGroup>, System.Collections.Specialized.INotifyCollectionChanged
	{
		private Dictionary<ushort, RaceGroup> groups;
		public Competition Competition { get; private set; }
		private ushort nextId = 1;


		public RaceGroups(Competition competition)
		{
			Competition = competition;
			groups = new Dictionary<ushort, RaceGroup>();

		}


		/// <summary>
		/// Returns null instead of throwing for an unknown Id.
		/// </summary>
		public RaceGroup this[ushort id]
		{
			get
			{
				if (groups.ContainsKey(id))
				{
					return groups[id];
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// Each example starts with nextId 1 and groups 1 and 2 present. Requesting 0 or 2 scans
		/// past 1 and 2, returns 3 and sets nextId to 4. Requesting 7 returns 7 and sets nextId to
		/// 8. The Id is not reserved in the dictionary, so requesting the same free Id twice
		/// returns it twice.
		/// </summary>
		public ushort IdAlloc(ushort requested = 0)
		{
			ushort id;
			if (requested == 0 || groups.ContainsKey(requested))
			{
				id = NextAvailableId();
			}
			else
			{
				id = requested;
				if (nextId <= requested)
				{
					nextId = (ushort)(id + 1);
				}
			}

			return id;

		}


		private ushort NextAvailableId()
		{
			ushort i = nextId;
			// The empty body is intended: the loop condition alone moves i past occupied keys.
			for (; groups.ContainsKey(i); ++i)
			{
			}

			nextId = (ushort)(i + 1);

			return i;

		}

		public void Add(RaceGroup group)
		{
			// Zero means "allocate one" to IdAlloc, so a group holding it is rejected.
			if (group.Id == 0)
			{
				throw new System.ArgumentOutOfRangeException("race group", "Id is 0");
			}
			// A group whose Id is already present is ignored with no event, even if it is a
			// different object.
			if (!groups.ContainsKey(group.Id))
			{
				groups.Add(group.Id, group);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, group));
			}

		}

		public void Remove(RaceGroup group)
		{
			if (groups.ContainsKey(group.Id))
			{

				// Races are detached before the group leaves the dictionary. The index is read
				// before removal so the event reports the former position.
				RemoveGroupCleanup(group);
				int index = IndexOf(group);
				groups.Remove(group.Id);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, group, index));
			}
		}

		public void Remove(IEnumerable<RaceGroup> groups)
		{
			foreach (var group in groups)
			{
				Remove(group);
			}
		}

		public void Clear()
		{
			foreach (RaceGroup group in groups.Values)
			{
				RemoveGroupCleanup(group);
			}

			groups.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void RemoveGroupCleanup(RaceGroup group)
		{
			group.Races.Clear();
		}

		
		public int Count
		{
			get
			{
				return groups.Count;
			}
		}


		public event NotifyCollectionChangedEventHandler CollectionChanged;
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}


		public IEnumerator<RaceGroup> GetEnumerator()
		{
			return groups.Values.GetEnumerator();
		}

		private System.Collections.IEnumerator GetEnumeratorT()
		{
			return this.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorT();
		}

		private int IndexOf(RaceGroup t)
		{
			// Counts the groups enumerated before t. For a group that is not present it returns
			// Count.
			return this.TakeWhile(x => x != t).Count();
		}
	}
}
