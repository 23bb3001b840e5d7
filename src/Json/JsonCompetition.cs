/*
 * Maps a competition between a JSON document and the Competition model, in both directions.
 * FromJson starts from an empty Competition and fills it one section at a time, and the order of
 * those calls carries the dependencies. Race groups and participants must exist before races look
 * them up by id. Inside each race, its participants are read before seed groups, pairs, start
 * positions or teams, because those resolve skaters through the race. ToJson writes the same
 * sections under the same key constants; several empty or unset parts are left out, and the reader
 * accepts each of those keys as absent.
 */
using System;
using System.Text;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace Vitesse.Json
{
  internal class JsonCompetition
  {
    /// <summary>
    /// Each helper writes straight into the shared competition object. The race readers look up
    /// race groups and competition participants by id, so RacesFromJson must run after
    /// RaceGroupsFromJson and ParticipantsFromJson.
    /// </summary>
    public static Competition.Competition FromJson(JObject json)
    {
      Competition.Competition competition = new Competition.Competition();

      // Get overall details of the competition
      DetailsFromJson( json, competition );
      
      // Parse the seeding settings
      SeedingFromJson( json, competition );

      // Parse the pairs configuration
      PairsConfigFromJson( json, competition );

      // Parse the track
      TrackFromJson( json, competition );

      // Collate the country info
      CountriesFromJson( json, competition );

      // Load the list of participants
      ParticipantsFromJson( json, competition );

      // Load the list of race groups
      RaceGroupsFromJson( json, competition );

      // Load the list of races
      RacesFromJson( json, competition );

      // Collate the records info
      WRsFromJson( json, competition );

      return competition;
    }

    private static void DetailsFromJson( JObject json, Competition.Competition competition )
    {
      // The details object is fetched with the required flag set, and the name falls back to an
      // empty string. Both dates are unwrapped with .Value, so a date that comes back null throws
      // InvalidOperationException instead of leaving a default date.
      JObject DetailsJson = JsonParser.GetObject( json, keyJson_details, "competition details", true );

      competition.Name = JsonParser.GetString( DetailsJson, keyJson_name, null, "" );
      competition.StartDate = JsonParser.GetDate( DetailsJson, keyJson_start, "start date" ).Value;
      competition.EndDate = JsonParser.GetDate( DetailsJson, keyJson_end, "end date" ).Value;
    }

    /// <summary>
    /// start and end are reused as the keys of the seeding date range.
    /// </summary>
    private const string keyJson_details        = "details";
    private const string keyJson_start          = "start";
    private const string keyJson_end            = "end";

    /// <summary>
    /// Reads the seeding section into competition.SeedTimesConfig and DefaultSeedGroupsConfig. The
    /// source text is lower-cased before matching, so "PB", "pb" and "Pb" all give TimeSource.PB.
    /// Any text other than pb, sb or daterange raises ParseError.
    /// </summary>
    private static void SeedingFromJson( JObject json, Competition.Competition competition )
    {
      JObject seeding = JsonParser.GetObject( json, keyJson_seeding, "seed times config" );
      
      string sourceFlag = JsonParser.GetString( seeding, keyJson_source, "seed times source", null ).ToLower();
      if (sourceFlag.Equals( valJson_sourceDateRange ))
        competition.SeedTimesConfig.Source = Competition.SeedTimesConfig.TimeSource.DateRange;
      else if (sourceFlag.Equals( valJson_sourcePB ))
        competition.SeedTimesConfig.Source = Competition.SeedTimesConfig.TimeSource.PB;
      else if (sourceFlag.Equals( valJson_sourceSB ))
        competition.SeedTimesConfig.Source = Competition.SeedTimesConfig.TimeSource.SB;
      else
        throw new JsonParser.ParseError( "seeding source not valid" );

      // Seeding dates are read only for the date-range source. For PB or SB, the existing
      // StartDate and EndDate are kept and the keys need not exist.
      if (competition.SeedTimesConfig.Source == Competition.SeedTimesConfig.TimeSource.DateRange)
      {
        competition.SeedTimesConfig.StartDate = JsonParser.GetDate( seeding, keyJson_start, "seeding start date" ).Value;
        competition.SeedTimesConfig.EndDate   = JsonParser.GetDate( seeding, keyJson_end, "seeding end date" ).Value;
      }

      // isu defaults to false when the key is absent.
      competition.SeedTimesConfig.ISU = JsonParser.GetBool( seeding, keyJson_isu, null, false );

      // The track filter is optional. Either way, the competition's existing filter object is
      // filled through CopyFrom rather than replaced, and a missing filter copies from a fresh
      // TrackFilter(null).
      JObject jsonTrackFilter = JsonParser.GetObject( seeding, keyJson_trackFilter, null, false );
      if (jsonTrackFilter != null)
        competition.SeedTimesConfig.TrackFilter.CopyFrom( JsonTrackFilter.FromJson( jsonTrackFilter ) );
      else
        competition.SeedTimesConfig.TrackFilter.CopyFrom( new Competition.Tracks.TrackFilter( null ) );

      // The default seed-group config sits inside seeding under config and is written into
      // competition.DefaultSeedGroupsConfig in place.
      SeedGroupsConfigFromJson( JsonParser.GetObject( seeding, keyJson_config, "seed groups default config" ),
                                competition.DefaultSeedGroupsConfig );
    }

    private const string keyJson_seeding        = "seeding";
    private const string keyJson_source         = "source";
    private const string valJson_sourcePB       = "pb";
    private const string valJson_sourceSB       = "sb";
    private const string valJson_sourceDateRange = "daterange";
    private const string keyJson_config         = "config";
    private const string keyJson_isu            = "isu";
    private const string keyJson_trackFilter    = "trackfilter";

    /// <summary>
    /// Fills an existing SeedGroupsAutoConfig in place; it is used both for the competition default
    /// and for each pairs race's own config. The method text is lower-cased and mapped to Gender,
    /// Single, Size or Count, and anything else raises ParseError. GroupCount falls back to 2, so
    /// {"method":"Count","size":4} gives Method Count, Size 4 and GroupCount 2.
    /// </summary>
    private static void SeedGroupsConfigFromJson( JObject json, Competition.Races.PairsRace.SeedGroupsAutoConfig config )
    {
      string method = JsonParser.GetString( json, keyJson_method, "seed group method", null ).ToLower();

      switch (method)
      {
        case "gender": config.Method = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Gender; break;
        case valJson_seedConfigMethodSingle: config.Method = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Single; break;
        case "size": config.Method = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Size; break;
        case "count": config.Method = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Count; break;
        default: throw new JsonParser.ParseError( "seed group method not valid" );
      }
      
      config.Size       = JsonParser.GetInt( json, keyJson_size, "seed group size" );
      config.GroupCount = JsonParser.GetInt( json, keyJson_count, "seed group count", 2 );
    }

    private const string keyJson_method = "method";
    private const string keyJson_size   = "size";
    private const string keyJson_count  = "count";
    private const string valJson_seedConfigMethodGender = "gender";
    private const string valJson_seedConfigMethodSingle = "single";
    private const string valJson_seedConfigMethodCount  = "count";
    private const string valJson_seedConfigMethodSize   = "size";

    /// <summary>
    /// The pairs section is optional. When it is absent, DefaultPairsConfig keeps its value; when
    /// it is present, a missing invert key gives false.
    /// </summary>
    private static void PairsConfigFromJson( JObject json, Competition.Competition competition )
    {
      JObject pairs = JsonParser.GetObject( json, "pairs", "pairs config", false );
      if (pairs != null)
        competition.DefaultPairsConfig.Invert = JsonParser.GetBool( pairs, keyJson_invert, "pairs order", false );
    }

    /// <summary>
    /// Builds competition.Track from the track section. Location and venue default to empty
    /// strings, and records stays null when the records array is absent.
    /// </summary>
    private static void TrackFromJson( JObject json, Competition.Competition competition )
    {
      JObject track = JsonParser.GetObject( json, keyJson_track, "track info" );

      ushort trackId    = JsonParser.GetUShort( track, keyJson_id, "track ID" );
      string location   = JsonParser.GetString( track, keyJson_location, null, "" );
      string venue      = JsonParser.GetString( track, keyJson_venue, null, "" );

      Data.Records.Records records = null;
      JArray jrecords = JsonParser.GetArray( track, keyJson_records, "track records", false );
      if (jrecords != null)
        records = JsonRecords.FromJson( jrecords );

      // The id is looked up in the TrackList singleton. A known id builds the track from that list
      // entry; an id the list does not return uses the constructor that takes the raw id, so a
      // file can still name a track the list lacks.
      Data.Tracks.TrackListEntry track_info = Data.Tracks.TrackList.GetInstance()[trackId];
      if (track_info != null)
        competition.Track = new Competition.CompetitionTrack( track_info, location, venue, records );
      else
        competition.Track = new Competition.CompetitionTrack( trackId, location, venue, records );
    }

    private const string keyJson_track    = "track";
    private const string keyJson_location = "location";
    private const string keyJson_venue    = "venue";
    private const string keyJson_records  = "records";

    /// <summary>
    /// World records are optional. With no wrs array, the competition keeps whatever WRs it already
    /// had.
    /// </summary>
    private static void WRsFromJson( JObject json, Competition.Competition competition )
    {
      JArray jsonArr_WRs = JsonParser.GetArray( json, keyJson_wrs, null, false );
      if (jsonArr_WRs != null)
        competition.WRs = JsonRecords.FromJson( jsonArr_WRs );
    }

    private const string keyJson_wrs = "wrs";

    /// <summary>
    /// Adds one ParticipatingCountry per entry of the countries array to competition.Countries, in
    /// file order.
    /// </summary>
    private static void CountriesFromJson( JObject json, Competition.Competition competition )
    {
      JArray countries = JsonParser.GetArray( json, keyJson_countries, null, false );
      foreach (JToken entry in countries)
      {
        string abbrev;
        string name;
        Data.Records.Records records = null;
        Competition.Countries.ParticipatingCountry country;

        // abbrev is read with a description and no default, whereas name falls back to an empty
        // string and records to null.
        abbrev = JsonParser.GetString( entry, keyJson_abbrev, "IOC code", null );
        name = JsonParser.GetString( entry, keyJson_name, null, "" );
        JArray jrecords = JsonParser.GetArray( entry, keyJson_records, "country records", false );
        if (jrecords != null)
          records = JsonRecords.FromJson( jrecords );

        // A code found in the CountryList singleton builds the country from that list entry, and
        // the file's name is not passed on. An unknown code builds the country from the code and
        // the file's name instead.
        Data.Countries.CountryListEntry cInfo = Data.Countries.CountryList.GetInstance()[abbrev];
        if (cInfo != null)
          country = new Competition.Countries.ParticipatingCountry( cInfo, records );
        else
          country = new Competition.Countries.ParticipatingCountry( abbrev, name, records, true );
        
        competition.Countries.Add( country );
      }
    }

    private const string keyJson_abbrev     = "abbrev";
    private const string keyJson_countries  = "countries";

    /// <summary>
    /// Reads the participants section: first the starting race numbers for ladies and men, then one
    /// Participant per skater, added to competition.Participants in file order.
    /// </summary>
    private static void ParticipantsFromJson( JObject json, Competition.Competition competition )
    {
      JObject participants = JsonParser.GetObject( json, keyJson_participants, null );
      
      JObject raceNumbers = JsonParser.GetObject( participants, keyJson_racenumbers, null );
      competition.Participants.RaceNumbers.StartLadies = JsonParser.GetUInt( raceNumbers, valJson_raceTypeLadies, null );
      competition.Participants.RaceNumbers.StartMen    = JsonParser.GetUInt( raceNumbers, valJson_raceTypeMen, null );

      foreach (JToken skater in JsonParser.GetArray( participants, keyJson_skaters, null ))
      {
        // Full ISU number of the skater
        uint id = JsonParser.GetUInt( skater, keyJson_id, "skater ID" );
        // IOC code of the country the skater represents
        string ioc = JsonParser.GetString( skater, keyJson_country, null, null );
        // Gender of the skater
        bool male = JsonParser.GetBool( skater, keyJson_male, null );
        // Overridden race number
        uint number = JsonParser.GetUInt( skater, keyJson_number, null, 0 );
        // Family name of the skater
        string family = JsonParser.GetString( skater, keyJson_familyname, null, "" );
        // Given name of the skater
        string given = JsonParser.GetString( skater, keyJson_givenname, null, "" );
        // Suffix of the skater's name
        string suffix = JsonParser.GetString( skater, keyJson_suffix, null, "" );
        // Date of birth of the skater
        DateTime? dob = JsonParser.GetDate( skater, keyJson_dob, null, false );
        // Name of the club to be displayed with the skater
        string club = JsonParser.GetString( skater, keyJson_club, null, "" );

        // Get the override setting
        Competition.SsrcOverride ssrcOverride = Competition.SsrcOverride.No;
        // The override text is lower-cased. Only yes and always change the setting; an absent key
        // or any other text leaves SsrcOverride.No.
        string or = JsonParser.GetString( skater, keyJson_override, null, valJson_overrideNo ).ToLower();
        switch (or)
        {
          case valJson_overrideYes: ssrcOverride = Competition.SsrcOverride.Yes; break;
          case valJson_overrideAlways: ssrcOverride = Competition.SsrcOverride.Always; break;
        }

        // A skater needs at least one of family name or given name. If both are empty or absent, a
        // ParseError names the skater id, e.g. "name is blank for skater 1234".
        if (string.IsNullOrEmpty( family ) && string.IsNullOrEmpty( given ))
          throw new JsonParser.ParseError( "name is blank for skater " + id.ToString() );

        Competition.Skaters.Participant participant;
        // The SkaterList singleton is consulted by id. A listed skater is built from its list
        // entry; otherwise the file's id and male flag are used. The male value is read in both
        // cases but passed on only in the second, while the ParticipantInfo built from the file's
        // fields goes to both constructors.
        Data.Skaters.SkaterListEntry sInfo = Data.Skaters.SkaterList.GetInstance()[id];
        Competition.Skaters.Participant.ParticipantInfo skaterInfo = new Competition.Skaters.Participant.ParticipantInfo( family, given, suffix, ioc, dob, ssrcOverride, sInfo, club );

        if (sInfo != null)
          participant = new Competition.Skaters.Participant( competition.Participants, sInfo, skaterInfo, number );
        else
          participant = new Competition.Skaters.Participant( competition.Participants, id, male, skaterInfo, number );

        // Seed times, personal bests and season bests are each optional arrays. An absent one
        // leaves that collection as the Participant constructor set it.
        JArray jsonArr_Bests = JsonParser.GetArray( skater, keyJson_seedtimes, null, false );
        if (jsonArr_Bests != null)
          participant.SeedTimes = JsonSkaterBests.FromJson( jsonArr_Bests );
        jsonArr_Bests = JsonParser.GetArray( skater, keyJson_pbs, null, false );
        if (jsonArr_Bests != null)
          participant.PRs = JsonSkaterBests.FromJson( jsonArr_Bests );
        jsonArr_Bests = JsonParser.GetArray( skater, keyJson_sbs, null, false );
        if (jsonArr_Bests != null)
          participant.SBs = JsonSkaterBests.FromJson( jsonArr_Bests );

        competition.Participants.Add( participant );
      }
    }

    private const string keyJson_participants   = "participants";
    private const string keyJson_racenumbers    = "racenumbers";
    private const string keyJson_skaters        = "skaters";
    private const string keyJson_id             = "id";
    private const string keyJson_name           = "name";
    private const string keyJson_number         = "number";
    private const string keyJson_country        = "country";
    private const string keyJson_male           = "male";
    private const string keyJson_familyname     = "familyname";
    private const string keyJson_givenname      = "givenname";
    private const string keyJson_dob            = "dob";
    private const string keyJson_override       = "override";
    private const string keyJson_club           = "club";
    private const string keyJson_suffix         = "suffix";
    private const string keyJson_pbs            = "pbs";
    private const string keyJson_sbs            = "sbs";
    private const string keyJson_seedtimes      = "seedtimes";
    private const string keyJson_ladies         = "ladies";
    private const string keyJson_men            = "men";

    private static void RaceGroupsFromJson( JObject json, Competition.Competition competition )
    {
      // Race groups are optional, and each entry becomes a RaceGroup bound to the competition.
      // They must be added before RacesFromJson, which resolves a race's group id through
      // competition.RaceGroups.
      JArray raceGroups = JsonParser.GetArray( json, keyJson_racegroups, null, false );
      if (raceGroups != null)
        foreach (JToken raceGroup in raceGroups)
        {
          ushort id      = JsonParser.GetUShort( raceGroup, keyJson_id, "race group ID" );
          string name    = JsonParser.GetString( raceGroup, keyJson_name, null, "" );

          competition.RaceGroups.Add( new Competition.Races.RaceGroup( competition, id, name ) );
        }
    }

    private const string keyJson_racegroups     = "racegroups";
    private const string keyJson_races          = "races";

    private static void RacesFromJson( JObject json, Competition.Competition competition )
    {
      // Dispatches each race entry on its lower-cased type: pairs, massstart, or teampursuit and
      // teamsprint, which share the team reader. Entries with any other type are skipped without
      // error, and races are added in file order.
      JArray races = JsonParser.GetArray( json, keyJson_races, null, false );
      if (races != null)
        foreach (JToken race in races)
        {
          string type = JsonParser.GetString( race, keyJson_type, null ).ToLower();
          if (type.Equals( "pairs" ))
            PairsRaceFromJson( race, competition );
          else if (type.Equals( valJson_typeMassStart ))
            MassStartRaceFromJson( race, competition );
          else if ((type.Equals( valJson_typeTeamPursuit )) || (type.Equals( valJson_typeTeamSprint )))
            TeamRaceFromJson( race, competition );
        }
    }

    /// <summary>
    /// Builds a PairsRace and adds it to competition.Races once all its parts are read. Gender text
    /// ladies or men, in any case, picks that race type; every other value, including mixed, gives
    /// Mixed.
    /// </summary>
    private static void PairsRaceFromJson( JToken json, Competition.Competition competition )
    {
      ushort id      = JsonParser.GetUShort( json, keyJson_id, "race ID" );
      Data.RaceDistance distance = new Data.RaceDistance( JsonParser.GetUShort( json, keyJson_distance, "race distance" ) );

      Competition.Races.Race.RaceType gender;
      string genderText = JsonParser.GetString( json, "gender", "race type" ).ToLower();
      switch (genderText)
      {
        case valJson_raceTypeLadies: gender = Competition.Races.Race.RaceType.Ladies; break;
        case valJson_raceTypeMen: gender = Competition.Races.Race.RaceType.Men; break;
        default: gender = Competition.Races.Race.RaceType.Mixed; break;
      }

      DateTime date = JsonParser.GetDate( json, keyJson_date, "race date" ).Value;
      string info = JsonParser.GetString( json, keyJson_info, null, "" );

      Competition.Races.RaceGroup raceGroup = null;
      // The group key is optional. When it is present, its id is resolved through
      // competition.RaceGroups, which RaceGroupsFromJson has already filled.
      if (json[keyJson_group] != null)
      {
        ushort rgroup = JsonParser.GetUShort( json, keyJson_group, null );
        raceGroup = competition.RaceGroups[rgroup];
      }

      // The race starts with the Random draw method. A draw section, if present, overrides it
      // together with FillPairs and Invert.
      Competition.Races.PairsRace.PairsRace race = new Competition.Races.PairsRace.PairsRace( competition, distance, gender, date, info, id, raceGroup, Competition.Races.PairsRace.PairDrawMethod.Random, true, false );

      // revised is read only when the key exists, so HeatsRevisedTime stays unset otherwise.
      if (json[keyJson_revised] != null)
        race.HeatsRevisedTime = JsonParser.GetDate( json, keyJson_revised, keyJson_revised ).Value;

      JObject draw = JsonParser.GetObject( json, keyJson_draw, "draw config", false );
      if (draw != null)
        PairsRaceDrawFromJson( draw, race );

      // Participants are attached before seed groups and pairs, because SeedGroupFromJson and
      // RacerFromJson look skaters up in race.Participants and turn a failed lookup into
      // ParseError.
      JArray participants = JsonParser.GetArray( json, keyJson_participants, null, false );
      if (participants != null)
        RaceParticipantsFromJson( participants, race );

      JObject seedGroups = JsonParser.GetObject( json, keyJson_seedgroups, null );
      if (seedGroups != null)
        SeedGroupsFromJson( seedGroups, race );

      JArray pairs = JsonParser.GetArray( json, "pairs", null, false );
      if (pairs != null)
        PairsFromJson( pairs, race );

      competition.Races.Add( race );
    }

    /// <summary>
    /// Applies a pairs race's draw section. ordered, orderedrandom and random, in any case, set
    /// DrawMethod; other text leaves the Random set by the constructor. fill has no default here,
    /// while invert falls back to false.
    /// </summary>
    private static void PairsRaceDrawFromJson( JObject json, Competition.Races.PairsRace.PairsRace race )
    {
      string method = JsonParser.GetString( json, keyJson_method, null ).ToLower();
      switch (method)
      {
        case valJson_drawMethodOrdered: race.DrawMethod = Competition.Races.PairsRace.PairDrawMethod.Ordered; break;
        case valJson_drawMethodOrderedRandom: race.DrawMethod = Competition.Races.PairsRace.PairDrawMethod.OrderedRandom; break;
        case valJson_drawMethodRandom: race.DrawMethod = Competition.Races.PairsRace.PairDrawMethod.Random; break;
      }

      race.FillPairs = JsonParser.GetBool( json, keyJson_fill, "pairs fill" );
      race.Invert = JsonParser.GetBool( json, keyJson_invert, "pairs order", false );
    }

    private const string valJson_drawMethodOrdered = "ordered";
    private const string valJson_drawMethodOrderedRandom = "orderedrandom";
    private const string valJson_drawMethodRandom = "random";
    private const string keyJson_fill = "fill";
    private const string keyJson_invert = "invert";

    /// <summary>
    /// Attaches competition participants to a race, for pairs, mass start and team races alike.
    /// Each id must already be in competition.Participants, so ParticipantsFromJson has to run
    /// first. Any exception from that lookup is rethrown as a ParseError naming the id.
    /// </summary>
    private static void RaceParticipantsFromJson( JArray json, Competition.Races.Race race )
    {
      foreach (JToken skater in json)
      {
        uint skaterId = JsonParser.GetUInt( skater, keyJson_id, "race participant ID" );
        Competition.Skaters.Participant participant;

        try
        {
          participant = race.Competition.Participants[skaterId];
        }
        catch
        {
          throw new JsonParser.ParseError( "participant " + skaterId.ToString() + " not in competition" );
        }

        // Gender is checked against the race type. A male in a Ladies race or a female in a Men
        // race raises ParseError, and Mixed races accept both.
        switch (race.Type)
        {
          case Competition.Races.Race.RaceType.Ladies:
            if (participant.Male)
              throw new JsonParser.ParseError( participant.Info.Name + " (" + participant.Id.ToString() + ") male in ladies race" );
            break;
          case Competition.Races.Race.RaceType.Men:
            if (!participant.Male)
              throw new JsonParser.ParseError( participant.Info.Name + " (" + participant.Id.ToString() + ") female in mens race" );
            break;
        }

        race.Participants.Add( participant );
      }
    }

    /// <summary>
    /// Reads a race's seed-group section. Its config is written into race.SeedGroups.AutoConfig in
    /// place, and the groups array is optional.
    /// </summary>
    private static void SeedGroupsFromJson( JObject json, Competition.Races.PairsRace.PairsRace race )
    {
      SeedGroupsConfigFromJson( JsonParser.GetObject( json, keyJson_config, "seed groups config" ), race.SeedGroups.AutoConfig );

      JArray groups = JsonParser.GetArray( json, keyJson_groups, null, false );
      if (groups != null)
        foreach (JToken jgroup in groups)
          SeedGroupFromJson( jgroup, race );
    }

    /// <summary>
    /// Creates one SeedGroup, fills it with skaters already in the race, and appends it to
    /// race.SeedGroups. The name defaults to an empty string.
    /// </summary>
    private static void SeedGroupFromJson( JToken json, Competition.Races.PairsRace.PairsRace race )
    {
      Competition.Races.PairsRace.SeedGroup sgroup = new Competition.Races.PairsRace.SeedGroup( JsonParser.GetString( json, keyJson_name, "seed group name", "" ) );

      JArray skaters = JsonParser.GetArray( json, keyJson_skaters, "seed group skaters", false );
      if (skaters != null)
        foreach (JToken skater in skaters)
        {
          uint skaterId = JsonParser.GetUInt( skater, keyJson_id, "skater ID" );
          Competition.Races.PairsRace.PairsRaceParticipant participant;

          // The lookup and the cast to PairsRaceParticipant share one try block. An unknown id and
          // a participant of another kind therefore both become the same "not in race" ParseError.
          try
          {
            participant = (Competition.Races.PairsRace.PairsRaceParticipant)race.Participants[skaterId];
          }
          catch
          {
            throw new JsonParser.ParseError( "skater " + skaterId.ToString() + " not in race" );
          }

          sgroup.Skaters.Add( participant );
        }

      // Only gender, single and size are recognised here, and any other text sets AutoCreated to
      // null. Without the auto key, AutoCreated keeps the value the SeedGroup constructor gave it.
      if (json[keyJson_auto] != null)
      {
        string method = JsonParser.GetString( json, keyJson_auto, null ).ToLower();
        switch (method)
        {
          case valJson_seedConfigMethodGender: sgroup.AutoCreated = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Gender; break;
          case valJson_seedConfigMethodSingle: sgroup.AutoCreated = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Single; break;
          case valJson_seedConfigMethodSize: sgroup.AutoCreated = Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Size; break;
          default: sgroup.AutoCreated = null; break;
        }
      }

      race.SeedGroups.Add( sgroup );
    }

    private const string keyJson_groups = "groups";
    private const string keyJson_auto = "auto";
    private const string keyJson_seedgroups = "seedgroups";

    /// <summary>
    /// Rebuilds a pairs race's pairs from the pairs array, and each entry's number is required.
    /// quad defaults to 0, and any value outside 0 to 2 is forced back to 0 before the cast, so
    /// "quad": 5 reads as QuadFlag value 0.
    /// </summary>
    private static void PairsFromJson( JArray json, Competition.Races.PairsRace.PairsRace race )
    {
      foreach (JToken jpair in json)
      {
        int number = JsonParser.GetInt( jpair, keyJson_number, null );
        int jpair_quad = JsonParser.GetInt( jpair, keyJson_quad, null, 0 );
        if ((jpair_quad < 0) || (jpair_quad > 2))
          jpair_quad = 0;
        Competition.Races.PairsRace.Pair.QuadFlag pairQuad = (Competition.Races.PairsRace.Pair.QuadFlag)jpair_quad;

        // Each lane is optional. A missing inner or outer key leaves that lane's tuple null, and
        // the pair is inserted with a null skater on that side.
        Tuple<Competition.Races.RaceParticipant, Data.Time, Competition.Races.Racer.Flags> innerSkater = null, outerSkater = null;
        if (jpair[keyJson_inner] != null)
          innerSkater = RacerFromJson( jpair[keyJson_inner], race );
        if (jpair[keyJson_outer] != null)
          outerSkater = RacerFromJson( jpair[keyJson_outer], race );

        // Set up the pair
        Competition.Races.PairsRace.Pair pair = race.Pairs.Insert( number, (innerSkater != null ? innerSkater.Item1 : null), (outerSkater != null ? outerSkater.Item1 : null));
        pair.Quad = pairQuad;

        // Add the inner and outer skaters
        if (innerSkater != null)
        {
          // Insert creates the pair's racers, so time and flag can only be copied onto them
          // afterwards. The racer's own Time object is kept, and only its TimeInt is overwritten
          // from the parsed time.
          pair.InnerRacer.Time.TimeInt = innerSkater.Item2.TimeInt;
          pair.InnerRacer.Flag = innerSkater.Item3;
        }
        if (outerSkater != null)
        {
          pair.OuterRacer.Time.TimeInt = outerSkater.Item2.TimeInt;
          pair.OuterRacer.Flag = outerSkater.Item3;
        }
      }
    }

    private const string keyJson_date     = "date";
    private const string keyJson_info     = "info";
    private const string keyJson_group    = "group";
    private const string keyJson_distance = "distance";
    private const string keyJson_gender   = "gender";
    private const string keyJson_type       = "type";
    private const string keyJson_draw = "draw";
    private const string keyJson_revised = "revised";
    private const string keyJson_pairs = "pairs";
    private const string keyJson_inner = "inner";
    private const string keyJson_outer = "outer";
    private const string keyJson_lane = "lane";
    private const string keyJson_racers = "racers";
    private const string KeyJson_startlist = "startlist";
    private const string keyJson_time = "time";
    private const string keyJson_quad = "quad";

    /// <summary>
    /// Builds a MassStartRace. Its distance gets the MassStart category, while the seedtimes key
    /// here holds a second distance number passed on as seedDistance, unlike the per-skater
    /// seedtimes arrays. The first helmet number defaults to 1, and the start list sits under the
    /// pairs key.
    /// </summary>
    private static void MassStartRaceFromJson( JToken json, Competition.Competition competition )
    {
      ushort id      = JsonParser.GetUShort( json, keyJson_id, "race ID" );
      Data.RaceDistance distance = new Data.RaceDistance( Data.RaceDistance.DistanceCategory.MassStart, JsonParser.GetUShort( json, keyJson_distance, "race distance" ) );
      Data.RaceDistance seedDistance = new Data.RaceDistance( JsonParser.GetUShort( json, keyJson_seedtimes, "seed time distance" ) );

      Competition.Races.Race.RaceType gender;
      string genderText = JsonParser.GetString( json, "gender", "race type" );
      ushort helmetFirst = JsonParser.GetUShort( json, keyJson_helmet, null, 1 );
      switch (genderText.ToLower())
      {
        case valJson_raceTypeLadies: gender = Competition.Races.Race.RaceType.Ladies; break;
        case valJson_raceTypeMen: gender = Competition.Races.Race.RaceType.Men; break;
        default: gender = Competition.Races.Race.RaceType.Mixed; break;
      }

      DateTime date = JsonParser.GetDate( json, keyJson_date, "race date" ).Value;
      string info = JsonParser.GetString( json, keyJson_info, null, "" );

      Competition.Races.RaceGroup raceGroup = null;
      if (json[keyJson_group] != null)
      {
        ushort rgroup = JsonParser.GetUShort( json, keyJson_group, null );
        raceGroup = competition.RaceGroups[rgroup];
      }

      // The draw starts as SeedTime, and MassStartDrawFromJson may replace it.
      Competition.Races.MassStart.MassStartRace race = new Competition.Races.MassStart.MassStartRace( competition, distance, gender, date, info, id, raceGroup, Competition.Races.MassStart.MassStartDrawMethod.SeedTime, seedDistance, helmetFirst );
      if (json[keyJson_revised] != null)
        race.HeatsRevisedTime = JsonParser.GetDate( json, keyJson_revised, keyJson_revised ).Value;

      JObject draw = JsonParser.GetObject( json, keyJson_draw, "draw config", false );
      if (draw != null)
        MassStartDrawFromJson( draw, race );

      // Participants come before the start list, because RacerFromJson resolves skaters through
      // race.Participants.
      JArray participants = JsonParser.GetArray( json, keyJson_participants, null, false );
      if (participants != null)
        RaceParticipantsFromJson( participants, race );

      JArray pairs = JsonParser.GetArray( json, keyJson_pairs, null, false );
      if (pairs != null)
        MassStartStartListFromJson( pairs, race );

      competition.Races.Add( race );
    }

    /// <summary>
    /// ordered maps to SeedTime and random to Random. Any other text, orderedrandom included, keeps
    /// the SeedTime set by the constructor.
    /// </summary>
    private static void MassStartDrawFromJson( JObject json, Competition.Races.MassStart.MassStartRace race )
    {
      string method = JsonParser.GetString( json, keyJson_method, null ).ToLower();
      switch (method)
      {
        case valJson_drawMethodOrdered: race.DrawMethod = Competition.Races.MassStart.MassStartDrawMethod.SeedTime; break;
        case valJson_drawMethodRandom: race.DrawMethod = Competition.Races.MassStart.MassStartDrawMethod.Random; break;
      }
    }

    /// <summary>
    /// Rebuilds start positions from the array. A missing helmet defaults to the position number,
    /// so {"number":7} gets helmet 7. The skater value is itself an object whose own skater key
    /// holds the id, as in {"number":3,"skater":{"skater":1234,"flag":"dns"}}.
    /// </summary>
    private static void MassStartStartListFromJson( JArray json, Competition.Races.MassStart.MassStartRace race )
    {
      foreach (JToken jpair in json)
      {
        int number = JsonParser.GetInt( jpair, keyJson_number, null );

        ushort helmet = JsonParser.GetUShort( jpair, keyJson_helmet, null, (ushort)number );

        Tuple<Competition.Races.RaceParticipant, Data.Time, Competition.Races.Racer.Flags> skater = null;
        if (jpair[keyJson_skater] != null)
          skater = RacerFromJson( jpair[keyJson_skater], race );

        // Set up the start position
        Competition.Races.MassStart.StartPosition position = race.StartPositions.Insert( number, (skater != null ? skater.Item1 : null), helmet );
        // Add the skater
        if (skater != null)
        {
          position.Racer.Time.TimeInt = skater.Item2.TimeInt;
          position.Racer.Flag = skater.Item3;
        }
      }
    }

    private const string keyJson_skater = "skater";
    private const string keyJson_helmet = "helmet";

    /// <summary>
    /// Resolves one racer entry into a tuple of race participant, parsed time and flag. This lets
    /// callers insert the pair or position first and then copy time and flag onto the racer it
    /// creates. The id comes from the skater key, and any failure of the race.Participants lookup
    /// becomes ParseError. dns, dnf, dq and wdr match in any case; absent or other text gives None.
    /// </summary>
    private static Tuple<Competition.Races.RaceParticipant, Data.Time, Competition.Races.Racer.Flags> RacerFromJson( JToken json, Competition.Races.Race race )
    {
      uint skaterId = JsonParser.GetUInt( json, keyJson_skater, null );
      Competition.Races.RaceParticipant participant;
      try
      {
        participant = race.Participants[skaterId];
      }
      catch
      {
        throw new JsonParser.ParseError( "skater " + skaterId.ToString() + " not in race" );
      }

      Data.Time time = new Data.Time( JsonParser.GetString( json, keyJson_time, null, "" ) );

      Competition.Races.Racer.Flags flag;
      string jflag = JsonParser.GetString( json, keyJson_flag, null, "" ).ToLower();
      switch (jflag)
      {
        case valJson_racerFlagDNS: flag = Competition.Races.Racer.Flags.DNS; break;
        case valJson_racerFlagDNF: flag = Competition.Races.Racer.Flags.DNF; break;
        case valJson_racerFlagDQ: flag = Competition.Races.Racer.Flags.DQ; break;
        case valJson_racerFlagWDR: flag = Competition.Races.Racer.Flags.WDR; break;
        default: flag = Competition.Races.Racer.Flags.None; break;
      }

      return new Tuple<Competition.Races.RaceParticipant, Data.Time, Competition.Races.Racer.Flags>( participant, time, flag );
    }

    /// <summary>
    /// Builds a TeamRace. Type text equal to teamsprint gives the TeamSprint category, and any
    /// other text gives TeamPursuit. The distance value is described as laps. firstnumber, default
    /// 0, is passed to the constructor as the start number.
    /// </summary>
    private static void TeamRaceFromJson( JToken json, Competition.Competition competition )
    {
      ushort id      = JsonParser.GetUShort( json, keyJson_id, "race ID" );
      Data.RaceDistance.DistanceCategory category = JsonParser.GetString( json, keyJson_type, keyJson_type ).Equals( valJson_typeTeamSprint ) ? Data.RaceDistance.DistanceCategory.TeamSprint : Data.RaceDistance.DistanceCategory.TeamPursuit;
      ushort jDistance = JsonParser.GetUShort( json, keyJson_distance, "laps" );
      Data.RaceDistance distance = new Data.RaceDistance( category, jDistance );

      Competition.Races.Race.RaceType gender;
      string genderText = JsonParser.GetString( json, "gender", "race type" ).ToLower();
      switch (genderText)
      {
        case valJson_raceTypeLadies: gender = Competition.Races.Race.RaceType.Ladies; break;
        case valJson_raceTypeMen: gender = Competition.Races.Race.RaceType.Men; break;
        default: gender = Competition.Races.Race.RaceType.Mixed; break;
      }

      DateTime date = JsonParser.GetDate( json, keyJson_date, "race date" ).Value;
      string info = JsonParser.GetString( json, keyJson_info, null, "" );

      Competition.Races.RaceGroup raceGroup = null;
      if (json[keyJson_group] != null)
      {
        ushort rgroup = JsonParser.GetUShort( json, keyJson_group, null );
        raceGroup = competition.RaceGroups[rgroup];
      }

      uint startNumber = JsonParser.GetUInt( json, keyJson_firstnumber, null, 0 );
      Competition.Races.TeamRaces.TeamRace race = new Competition.Races.TeamRaces.TeamRace( competition, distance, gender, date, info, id, raceGroup, startNumber );

      if (json[keyJson_revised] != null)
        race.HeatsRevisedTime = JsonParser.GetDate( json, keyJson_revised, keyJson_revised ).Value;

      // Participants come first, then teams, then pairs: teams resolve skaters through
      // race.Participants, and pairs resolve teams through race.Teams.
      JArray participants = JsonParser.GetArray( json, keyJson_participants, null, false );
      if (participants != null)
        RaceParticipantsFromJson( participants, race );

      JArray teams = JsonParser.GetArray( json, keyJson_teams, null, false );
      if (teams != null)
        TeamsFromJson( teams, race );

      JArray pairs = JsonParser.GetArray( json, keyJson_pairs, null, false );
      if (pairs != null)
        TeamPairsFromJson( pairs, race );

      competition.Races.Add( race );
    }

    private static void TeamsFromJson( JArray json, Competition.Races.TeamRaces.TeamRace race )
    {
      foreach (JToken team in json)
        TeamFromJson( team, race );
    }

    /// <summary>
    /// Creates one Team from a teams entry and adds it to race.Teams. The file's number goes
    /// through race.Teams.NumberAssign before it reaches the Team constructor. The name defaults to
    /// an empty string, and the skaters array is optional.
    /// </summary>
    private static void TeamFromJson( JToken json, Competition.Races.TeamRaces.TeamRace race )
    {
      uint number = JsonParser.GetUInt( json, keyJson_number, "team number" );
      string name = JsonParser.GetString( json, keyJson_name, "team name", "" );

      Competition.Races.TeamRaces.Team team = new Competition.Races.TeamRaces.Team( race, race.Teams.NumberAssign( number ), name );
      Competition.Races.PairsRace.SeedGroup sgroup = new Competition.Races.PairsRace.SeedGroup( name );

      JArray skaters = JsonParser.GetArray( json, keyJson_skaters, "team skaters", false );
      if (skaters != null)
        TeamSkatersFromJson( skaters, team );

      race.Teams.Add( team );
    }

    private const string keyJson_teams = "teams";
    private const string keyJson_firstnumber = "firstnumber";
    private const string keyJson_finishing = "finishing";
    private const string keyJson_crossing = "crossing";
    private const string keyJson_team = "team";
    private const string keyJson_position = "position";

    /// <summary>
    /// Places each listed skater at its position in the team. The skater must be in the race and be
    /// a TeamRaceParticipant, otherwise ParseError is raised. The lookup runs before the range
    /// check, so an unknown skater is reported ahead of a bad position.
    /// </summary>
    private static void TeamSkatersFromJson( JArray json, Competition.Races.TeamRaces.Team team )
    {
      foreach (var skater in json)
      {
        ushort pos = JsonParser.GetUShort( skater, keyJson_position, keyJson_position );
        uint skaterId = JsonParser.GetUInt( skater, keyJson_skater, "skater ID" );
        Competition.Races.TeamRaces.TeamRaceParticipant participant;
        try
        {
          participant = (Competition.Races.TeamRaces.TeamRaceParticipant)team.Race.Participants[skaterId];
        }
        catch
        {
          throw new JsonParser.ParseError( "skater " + skaterId.ToString() + " not in race" );
        }

        // Positions run from 1 to 4, so 0 or 5 raises ParseError. A position listed twice keeps
        // the later skater.
        if ((pos < 1) || (pos > 4))
          throw new JsonParser.ParseError( "position " + pos.ToString() + " not valid" );

        team.Skaters[pos].Skater = participant;
      }
    }

    /// <summary>
    /// Rebuilds team pairs the way PairsFromJson rebuilds pairs, with finishing and crossing sides
    /// in place of inner and outer. Each side is optional and names a team by number.
    /// </summary>
    private static void TeamPairsFromJson( JArray json, Competition.Races.TeamRaces.TeamRace race )
    {
      foreach (JToken jpair in json)
      {
        int number = JsonParser.GetInt( jpair, keyJson_number, null );

        Tuple<Competition.Races.TeamRaces.Team, Data.Time, Competition.Races.Racer.Flags> finishingTeam = null, crossingTeam = null;
        if (jpair[keyJson_finishing] != null)
          finishingTeam = TeamRacerFromJson( jpair[keyJson_finishing], race );
        if (jpair[keyJson_crossing] != null)
          crossingTeam = TeamRacerFromJson( jpair[keyJson_crossing], race );

        // Set up the pair
        Competition.Races.TeamRaces.TeamPair pair = race.Pairs.Insert( number, (finishingTeam != null ? finishingTeam.Item1 : null), (crossingTeam != null ? crossingTeam.Item1 : null) );

        // Add the finishing and crossing teams
        if (finishingTeam != null)
        {
          pair.FinishingRacer.Time.TimeInt = finishingTeam.Item2.TimeInt;
          pair.FinishingRacer.Flag = finishingTeam.Item3;
        }
        if (crossingTeam != null)
        {
          pair.CrossingRacer.Time.TimeInt = crossingTeam.Item2.TimeInt;
          pair.CrossingRacer.Flag = crossingTeam.Item3;
        }
      }
    }

    /// <summary>
    /// Works like RacerFromJson, but the team key holds a team number resolved through race.Teams,
    /// and any lookup failure is reported as ParseError.
    /// </summary>
    private static Tuple<Competition.Races.TeamRaces.Team, Data.Time, Competition.Races.Racer.Flags> TeamRacerFromJson( JToken json, Competition.Races.TeamRaces.TeamRace race )
    {
      uint teamId = JsonParser.GetUInt( json, keyJson_team, null );
      Competition.Races.TeamRaces.Team team;
      try
      {
        team = race.Teams[teamId];
      }
      catch
      {
        throw new JsonParser.ParseError( "team " + teamId.ToString() + " not in race" );
      }

      Data.Time time = new Data.Time( JsonParser.GetString( json, keyJson_time, null, "" ) );

      Competition.Races.Racer.Flags flag;
      string jflag = JsonParser.GetString( json, keyJson_flag, null, "" ).ToLower();
      switch (jflag)
      {
        case valJson_racerFlagDNS: flag = Competition.Races.Racer.Flags.DNS; break;
        case valJson_racerFlagDNF: flag = Competition.Races.Racer.Flags.DNF; break;
        case valJson_racerFlagDQ: flag = Competition.Races.Racer.Flags.DQ; break;
        case valJson_racerFlagWDR: flag = Competition.Races.Racer.Flags.WDR; break;
        default: flag = Competition.Races.Racer.Flags.None; break;
      }

      return new Tuple<Competition.Races.TeamRaces.Team, Data.Time, Competition.Races.Racer.Flags>( team, time, flag );
    }

    private const string keyJson_flag = "flag";

    private const string valJson_overrideNo = "no";
    private const string valJson_overrideYes = "yes";
    private const string valJson_overrideAlways = "always";
    /// <summary>
    /// The ladies and men values also serve as key names inside racenumbers, for both reading and
    /// writing.
    /// </summary>
    private const string valJson_raceTypeLadies = "ladies";
    private const string valJson_raceTypeMen    = "men";
    private const string valJson_raceTypeMixed  = "mixed";

    private const string valJson_racerFlagDNS = "dns";
    private const string valJson_racerFlagDNF = "dnf";
    private const string valJson_racerFlagDQ  = "dq";
    private const string valJson_racerFlagWDR = "wdr";

    private const string valJson_typeMassStart    = "massstart";
    private const string valJson_typePairs        = "pairs";
    private const string valJson_typeTeamPursuit  = "teampursuit";
    private const string valJson_typeTeamSprint   = "teamsprint";

    #region Generate Json

    /// <summary>
    /// Builds the root object. pairs, countries, participants and wrs are always written;
    /// racegroups and races only when their collections have entries, and the reader accepts both
    /// as absent. The reader fetches keys by name, so the property order here does not affect
    /// reading.
    /// </summary>
    public static JObject ToJson(Competition.Competition competition)
    {
      JObject json = new JObject();
      // Details of the competition
      json.Add( new JProperty( keyJson_details, DetailsToJson(competition) ) );
      // Seeding settings
      json.Add( new JProperty( keyJson_seeding, SeedingToJson(competition) ) );
      // Pairs order
      json.Add( new JProperty( "pairs", PairsConfigToJson(competition) ) );
      // Track
      json.Add( new JProperty ( keyJson_track, TrackToJson(competition) ) );
      // Countries
      json.Add( new JProperty( keyJson_countries, CountriesToJson(competition) ) );
      // Participants
      json.Add( new JProperty( keyJson_participants, ParticipantsToJson(competition) ) );
      // Race groups
      if (competition.RaceGroups.Count > 0)
        json.Add( new JProperty( keyJson_racegroups, RaceGroupsToJson( competition ) ) );
      // Races
      if (competition.Races.Count > 0)
        json.Add( new JProperty( keyJson_races, RacesToJson( competition ) ) );
      // World records
      json.Add( new JProperty( keyJson_wrs, JsonRecords.ToJson(competition.WRs) ) );

      return json;
    }

    private static JObject DetailsToJson(Competition.Competition competition)
    {
      // Dates are written through DBDate as year-month-day, e.g. 9 September 2011 as 2011-09-09.
      JObject details = new JObject(new JProperty( keyJson_name, competition.Name ),
                                    new JProperty( keyJson_start, Lib.DateFormatter.DBDate( competition.StartDate ) ),
                                    new JProperty( keyJson_end, Lib.DateFormatter.DBDate( competition.EndDate ) ));
      return details;
    }

    /// <summary>
    /// Writes the seeding section. Any source other than PB or SB is written as daterange, and the
    /// start and end dates only for that source, mirroring SeedingFromJson. The track filter is
    /// always written; JsonTrackFilter.ToJson gives an empty object for a null filter.
    /// </summary>
    private static JObject SeedingToJson(Competition.Competition competition)
    {
      JObject json = new JObject();
      string source;
      switch (competition.SeedTimesConfig.Source)
      {
        case Competition.SeedTimesConfig.TimeSource.PB: source = valJson_sourcePB; break;
        case Competition.SeedTimesConfig.TimeSource.SB: source = valJson_sourceSB; break;
        default: source = valJson_sourceDateRange; break;
      }
      
      json.Add( new JProperty( keyJson_source, source ) );
      if (competition.SeedTimesConfig.Source == Competition.SeedTimesConfig.TimeSource.DateRange)
      {
        json.Add( new JProperty( keyJson_start, Lib.DateFormatter.DBDate(competition.SeedTimesConfig.StartDate) ) );
        json.Add( new JProperty( keyJson_end, Lib.DateFormatter.DBDate(competition.SeedTimesConfig.EndDate) ) );
      }
      json.Add( new JProperty( keyJson_isu, competition.SeedTimesConfig.ISU ) );
      json.Add( new JProperty( keyJson_config, SeedGroupsConfigToJson( competition.DefaultSeedGroupsConfig ) ) );
      json.Add( new JProperty( keyJson_trackFilter, JsonTrackFilter.ToJson( competition.SeedTimesConfig.TrackFilter ) ) );

      return json;
    }

    /// <summary>
    /// Gender, Single and Count are named explicitly, and every other method is written as size.
    /// size and count are always included, so the reader's GroupCount default of 2 applies only to
    /// files written elsewhere.
    /// </summary>
    private static JObject SeedGroupsConfigToJson(Competition.Races.PairsRace.SeedGroupsAutoConfig config)
    {
      JObject json = new JObject();

      string method;
      switch (config.Method)
      {
        case Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Gender: method = valJson_seedConfigMethodGender; break;
        case Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Single: method = valJson_seedConfigMethodSingle; break;
        case Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Count: method = valJson_seedConfigMethodCount; break;
        default: method = valJson_seedConfigMethodSize; break;
      }
      json.Add( new JProperty( keyJson_method, method ) );
      json.Add( new JProperty( keyJson_size, config.Size ) );
      json.Add( new JProperty( keyJson_count, config.GroupCount ) );

      return json;
    }

    private static JObject PairsConfigToJson(Competition.Competition competition)
    {
      return new JObject( new JProperty( keyJson_invert, competition.DefaultPairsConfig.Invert ) );
    }

    private static JObject TrackToJson(Competition.Competition competition)
    {
      JObject json = new JObject(new JProperty( keyJson_id, competition.Track.Id ),
                                 new JProperty( keyJson_location, competition.Track.Location ));
      // Venue is written only when it is non-empty, and the reader turns a missing venue back into
      // an empty string.
      if (!string.IsNullOrEmpty( competition.Track.Venue ))
        json.Add( keyJson_venue, competition.Track.Venue );

      json.Add( new JProperty( keyJson_records, JsonRecords.ToJson( competition.Track.TRs ) ) );
      return json;
    }

    /// <summary>
    /// Only countries marked IsNew or with at least one participant are written, so other entries
    /// of competition.Countries do not reach the file. The name is written only when it is
    /// non-empty.
    /// </summary>
    private static JArray CountriesToJson(Competition.Competition competition)
    {
      JArray json = new JArray();

      foreach (Competition.Countries.ParticipatingCountry country in competition.Countries)
        if (country.IsNew || (country.Participants.Count > 0))
        {
          JObject jsonCountry = new JObject( new JProperty( keyJson_abbrev, country.Abbrev ) );
          if (!string.IsNullOrEmpty( country.Name ))
            jsonCountry.Add( new JProperty( keyJson_name, country.Name ) );
          jsonCountry.Add( new JProperty( keyJson_records, JsonRecords.ToJson( country.NRs ) ) );
          json.Add( jsonCountry );
        }

      return json;
    }

    private static JObject ParticipantsToJson(Competition.Competition competition)
    {
      return new JObject( new JProperty( keyJson_racenumbers, RaceNumbersToJson( competition.Participants.RaceNumbers ) ),
                          new JProperty( keyJson_skaters, ParticipantsSkatersToJson( competition.Participants ) ) );
    }

    private static JObject RaceNumbersToJson(Competition.Skaters.RaceNumberGenerator raceNumbers)
    {
      return new JObject( new JProperty( valJson_raceTypeLadies, raceNumbers.StartLadies ),
                          new JProperty( valJson_raceTypeMen, raceNumbers.StartMen ) );
    }

    private static JArray ParticipantsSkatersToJson(Competition.Skaters.Participants participants)
    {
      JArray json = new JArray();
      foreach (Competition.Skaters.Participant participant in participants)
        json.Add( ParticipantToJson( participant ) );

      return json;
    }

    /// <summary>
    /// Writes one skater. id, number, names, country and male are always written; date of birth,
    /// suffix and club only when set. override is written only when it is not No, which matches the
    /// reader's default. seedtimes, pbs and sbs are always written.
    /// </summary>
    private static JObject ParticipantToJson(Competition.Skaters.Participant p)
    {
      p.SsrcOverrideUpdate();  // Make sure SSRC Override is UPDATED before checking if it's on ANYWHERE

      JObject json = new JObject(new JProperty( keyJson_id, p.Id ),
                                 new JProperty( keyJson_number, p.RaceNumber ),
                                 new JProperty( keyJson_familyname, p.Info.FamilyName),
                                 new JProperty( keyJson_givenname, p.Info.GivenName),
                                 new JProperty( keyJson_country, p.Info.Country ),
                                 new JProperty( keyJson_male, p.Male) );
      
      if (p.Info.DateOfBirth.HasValue)
        json.Add( new JProperty( keyJson_dob, Lib.DateFormatter.DBDate(p.Info.DateOfBirth.Value) ) );
      if (!string.IsNullOrWhiteSpace( p.Info.Suffix ))
        json.Add( new JProperty( keyJson_suffix, p.Info.Suffix ) );
      if (!string.IsNullOrWhiteSpace( p.Info.Club ))
        json.Add( new JProperty( keyJson_club, p.Info.Club ) );

      if (p.Info.Override != Competition.SsrcOverride.No)
        json.Add( new JProperty( keyJson_override, p.Info.Override == Competition.SsrcOverride.Always ? valJson_overrideAlways : valJson_overrideYes ) );

      json.Add( new JProperty( keyJson_seedtimes, JsonSkaterBests.ToJson( p.SeedTimes ) ) );
      json.Add( new JProperty( keyJson_pbs, JsonSkaterBests.ToJson( p.PRs ) ) );
      json.Add( new JProperty( keyJson_sbs, JsonSkaterBests.ToJson( p.SBs ) ) );

      return json;
    }

    private static JArray RaceGroupsToJson( Competition.Competition competition )
    {
      JArray json = new JArray();

      foreach (Competition.Races.RaceGroup raceGroup in competition.RaceGroups)
        json.Add( new JObject( new JProperty( keyJson_id, raceGroup.Id ),
                               new JProperty( keyJson_name, raceGroup.Name) ) );

      return json;
    }

    /// <summary>
    /// Dispatches on the runtime type of each race, in list order. A race of none of the three
    /// types is not written.
    /// </summary>
    private static JArray RacesToJson(Competition.Competition competition)
    {
      JArray json = new JArray();

      // Add the Races
      foreach (Competition.Races.Race race in competition.Races)
        if (race is Competition.Races.PairsRace.PairsRace)
          json.Add( PairsRaceToJson( (Competition.Races.PairsRace.PairsRace)race ) );
        else if (race is Competition.Races.MassStart.MassStartRace)
          json.Add( MassStartRaceToJson( (Competition.Races.MassStart.MassStartRace)race ) );
        else if (race is Competition.Races.TeamRaces.TeamRace)
          json.Add( TeamRaceToJson( (Competition.Races.TeamRaces.TeamRace)race ) );

      return json;
    }

    /// <summary>
    /// Writes a pairs race with the keys PairsRaceFromJson reads. Gender becomes ladies, men or
    /// mixed, and info is written only when not blank. revised carries date and time, e.g.
    /// 2011-09-09 14:05:00. draw and seedgroups are always written, participants and pairs only
    /// when non-empty.
    /// </summary>
    private static JObject PairsRaceToJson(Competition.Races.PairsRace.PairsRace race)
    {
      JObject json = new JObject(new JProperty( keyJson_type, "pairs" ),
                                 new JProperty( keyJson_id, race.Id ),
                                 new JProperty( keyJson_distance, race.Distance.Distance ),
                                 new JProperty( keyJson_date, Lib.DateFormatter.DBDate(race.Date) ) );

      string gender;
      switch (race.Type)
      {
        case Competition.Races.Race.RaceType.Ladies: gender = valJson_raceTypeLadies; break;
        case Competition.Races.Race.RaceType.Men: gender = valJson_raceTypeMen; break;
        default: gender = valJson_raceTypeMixed; break;
      }
      json.Add( new JProperty( "gender", gender ) );

      if (!string.IsNullOrWhiteSpace( race.Info ))
        json.Add( new JProperty( keyJson_info, race.Info ) );
      if (race.Group != null)
        json.Add( new JProperty( keyJson_group, race.Group.Id ) );

      if (race.HeatsRevisedTime.HasValue)
        json.Add( new JProperty( keyJson_revised, Lib.DateFormatter.DBDateAndTime( race.HeatsRevisedTime.Value ) ) );

      json.Add( new JProperty( keyJson_draw, PairsRaceDrawToJson( race ) ) );
      if (race.Participants.Count > 0)
        json.Add( new JProperty( keyJson_participants, RaceParticipantsToJson( race.Participants ) ) );

      json.Add( new JProperty( keyJson_seedgroups, SeedGroupsToJson(race.SeedGroups) ) );

      if (race.Pairs.Count > 0)
        json.Add( new JProperty( "pairs", PairsToJson( race.Pairs ) ) );

      return json;
    }

    /// <summary>
    /// Writes a mass start race. seedtimes carries the seed distance and helmet the first helmet
    /// number, and the start list goes under pairs to match MassStartRaceFromJson.
    /// </summary>
    private static JObject MassStartRaceToJson(Competition.Races.MassStart.MassStartRace race)
    {
      JObject json = new JObject(new JProperty( keyJson_type, valJson_typeMassStart ),
                                 new JProperty( keyJson_id, race.Id ),
                                 new JProperty( keyJson_distance, race.Distance.Distance ),
                                 new JProperty( keyJson_seedtimes, race.SeedDistance.Distance ),
                                 new JProperty( keyJson_date, Lib.DateFormatter.DBDate(race.Date) ),
                                 new JProperty( keyJson_helmet, race.HelmetFirst ) );

      string gender;
      switch (race.Type)
      {
        case Competition.Races.Race.RaceType.Ladies: gender = valJson_raceTypeLadies; break;
        case Competition.Races.Race.RaceType.Men: gender = valJson_raceTypeMen; break;
        default: gender = valJson_raceTypeMixed; break;
      }
      json.Add( new JProperty( "gender", gender ) );

      if (!string.IsNullOrWhiteSpace( race.Info ))
        json.Add( new JProperty( keyJson_info, race.Info ) );
      if (race.Group != null)
        json.Add( new JProperty( keyJson_group, race.Group.Id ) );

      if (race.HeatsRevisedTime.HasValue)
        json.Add( new JProperty( keyJson_revised, Lib.DateFormatter.DBDateAndTime( race.HeatsRevisedTime.Value ) ) );

      json.Add( new JProperty( keyJson_draw, MassStartDrawToJson( race ) ) );
      if (race.Participants.Count > 0)
        json.Add( new JProperty( keyJson_participants, RaceParticipantsToJson( race.Participants ) ) );

      if (race.StartPositions.Count > 0)
        json.Add( new JProperty( keyJson_pairs, MassStartStartListToJson( race.StartPositions ) ) );

      return json;
    }

    /// <summary>
    /// Ordered and OrderedRandom are named, and any other method is written as random.
    /// </summary>
    private static JObject PairsRaceDrawToJson( Competition.Races.PairsRace.PairsRace race )
    {
      JObject json = new JObject();

      string method;
      switch (race.DrawMethod)
      {
        case Competition.Races.PairsRace.PairDrawMethod.Ordered: method = valJson_drawMethodOrdered; break;
        case Competition.Races.PairsRace.PairDrawMethod.OrderedRandom: method = valJson_drawMethodOrderedRandom; break;
        default: method = valJson_drawMethodRandom; break;
      }
      json.Add( new JProperty( keyJson_method, method ) );
      json.Add( new JProperty( keyJson_fill, race.FillPairs ) );
      json.Add( new JProperty( keyJson_invert, race.Invert ) );

      return json;
    }

    /// <summary>
    /// SeedTime is written as ordered and every other method as random, which MassStartDrawFromJson
    /// maps back.
    /// </summary>
    private static JObject MassStartDrawToJson( Competition.Races.MassStart.MassStartRace race )
    {
      JObject json = new JObject();

      string method;
      switch (race.DrawMethod)
      {
        case Competition.Races.MassStart.MassStartDrawMethod.SeedTime: method = valJson_drawMethodOrdered; break;
        default: method = valJson_drawMethodRandom; break;
      }
      json.Add( new JProperty( keyJson_method, method ) );

      return json;
    }

    /// <summary>
    /// Each participant becomes an object holding only its competition id, which
    /// RaceParticipantsFromJson looks up again.
    /// </summary>
    private static JArray RaceParticipantsToJson( Competition.Races.RaceParticipants participants )
    {
      JArray json = new JArray();

      foreach (Competition.Races.RaceParticipant participant in participants)
        json.Add( new JObject( new JProperty( keyJson_id, participant.Participant.Id ) ) );

      return json;
    }

    /// <summary>
    /// config is always written, and groups only when there is at least one.
    /// </summary>
    private static JObject SeedGroupsToJson(Competition.Races.PairsRace.SeedGroups groups)
    {
      JObject json = new JObject();

      json.Add( new JProperty( keyJson_config, SeedGroupsConfigToJson(groups.AutoConfig) ) );

      if (groups.Count > 0)
      {
        JArray ja_groups = new JArray();
        foreach (Competition.Races.PairsRace.SeedGroup group in groups)
          ja_groups.Add( SeedGroupToJson( group ) );
        json.Add( new JProperty( keyJson_groups, ja_groups ) );
      }

      return json;
    }

    /// <summary>
    /// The name is written only when IsNameSet, and the reader then defaults it to an empty string.
    /// auto maps Gender and Single by name and every other value to size.
    /// </summary>
    private static JObject SeedGroupToJson(Competition.Races.PairsRace.SeedGroup group)
    {
      JObject json = new JObject();
      if (group.IsNameSet)
        json.Add( new JProperty( keyJson_name, group.Name ) );

      if (group.Skaters.Count > 0)
      {
        JArray ja_skaters = new JArray();
        foreach (Competition.Races.RaceParticipant skater in group.Skaters)
          ja_skaters.Add( new JObject( new JProperty( keyJson_id, skater.Participant.Id )) );
        json.Add( new JProperty( keyJson_skaters, ja_skaters ) );
      }

      if (group.AutoCreated.HasValue)
      {
        string method;
        switch (group.AutoCreated.Value)
        {
          case Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Gender: method = valJson_seedConfigMethodGender; break;
          case Competition.Races.PairsRace.SeedGroupsAutoConfig.AutoMethod.Single: method = valJson_seedConfigMethodSingle; break;
          default: method = valJson_seedConfigMethodSize; break;
        }
        json.Add( new JProperty( keyJson_auto, method ) );
      }

      return json;
    }

    /// <summary>
    /// Each pair gets its number, plus an inner or outer racer only where a skater is set. An empty
    /// lane is simply absent, which PairsFromJson reads back as a null side.
    /// </summary>
    private static JArray PairsToJson(Competition.Races.PairsRace.Pairs pairs)
    {
      JArray json = new JArray();

      foreach (Competition.Races.PairsRace.Pair pair in pairs)
      {
        JObject jPair = new JObject(new JProperty(keyJson_number, pair.Number));
        // None is left out: it is the value that the reader's default of 0 gives.
        if (pair.Quad != Competition.Races.PairsRace.Pair.QuadFlag.None)
          jPair.Add( new JProperty( keyJson_quad, (int)pair.Quad ) );

        if (pair.InnerRacer.Skater != null)
          jPair.Add( new JProperty( keyJson_inner, RacerToJson( pair.InnerRacer ) ) );
        if (pair.OuterRacer.Skater != null)
          jPair.Add( new JProperty( keyJson_outer, RacerToJson( pair.OuterRacer ) ) );

        json.Add( jPair );
      }

      return json;
    }

    /// <summary>
    /// number and helmet are always written. The skater object, nested under skater, is written
    /// only when the position has one.
    /// </summary>
    private static JArray MassStartStartListToJson( Competition.Races.MassStart.StartPositions positions )
    {
      JArray json = new JArray();

      foreach (Competition.Races.MassStart.StartPosition position in positions)
      {
        JObject jposition = new JObject( new JProperty( keyJson_number, position.Number ),
                                         new JProperty( keyJson_helmet, position.Racer.Helmet ) );

        if (position.Racer.Skater != null)
          jposition.Add( new JProperty( keyJson_skater, RacerToJson( position.Racer ) ) );

        json.Add( jposition );
      }

      return json;
    }

    /// <summary>
    /// Callers pass only racers that have a skater, because Skater.Participant is used without a
    /// check. time is written only when TimeValid, and flag only for DNS, DNF, DQ or WDR, so None
    /// produces no flag key.
    /// </summary>
    private static JObject RacerToJson( Competition.Races.Racer racer )
    {
      JObject json = new JObject( new JProperty( keyJson_skater, racer.Skater.Participant.Id ) );

      if (racer.TimeValid)
        json.Add( new JProperty( keyJson_time, racer.Time.TimeStr ) );

      string flag;
      switch (racer.Flag)
      {
        case Competition.Races.Racer.Flags.DNS: flag = valJson_racerFlagDNS; break;
        case Competition.Races.Racer.Flags.DNF: flag = valJson_racerFlagDNF; break;
        case Competition.Races.Racer.Flags.DQ: flag = valJson_racerFlagDQ; break;
        case Competition.Races.Racer.Flags.WDR: flag = valJson_racerFlagWDR; break;
        default: flag = null; break;
      }
      if (flag != null)
        json.Add( new JProperty( keyJson_flag, flag ) );

      return json;
    }

    private static JObject TeamRaceToJson( Competition.Races.TeamRaces.TeamRace race )
    {
      // TeamPursuit is written as teampursuit and any other category as teamsprint. firstnumber
      // comes from race.Teams.NumberStart.
      JObject json = new JObject( new JProperty( keyJson_type, race.Distance.Category == Data.RaceDistance.DistanceCategory.TeamPursuit ? valJson_typeTeamPursuit : valJson_typeTeamSprint ),
                                  new JProperty( keyJson_id, race.Id ),
                                  new JProperty( keyJson_distance, race.Distance.Distance ),
                                  new JProperty( keyJson_date, Lib.DateFormatter.DBDate( race.Date ) ),
                                  new JProperty( keyJson_firstnumber, race.Teams.NumberStart ) );

      string gender;
      switch (race.Type)
      {
        case Competition.Races.Race.RaceType.Ladies: gender = valJson_raceTypeLadies; break;
        case Competition.Races.Race.RaceType.Men: gender = valJson_raceTypeMen; break;
        default: gender = valJson_raceTypeMixed; break;
      }
      json.Add( new JProperty( "gender", gender ) );

      if (!string.IsNullOrWhiteSpace( race.Info ))
        json.Add( new JProperty( keyJson_info, race.Info ) );
      if (race.Group != null)
        json.Add( new JProperty( keyJson_group, race.Group.Id ) );

      if (race.HeatsRevisedTime.HasValue)
        json.Add( new JProperty( keyJson_revised, Lib.DateFormatter.DBDateAndTime( race.HeatsRevisedTime.Value ) ) );
      if (race.Participants.Count > 0)
        json.Add( new JProperty( keyJson_participants, RaceParticipantsToJson( race.Participants ) ) );
      if (race.Teams.Count > 0)
        json.Add( new JProperty( keyJson_teams, TeamsToJson( race.Teams ) ) );

      if (race.Pairs.Count > 0)
        json.Add( new JProperty( "pairs", TeamPairsToJson( race.Pairs ) ) );

      return json;
    }

    /// <summary>
    /// skaters is always written for each team, even when it is empty.
    /// </summary>
    private static JArray TeamsToJson( Competition.Races.TeamRaces.Teams teams )
    {
      JArray json = new JArray();

      foreach (Competition.Races.TeamRaces.Team team in teams)
        json.Add( new JObject( new JProperty( keyJson_number, team.Number ),
                               new JProperty( keyJson_name, team.Name ),
                               new JProperty( keyJson_skaters, TeamSkatersToJson( team.Skaters ) ) ) );
      return json;
    }

    /// <summary>
    /// Positions without a skater are skipped, so empty positions do not appear in the array.
    /// </summary>
    private static JArray TeamSkatersToJson( Competition.Races.TeamRaces.TeamSkaters skaters )
    {
      JArray json = new JArray();

      foreach (Competition.Races.TeamRaces.TeamSkater skater in skaters)
        if (skater.Skater != null)
          json.Add( new JObject( new JProperty( keyJson_position, skater.Position ),
                                 new JProperty( keyJson_skater, skater.Skater.Participant.Id ) ) );

      return json;
    }

    /// <summary>
    /// Mirrors PairsToJson, with finishing and crossing teams. Each side is written only when a
    /// team is set.
    /// </summary>
    private static JArray TeamPairsToJson( Competition.Races.TeamRaces.TeamPairs pairs )
    {
      JArray json = new JArray();

      foreach (Competition.Races.TeamRaces.TeamPair pair in pairs)
      {
        JObject jPair = new JObject( new JProperty( keyJson_number, pair.Number ) );

        if (pair.FinishingRacer.Team != null)
          jPair.Add( new JProperty( keyJson_finishing, TeamRacerToJson( pair.FinishingRacer ) ) );
        if (pair.CrossingRacer.Team != null)
          jPair.Add( new JProperty( keyJson_crossing, TeamRacerToJson( pair.CrossingRacer ) ) );

        json.Add( jPair );
      }

      return json;
    }

    /// <summary>
    /// Works like RacerToJson, but the team key holds the team number that TeamRacerFromJson
    /// resolves through race.Teams.
    /// </summary>
    private static JObject TeamRacerToJson( Competition.Races.TeamRaces.TeamRacer racer )
    {
      JObject json = new JObject( new JProperty( keyJson_team, racer.Team.Number ) );

      if (racer.TimeValid)
        json.Add( new JProperty( keyJson_time, racer.Time.TimeStr ) );

      string flag;
      switch (racer.Flag)
      {
        case Competition.Races.Racer.Flags.DNS: flag = valJson_racerFlagDNS; break;
        case Competition.Races.Racer.Flags.DNF: flag = valJson_racerFlagDNF; break;
        case Competition.Races.Racer.Flags.DQ: flag = valJson_racerFlagDQ; break;
        case Competition.Races.Racer.Flags.WDR: flag = valJson_racerFlagWDR; break;
        default: flag = null; break;
      }
      if (flag != null)
        json.Add( new JProperty( keyJson_flag, flag ) );

      return json;
    }

    #endregion
  }
}
