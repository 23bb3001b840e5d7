/// \file Vitesse.Competition.Races.Lib/MassStart/MassStartRace.cs
/// \brief This is the MassStartRace class header file.

namespace Vitesse.Competition.Races.MassStart
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Security.Permissions;
	using Data;

	internal class MassStartRace : Race
	{
		private RaceDistance seedDistance;
		private ushort helmetFirst;

		/// <summary>
		///  Starting positions (lanes or helmets) and skaters
		/// </summary>
		public StartPositions StartPositions { get; private set; }

		/// <summary>
		///  Method used to draw order.
		/// </summary>
		public MassStartDrawMethod DrawMethod { get; set; }

		/// <summary>
		/// Create a new mass start race.
		/// </summary>
		/// <param name="competition">Competition to add race to.</param>
		/// <param name="distance">Race distance.</param>
		/// <param name="type">Type of race. Should be Senior, Marathon or WorldCup.
		/// Whether or not it is a championship race is determined by the Categories.</param>
		/// <param name="date">Date to run race. If null, it is when the competition starts.</param>
		/// <param name="info">Additional info about the race.</param>
		/// <param name="id">Race identifier. Zero will be replaced with one based upon index.</param>
		/// <param name="group">Group of races it belongs to. Usually determines championship races.</param>
		/// <param name="drawMethod">How should start order be determined? Seed time or random.</param>
		/// <param name="seedDistance">Shorter distance used for seeding.</param>
		/// <param name="helmetFirst">First helmet number.</param>
		public MassStartRace(
			Competition competition, RaceDistance distance, Race.RaceType type,
			DateTime? date = null, string info = "", ushort id = 0, RaceGroup group = null, MassStartDrawMethod drawMethod = MassStartDrawMethod.SeedTime,
			RaceDistance? seedDistance = null, ushort helmetFirst = 1) :
			base(competition, distance, type, date, info, id, group, false)
		{
			this.StartPositions = new StartPositions(this);
			DrawMethod = drawMethod;

			// Without a given seed distance, 1500 m is used.
			if (seedDistance.HasValue)
			{
				this.SeedDistance = seedDistance.Value;
			}
			else
			{
				this.SeedDistance = Vitesse.Data.RaceDistance.Metric1500;
			}

			this.HelmetFirst = helmetFirst;
		}

		/// <summary>
		/// Get/set the first helmet number.
		/// </summary>
		public ushort HelmetFirst
		{
			get
			{
				return this.helmetFirst;
			}
			set
			{
				// Helmets are renumbered only when the value really changes.
				if (this.SetField(ref this.helmetFirst, value, "HelmetFirst"))
				{
					HelmetsRenumber();
				}
			}
		}

		/// <summary>
		/// Renumber helmets.
		/// Called when HelmetsFirst changes.
		/// </summary>
		public void HelmetsRenumber()
		{
			// Helmets follow start order from HelmetFirst; e.g. HelmetFirst 10 with 3 positions
			// gives 10, 11, 12.
			ushort helmet = 0;
			if (this.StartPositions.Count > 0)
			{
				foreach( StartPosition p in StartPositions)
				{
					p.Racer.Helmet = (ushort)(this.HelmetFirst + helmet++);
				}
			}
		}

		/// <summary>
		/// Check to see if helmet number in use.
		/// </summary>
		/// <param name="helmet"></param>
		/// <returns></returns>
		public StartPosition HelmetNumberUsed(ushort helmet)
		{
			// Returns the first position with that helmet, or null when none.
			return (from p in this.StartPositions where p.Racer.Helmet == helmet select p).FirstOrDefault();
		}

		/// <summary>
		/// The shorter distance used to seeding.
		/// </summary>
		public override Vitesse.Data.RaceDistance SeedDistance
		{
			get { return this.seedDistance; }
			set
			{
				if (seedDistance != value)
				{
					RaceDistance oldDistance = this.seedDistance;
					seedDistance = value;
					OnSeedDistanceChanged(oldDistance, value);
					OnPropertyChanged("SeedDistance");
				}
			}
		}

		/// <summary>
		/// CLear all heats and starting positions in the race.
		/// </summary>
		public override void ClearHeats()
		{
			this.StartPositions.Clear();
		}

		/// <summary>
		/// Draw skaters using selected method.
		/// </summary>
		public void AutoDraw()
		{
			this.StartPositions.Clear();

			switch (DrawMethod)
			{
				case MassStartDrawMethod.SeedTime:
					DrawOrdered();
					break;
				case MassStartDrawMethod.Random:
					DrawRandom();
					break;
			}
		}

		/// <summary>
		/// Draw skaters based upon seed time ordered ascending.
		/// </summary>
		private void DrawOrdered()
		{
			if (Participants.Count > 0)
			{
				var skatersOrdered = from s in Participants
											 orderby s.SeedTime ascending
											 select s;

				// Groups skaters by seed time, fastest first, so each time group is drawn in turn.
				var skaterGroups = new SortedDictionary<Time, List<RaceParticipant>>();
				foreach(var skater in skatersOrdered)
				{
					if (!skaterGroups.ContainsKey(skater.SeedTime))
					{
						skaterGroups[skater.SeedTime] = new List<RaceParticipant>();
					}
					skaterGroups[skater.SeedTime].Add(skater);
				}

				// add random skaters added to the heats.
				foreach(var seedTimeGroup in skaterGroups)
				{
					// Loops once per skater in the group, drawing a not yet placed one each time.
					for(int i = 0; i < seedTimeGroup.Value.Count; ++i)
					{
						// Skaters with the same seed time are drawn in random order.
						this.StartPositions.Add(DrawSkater(seedTimeGroup.Value));
					}
				}
			}
		}

		/// <summary>
		/// Draw skaters in random order.
		/// </summary>
		private void DrawRandom()
		{
			if (Participants.Count > 0)
			{
				var skaters = (from s in this.Participants
							   select s).ToList();

				// Add a skater to each heat, from an empty collection.
				int count = skaters.Count;
				while (count > 0)
				{
					var skater = DrawSkater(skaters);
					--count;
					this.StartPositions.Add(skater);
				}
			}
		}

		/// <summary>
		/// Draw skater from list.
		/// </summary>
		/// <param name="skaters"></param>
		/// <returns></returns>
		private RaceParticipant DrawSkater(List<RaceParticipant> skaters)
		{
			RaceParticipant skater;
			do
			{
				// Repeats until it finds a skater with no Racer yet, so a skater is placed only
				// once; the list must hold at least one unplaced skater or this never ends.
				skater = skaters[Rand.Next(0, skaters.Count)];
			} while (skater.Racer != null);

			return skater;
		}
	}
}
