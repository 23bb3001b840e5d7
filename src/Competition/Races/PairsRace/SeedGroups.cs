/// \file Vitesse.Competition.Races.Lib/PairsRace/SeedGroups.cs
/// \brief This class holds all of the seed groups

namespace Vitesse.Competition.Races.PairsRace
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Collections.Specialized;

	internal class SeedGroups : INotifyCollectionChanged, IEnumerable<SeedGroup>
	{
		private List<SeedGroup> groups;

		/// <summary>
		/// Reference back to the race that contains this group.
		/// </summary>
		public PairsRace Race { get; private set; }

		/// <summary>
		/// Holds configuration for auto-creating seed groups.
		/// </summary>
		public SeedGroupsAutoConfig AutoConfig { get; set; }

		public SeedGroups(PairsRace race)
		{
			this.Race = race;
			groups = new List<SeedGroup>();
			AutoConfig = new SeedGroupsAutoConfig(Race.Competition.DefaultSeedGroupsConfig);
		}

		/// <summary>
		/// Add a new seed group to the end of the collection.
		/// </summary>
		/// <param name="group"></param>
		public void Add(SeedGroup group)
		{
			// Index is the group's 0-based position and must match its place in the list.
			group.Index = this.groups.Count;
			this.groups.Add(group);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, group, group.Index));
		}

		/// <summary>
		/// Add collection of new seed groups to the end of the collection.
		/// </summary>
		/// <param name="group"></param>
		public void Add(IEnumerable<SeedGroup> newGroups)
		{
			int index = groups.Count;
			foreach(SeedGroup group in newGroups)
			{
				// Indexes are set before AddRange, so newGroups is enumerated twice and must yield
				// the same items each time.
				group.Index = index++;
			}

			this.groups.AddRange(newGroups);
			// A multi-item add is reported as Reset rather than a single Add event.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Insert a seed group at the specified index.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="index"></param>
		public void Insert(SeedGroup group, int index)
		{
			// An index at or past the end appends instead of inserting.
			if (index >= groups.Count)
			{
				Add(group);
				return;
			}

			group.Index = index;
			this.groups.Insert(index, group);
			// Shifts every group after the new one up by one to keep Index equal to list position.
			this.Renumber(index + 1, 1);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, group, group.Index));
		}

		/// <summary>
		/// Insert collection of seed groups at the specified index.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="index"></param>
		public void Insert(IEnumerable<SeedGroup> newGroups, int index)
		{
			if (index >= groups.Count)
			{
				Add(newGroups);
				return;
			}

			int groupIndex = index;
			foreach(SeedGroup group in newGroups)
			{
				group.Index = groupIndex++;
			}
			this.groups.InsertRange(index, newGroups);
			int count = newGroups.Count();
			// Groups after the inserted block move up by the number inserted.
			Renumber(index + count, count);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Remove the group.
		/// </summary>
		/// <param name="group"></param>
		public void Remove(SeedGroup group)
		{
			this.groups.Remove(group);
			// Renumber runs after removal, starting at the removed group's old index, so followers
			// move down by one.
			Renumber(group.Index, -1);
			// The event still carries the old index; it is reset to -1 only after notifying.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, group, group.Index));
			group.Index = SeedGroup.NoIndex;
			group.Skaters.Clear();
		}

		/// <summary>
		/// Remove collection of groups.
		/// </summary>
		/// <param name="groups"></param>
		public void Remove(IEnumerable<SeedGroup> groups)
		{
			foreach(SeedGroup group in groups)
			{
				Remove(group);
			}
		}

		/// <summary>
		/// Remove specified groups starting at a specified location.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="count"></param>
		public void RemoveRange(int index, int count)
		{
			// An index past the last group removes nothing.
			if (index > groups.Count - 1)
			{
				return;
			}

			// A count running past the end is cut to what remains; e.g. 5 groups, index 3, count
			// 10 removes 2.
			if (index + count > groups.Count)
			{
				count = groups.Count - index;
			}

			// Removed groups are detached and emptied before leaving the list.
			for (int i = index; i < index + count; ++i)
			{
				this.groups[i].Index = SeedGroup.NoIndex;
				this.groups[i].Skaters.Clear();
			}

			this.groups.RemoveRange(index, count);
			if (groups.Count > index)
				Renumber(index, -count);

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Remove all groups.
		/// </summary>
		public void Clear()
		{
			foreach (SeedGroup i in this.groups)
			{
				i.Skaters.Clear();
				i.Index = SeedGroup.NoIndex;
			}
			this.groups.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Renumber all seed groups.
		/// </summary>
		private void Renumber(int start, int delta)
		{
			for (int i = start; i < groups.Count; ++i)
			{
				groups[i].Index += delta;
			}
		}

		/// <summary>
		/// Return the number of seed groups.
		/// </summary>
		public int Count { get { return this.groups.Count; } }

		/// <summary>
		/// Return the total number of skaters in all seed groups.
		/// </summary>
		public int TotalSkatersCount
		{
			get
			{
				int count = 0;
				foreach(SeedGroup g in groups)
				{
					count += g.Skaters.Count;
				}

				return count;
			}
		}

		/// <summary>
		/// Autocreate groups by group size.
		/// This method creates groups of same size, except the last one uses remainder.
		/// Unseeded skaters are put in the group by themselves as the first group.
		/// </summary>
		/// <param name="groupSize"></param>
		private void SizeCreate(int groupSize)
		{
			Random rand = new Random();

			// sort descending by seed time
			List<PairsRaceParticipant> seeded = (from p in this.Race.Participants
												 where p.SeedTime.IsSet
												 orderby p.SeedTime descending, rand.Next() ascending
												 select (PairsRaceParticipant)p).ToList();
			List<PairsRaceParticipant> unseeded = (from p in this.Race.Participants
									              where !p.SeedTime.IsSet
									              orderby p.Participant.RaceNumber
			                                      select (PairsRaceParticipant)p).ToList();
			// Ceiling division; e.g. 10 seeded with size 4 gives 3 groups.
			int groupsCount = (seeded.Count / groupSize) + (seeded.Count % groupSize != 0 ? 1 : 0);

			int groupNumber = 1;
			// Skaters with no seed time form the first group, ordered by race number.
			if (unseeded.Count > 0)
			{
				SeedGroup noSeedGroup = new SeedGroup("Group " + groupNumber.ToString());
				this.Add(noSeedGroup);
				++groupNumber;
				noSeedGroup.Skaters.Add(unseeded);

				noSeedGroup.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Size;
			}

			if (groupsCount > 0)
			{
				int remainder = seeded.Count % groupSize;
				int skaterIndex = 0;
				// The first seeded group takes the remainder, so the short group skates first;
				// e.g. 10 skaters, size 4: groups of 2, 4, 4.
				int skaterIndex2 = (remainder > 0 ? remainder : groupSize) - 1;
				for (int groupIndex = 1; groupIndex <= groupsCount; ++groupIndex)
				{
					SeedGroup group = new SeedGroup("Group " + groupNumber.ToString());
					this.Add(group);
					++groupNumber;
					for (int i = skaterIndex; i <= skaterIndex2; ++i)
					{
						group.Skaters.Add(seeded[i]);
					}

					group.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Size;
					skaterIndex = skaterIndex2 + 1;
					skaterIndex2 += groupSize;
				}
			}
		}

		/// <summary>
		/// Create two groups one with ladies the other with men.
		/// </summary>
		/// <param name="ladiesFirst">True if ladies skate first. False if men skate first.</param>
		private void GenderCreate(bool ladiesFirst = true)
		{
			List<PairsRaceParticipant> ladies = (from p in this.Race.Participants
												 where p.Participant.Male == false // ladies
											     orderby p.SeedTime descending, p.Participant.RaceNumber
												 select (PairsRaceParticipant) p).ToList();
			List<PairsRaceParticipant> men = (from p in this.Race.Participants
											  where p.Participant.Male == true // men
											  orderby p.SeedTime descending, p.Participant.RaceNumber
											  select (PairsRaceParticipant) p).ToList();

			Tuple<string, List<PairsRaceParticipant>> first;
			Tuple<string, List<PairsRaceParticipant>> second;
			if (ladiesFirst)
			{
				first = new Tuple<string, List<PairsRaceParticipant>>("Women", ladies);
				second = new Tuple<string, List<PairsRaceParticipant>>("Men", men);
			}
			else
			{
				first = new Tuple<string, List<PairsRaceParticipant>>("Men", men);
				second = new Tuple<string, List<PairsRaceParticipant>>("Women", ladies);
			}

			if (first.Item2.Count > 0)
			{
				SeedGroup genderGroup = new SeedGroup (first.Item1);
				this.Add(genderGroup);
				genderGroup.Skaters.Add(first.Item2);
				genderGroup.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Gender;
			}

			if (second.Item2.Count > 0)
			{
				SeedGroup group = new SeedGroup (second.Item1);
				this.Add(group);
				group.Skaters.Add(second.Item2);
				group.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Gender;
			}
		}

		/// <summary>
		/// Create one seed group with all skaters.
		/// </summary>
		private void SingleCreate()
		{
			IEnumerable<PairsRaceParticipant> skaters = (from p in this.Race.Participants
												         orderby p.SeedTime descending, p.Participant.RaceNumber
											             select (PairsRaceParticipant) p);

			SeedGroup Group = new SeedGroup("All Skaters");
			this.Add(Group);
			Group.Skaters.Add(skaters);
			Group.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Single;
		}

		//
		//  CountCreate  Given number of sections, create the seed groups
		//
		private void CountCreate(int groupCount)
		{
			const int pairSize = 2;
			int skaterCount = this.Race.Participants.Count;

			/*
			 *  First determine the number of pairs in each seed group
			 */
			if ((skaterCount / pairSize) < groupCount)
			{
				groupCount = this.Race.Participants.Count / pairSize + (skaterCount % pairSize != 0 ? 1 : 0);
			}

			int[] pairSections = new int[groupCount];

			for (int i = 0; i < groupCount; ++i)
			{
				pairSections[i] = 0;
			}

			// First give every group the same whole number of pairs.
			int div = pairSize * groupCount;
			int pCount = div > 0 ? skaterCount / div : 0;

			if (pCount > 0)
			{
				for (int i = 0; i < groupCount; ++i)
				{
					pairSections[i] = pCount * pairSize;
				}
				skaterCount -= pCount*div;
			}

			// Leftovers go to the earliest groups: an odd skater first, then one pair per group;
			// e.g. 11 skaters, 2 groups: 4 each, then +1 and +2, giving 5 and 6.
			if (skaterCount > 0)
			{
				int q = 0;
				int remainder = skaterCount % pairSize;
				if (remainder != 0)
				{
					pairSections[q] += remainder;
					skaterCount -= remainder;
					++q;
				}
				while (skaterCount > 0)
				{
					pairSections[q] += pairSize;
					skaterCount -= pairSize;
					++q;
				}
			}

			/*
			 *  Sorted the skaters according to their seed time (in reverse order).
			 */
			Random Random = new Random();
			// Slowest seed time first; ties broken at random.
			List<PairsRaceParticipant> skaters = (from p in this.Race.Participants
												  orderby p.SeedTime descending, Random.Next() ascending
												  select (PairsRaceParticipant)p).ToList();

			int pIndex = 0;
			foreach(int count in pairSections)
			{
				// Count groups are created without a name.
				SeedGroup Group = new SeedGroup(null);
				this.Add(Group);

				Group.Skaters.Add(skaters.Skip(pIndex).Take(count));
				pIndex += count;

				Group.AutoCreated = SeedGroupsAutoConfig.AutoMethod.Count;
			}
		}

		/// <summary>
		/// Call this method to automatically create seed groups based upon the method.
		/// Warning: This removes any existing skaters in groups/
		/// </summary>
		public void AutoCreate()
		{
			// Clears every group first, detaching all skaters.
			this.Clear();

			switch (AutoConfig.Method)
			{
				case SeedGroupsAutoConfig.AutoMethod.Size:
					SizeCreate(AutoConfig.Size);
					break;
				case SeedGroupsAutoConfig.AutoMethod.Single:
					SingleCreate();
					break;
				case SeedGroupsAutoConfig.AutoMethod.Gender:
					GenderCreate();
					break;
				case SeedGroupsAutoConfig.AutoMethod.Count:
					CountCreate(AutoConfig.GroupCount);
					break;
			}

			OnAutoCreateExecuted();
		}

		public delegate void AutoCreateExecutedHandler();
		public event AutoCreateExecutedHandler AutoCreateExecuted;

		private void OnAutoCreateExecuted()
		{
			if (AutoCreateExecuted != null)
			{
				AutoCreateExecuted();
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

		public IEnumerator<SeedGroup> GetEnumerator()
		{
			return this.groups.GetEnumerator();
		}

		System.Collections.IEnumerator GetEnumeratorT()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumeratorT();
		}

		private int IndexOf(SeedGroup t)
		{
			return groups.IndexOf(t);
		}
	}
}
