/// \file Vitesse.Competition.Races.Lib/MassStart/MassStartRacer.cs
/// \brief This is the MassStartRacer class header file.

namespace Vitesse.Competition.Races.MassStart
{
	/// <summary>
	/// MassStart adds a `Helmet` number to the racer.
	/// </summary>
	internal class MassStartRacer : Racer
	{
		private ushort helmet;

		/// <summary>
		/// A start position holds one racer in lane 1; the helmet is kept apart from the lane.
		/// </summary>
		public MassStartRacer(Heat heat, byte lane, ushort helmet, RaceParticipant skater = null)
			: base(heat, lane, skater)
		{
			this.Helmet = helmet;
		}

		/// <summary>
		/// Allow specification of helmet number. May differ from lane number in mass start.
		/// </summary>
		public ushort Helmet
		{
			get { return helmet; }
			set
			{
				this.SetField(ref helmet, value, "Helmet");
			}
		}
	}
}
