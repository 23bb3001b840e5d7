/*
 * Connects a race to the generic numbered import base. The participant source is chosen from the
 * race type: Ladies and Men races get a gender-filtered view of the competition's participants,
 * and any other type gets the full list. Both SourceList and SourceListNum hand out that source.
 * ImportSkater adds each imported participant to the race. SourceFilter reports the same
 * type-based choice. PairsConfig is a separate holder for one invert option.
 */
using Newtonsoft.Json;
using System;

using Microsoft.Win32;

using Vitesse.Lib;
using Vitesse.Data;
using Vitesse.Server;
using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races
{
    class ImportedRaceParticipants : ImportedMatchesNum<Participant>
    {
        public Race Race { get; private set; }

        public IParticipantsCollection Source { get; private set; }
        public ImportedRaceParticipants(Race race): base (true, ImportedAgeType.AgeClass , false, false, ImportFormats.GetInstance().RacesFormat)
        {
            this.Race = race;

            // The source is fixed here from the type at construction. SourceFilter, in contrast,
            // reads Race.Type each time it is asked.
            switch (race.Type)
            {
                case Race.RaceType.Ladies:
                    Source = new ParticipantsView(Race.Competition.Participants, male:false);
                    break;
                case Race.RaceType.Men:
                    Source = new ParticipantsView(Race.Competition.Participants, male: true);
                    break;
                default:
                    Source = race.Competition.Participants;
                    break;
            }

        }

        protected override Data.Skaters.ISkaterMatchList<Participant> SourceList
        {
            get
            {
                return Source;
            }
        }

        protected override ISkaterMatchListNum<Participant> SourceListNum
        {
            get
            {
                return Source;
            }
        }


		/// <summary>
		/// The club argument is not used. RaceParticipants.Add returns the existing entry for a
		/// participant Id already in the race, so importing the same skater again adds no second
		/// entry.
		/// </summary>
		protected override void ImportSkater(Participant skater, string club)
		{
            Race.Participants.Add(skater);
        }




        /// <summary>
        /// Mirrors the constructor's source choice: Ladies maps to the Ladies filter, Men to the
        /// Men filter, and Mixed to All.
        /// </summary>
        public override SourceFilterType SourceFilter
        {
            get
            {
                switch (Race.Type)
                {
                    case Race.RaceType.Ladies:
                        return SourceFilterType.Ladies;
                    case Race.RaceType.Men:
                        return SourceFilterType.Men;
                    default:
                        return SourceFilterType.All;
                }

            }

            set
            {
            }
        }

    }

    /// <summary>
    /// Carries a single Invert option, which defaults to false when not given.
    /// </summary>
    public class PairsConfig
    {
        public bool Invert { get; set; }

        public PairsConfig(bool invert = false)
        {
            this.Invert = invert;
        }

    }

}
