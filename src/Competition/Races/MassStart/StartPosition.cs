/// \file Vitesse.Competition.Races.Lib/MassStart/StartPosition.cs
/// \brief This is the StartPosition class header file.

namespace Vitesse.Competition.Races.MassStart
{
	using System;

	/// <summary>
	/// One start position is a heat with exactly one racer.
	/// </summary>
	internal class StartPosition : Heat
	{
		/// <summary>
		/// Get the skater in the start position. There is only one skater in the heat.
		/// </summary>
		public MassStartRacer Racer { get; private set; }

		/// <summary>
		/// Allow specification of helmet number. May differ from lane number in mass start.
		/// </summary>
		public StartPosition(MassStartRace race, int number, ushort helmet = 0) :
			base(race, number, Heat.Flags.None)
		{
			// Helmet 0 means none given: derive it from the position; e.g. HelmetFirst 1, number 3
			// gives helmet 3.
			if (helmet == 0)
			{
				helmet = (ushort)(race.HelmetFirst + number - 1);
			}
			Racer = new MassStartRacer(this, 1, helmet);
			this.Racers.Add(Racer);
		}

		/// <summary>
		/// True if the start position does not have a participant.
		/// </summary>
		public bool IsEmpty { get { return Racer.Skater == null; } }
	}
}
