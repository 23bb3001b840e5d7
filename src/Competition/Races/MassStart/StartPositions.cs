/// \file Vitesse.Competition.Races.Lib/MassStart/StartPositions.cs
/// \brief This is the StartPositions class header file.

namespace Vitesse.Competition.Races.MassStart
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;

	/// <summary>
	/// A collection of mass start starting positions.
	/// </summary>
	internal class StartPositions : IHeats<StartPosition>
	{
		/// <summary>
		/// The race the starting positions are part of.
		/// </summary>
		public MassStartRace Race { get; private set; }

		/// <summary>
		/// The starting positions.
		/// </summary>
		private List<StartPosition> racers = new List<StartPosition>();

		/// <summary>
		/// Contructor.
		/// </summary>
		/// <param name="race">Race for which these positions exist.</param>
		public StartPositions(MassStartRace race)
		{
			this.Race = race;
		}

		/// <summary>
		/// The count of the positions defined in a mass start race.
		/// </summary>
		public int Count { get { return racers.Count; } }

		/// <summary>
		/// Access the n'th heat/racer. 1-based.
		/// </summary>
		public StartPosition this[int position]
		{
			get
			{
				if (position > 0 && position <= racers.Count)
				{
					return racers[position - 1];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Renumber all heats in the race starting from a number (1-based). Inclusive range.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="delta"></param>
		private void Renumber(int position, int delta)
		{
			// Position is 1-based and the range runs to the end.
			for (int i = position - 1; i < racers.Count; ++i)
			{
				racers[i].Number += delta;
			}
		}

		/// <summary>
		/// Add heat to end of race.
		/// </summary>
		public StartPosition Add(RaceParticipant skater = null, ushort helmet = 0)
		{
			// New positions take the next 1-based number; helmet 0 derives one from it.
			StartPosition position = new StartPosition(this.Race, racers.Count + 1, helmet);
			position.Racer.Skater = skater;
			racers.Add(position);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, position));
			return position;
		}

		/// <summary>
		/// Insert before the specified heat.
		/// </summary>
		/// <param name="position"></param>
		public StartPosition Insert(int position, RaceParticipant skater = null, ushort helmet = 0)
		{
			// Inserting past the end, or into an empty list, appends.
			if (racers.Count == 0 || position > racers.Count)
			{
				return Add(skater, helmet);
			}

			// Positions below 1 insert at the front.
			if (position < 1)
			{
				position = 1;
			}

			// Existing positions from here on move up before the new one takes this number.
			Renumber(position, 1);
			StartPosition newPosition = new StartPosition(this.Race, position, helmet) ;
			newPosition.Racer.Skater = skater;
			racers.Insert(position - 1, newPosition);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newPosition, position - 1));

			return newPosition;
		}

		/// <summary>
		/// Remove the racer/heat. Is 1-based.
		/// </summary>
		/// <param name="heat"></param>
		public void Remove(int position)
		{
			if (position >= 1 && position <= racers.Count)
			{
				int index = position - 1;
				StartPosition startPosition = racers[index];
				// Remove any results from the racer
				startPosition.Racer.ClearResults();
				startPosition.Racer.Skater = null;
				racers.RemoveAt(index);
				Renumber(position, -1);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, startPosition, index));
			}
		}

		/// <summary>
		/// Remove heats/racers in a range (1-based, inclusive).
		/// </summary>
		/// <param name="firstPosition"></param>
		/// <param name="lastPosition"></param>
		public void RemoveRange(int firstPosition, int lastPosition)
		{
			if (firstPosition < 1)
			{
				firstPosition = 1;
			}

			if (lastPosition > racers.Count)
			{
				lastPosition = racers.Count;
			}

			// Removes from the end backwards so the numbers still to remove do not shift.
			for (int i = lastPosition; i >= firstPosition; --i)
			{
				Remove(i);
			}
		}

		/// <summary>
		///  Return heats.
		/// </summary>
		public IEnumerable<Heat> Heats { get { return racers; } }

		/// <summary>
		/// Clear all heats and racers.
		/// </summary>
		public void Clear()
		{
			foreach (StartPosition p in racers)
				p.Clear();
			racers.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Remove all starting positions that do not have a participant/helmet.
		/// </summary>
		public void ClearEmpty()
		{
			// Walks backwards so removals do not shift positions not yet checked.
			for (int i = racers.Count; i > 0; --i)
				if (racers[i - 1].IsEmpty)
					Remove(i);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}

		public IEnumerator<StartPosition> GetEnumerator()
		{
			return this.racers.GetEnumerator();
		}

		System.Collections.IEnumerator GetEnumeratorT()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumeratorT();
		}
	}
}
