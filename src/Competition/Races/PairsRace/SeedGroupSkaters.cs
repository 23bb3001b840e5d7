/// \file Vitesse.Competition.Races.Lib/PairsRace/SeedGroupSkaters.cs
/// \brief This class holds all of the pairs skaters in a group.

namespace Vitesse.Competition.Races.PairsRace
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;

	/// <summary>
	/// Skaters of one seed group; each skater's GroupNumber is its 1-based place here and its Group
	/// points back.
	/// </summary>
	internal class SeedGroupSkaters : IEnumerable<PairsRaceParticipant>, INotifyCollectionChanged
	{
		private List<PairsRaceParticipant> skaters;

		private SeedGroup Group { get; set; }
		public const uint NoNumber = 0;

		public SeedGroupSkaters(SeedGroup group)
		{
			this.Group = group;
			this.skaters = new List<PairsRaceParticipant>();
		}

		/// <summary>
		/// Add a skater to the seed group. Adds it to the end of the list.
		/// </summary>
		/// <param name="skater"></param>
		public void Add(PairsRaceParticipant skater)
		{
			// A skater belongs to at most one group: it is taken out of its old group, and adding
			// it again to the same group does nothing.
			if (skater.Group != null)
			{
				if(skater.Group != this.Group)
				{
					skater.Group.Skaters.Remove(skater);
				}
				else
				{
					return;
				}
			}
			this.skaters.Add(skater);
			skater.Group = Group;
			// Runs after the list add, so the number equals the new count, i.e. the 1-based
			// position.
			SkaterNumberAssign(skater);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, skater));
		}

		/// <summary>
		/// Add a collection of skaters to the seed group.
		/// </summary>
		/// <param name="skaters"></param>
		public void Add(IEnumerable<PairsRaceParticipant> skaters)
		{
			foreach(PairsRaceParticipant skater in skaters)
			{
				Add(skater);
			}
		}

		/// <summary>
		/// Remove the skater from the seed group.
		/// </summary>
		/// <param name="skater"></param>
		public void Remove(PairsRaceParticipant skater)
		{
			if (skater.Group == this.Group)
			{
				// Index is read before removal for the Remove event.
				int index = this.skaters.IndexOf(skater);
				this.skaters.Remove(skater);
				skater.Group = null;
				// Called after the list removal; skaters after the removed one move down by one.
				SkaterNumberDeassign(skater);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, skater, index));
			}
		}

		/// <summary>
		/// Remove the collectin of skaters from the seed group.
		/// </summary>
		/// <param name="skaters"></param>
		public void Remove(IEnumerable<PairsRaceParticipant> skaters)
		{
			foreach(PairsRaceParticipant skater in skaters)
			{
				Remove(skater);
			}
		}

		/// <summary>
		/// Remove all skaters.
		/// </summary>
		public void Clear()
		{
			// Clear resets numbers one by one without shifting the others, as all are leaving.
			foreach (PairsRaceParticipant skater in skaters)
			{
				skater.Group = null;
				SkaterNumberDeassign(skater);
			}
			this.skaters.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Get a skater by group number 1-n.
		/// </summary>
		/// <param name="groupNumber"></param>
		/// <returns></returns>
		public PairsRaceParticipant this[uint groupNumber]
		{ get { return skaters[(int)groupNumber - 1]; } }

		/// <summary>
		/// Get the count of skaters in the seed group.
		/// </summary>
		public int	Count { get { return this.skaters.Count; } }

		private	void SkaterNumberAssign(PairsRaceParticipant skater)
		{
			// Numbers are 1-based; 0 (NoNumber) means not in a group.
			skater.GroupNumber = (uint)this.skaters.Count;
		}

		private void SkaterNumberDeassign(PairsRaceParticipant skater)
		{
			foreach (PairsRaceParticipant i in this.skaters)
			{
				if (i.GroupNumber > skater.GroupNumber)
				{
					--i.GroupNumber;
				}
			}

			skater.GroupNumber = NoNumber;
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}

		public IEnumerator<PairsRaceParticipant> GetEnumerator()
		{
			return this.skaters.GetEnumerator();
		}

		System.Collections.IEnumerator GetEnumeratorT()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumeratorT();
		}

		private int IndexOf(PairsRaceParticipant t)
		{
			return skaters.IndexOf(t);
		}
	}
}
