/*
 * Keeps a group's race list and each race's Group back-reference in step. Add first takes a race
 * out of any other group. Remove acts only on races of this group. Clear detaches every race. Each
 * change raises a collection notification and reports the affected races to the CompServer
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Vitesse.Competition.Races;
using Vitesse.Data;
using Vitesse.Lib;
using Vitesse.Server;

namespace Vitesse.Competition.Races
{
	class RaceGroupRaces : System.Collections.Generic.IEnumerable<Race>, System.Collections.Specialized.INotifyCollectionChanged
	{
		private List<Race> races;

		RaceGroup Group { get; set; }

		public RaceGroupRaces(RaceGroup group)
		{
			this.Group = group;
			races = new List<Race>();
		}


		public void Add(Race race)
		{
			// A race already in this group is left alone, so adding it twice does nothing. A race
			// in another group is removed there first, so through this class a race sits in one
			// group at a time.
			if(race.Group != null)
			{
				if(race.Group != Group)
				{
					race.Group.Races.Remove(race);
				}
				else
				{
					return;
				}
			}
			races.Add(race);
			// Assigning race.Group after the insert moves the race's name subscription to this
			// group.
			race.Group = Group;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, race));
			CompServer.GetInstance().RaceUpdated(race);

		}

		public void Add(IEnumerable<Race> races)
		{
			foreach (Race race in races)
			{
				Add(race);
			}
		}

		public void Remove(Race race)
		{
			// Races whose Group is not this one are ignored, including races that were never
			// added.
			if (race.Group == Group)
			{
				// The index is read before removal because the Remove event must report the former
				// position.
				int index = races.IndexOf(race);
				races.Remove(race);
				race.Group = null;
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, race, index));
				CompServer.GetInstance().RaceUpdated(race);

			}

		}


		public void Remove(IEnumerable<Race> races)
		{
			foreach (var race in races)
			{
				Remove(race);
			}
		}


		public void Clear()
		{
			// Back-references are cleared and the update call receives the list while it still
			// holds the races. Only one Reset event follows, not one event per race.
			foreach (Race race in races)
			{
				race.Group = null;
			}
			CompServer.GetInstance().RaceUpdated(races);
			races.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public int Count
		{
			get
			{
				return races.Count;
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


		public IEnumerator<Race> GetEnumerator()
		{
			return races.GetEnumerator();
		}

		private System.Collections.IEnumerator GetEnumeratorT()
		{
			return this.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorT();
		}

		private int IndexOf(Race t)
		{
			return races.IndexOf(t);
		}
	}
}
