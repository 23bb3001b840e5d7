/*
 * Defines string constants used as keys for drag-and-drop payloads of participants, race
 * participants, races, imported matches and teams.
 */
namespace Vitesse.UI
{
    internal class DragData
    {
        public const string dataKey_Participants = "vitesseParticipants";

        public const string dataKey_RaceParticipant = "vitesseRaceParticipant";
        public const string dataKey_RaceParticipants = "vitesseRaceParticipants";
        public const string dataKey_Races = "vitesseRace";

        public const string dataKey_ImportedMatch = "vitesseImportedMatch";
        public const string dataKey_Team = "vitesseTeam";
    }
}
