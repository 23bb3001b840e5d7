/*
 * Keeps a copy of a pairs race so an editor can detect changes and undo them. Besides the scalar
 * settings and the participant ids, it copies the seed group auto configuration, each seed group
 * (name, skater ids, auto-created method) and each pair (quad flag, heat flag and two racer
 * snapshots). HasChanges checks the scalars, the participant set, the auto configuration, the seed
 * groups and then the pairs, and PairsRevised reuses the pair check. Restore rebuilds the race in
 * place, participants first, because seed groups and pairs both look skaters up in the rebuilt
 * participant list.
 */
using System;
using System.Collections.Generic;
using Vitesse.Competition.Races.PairsRace;

namespace Vitesse.UI.Controllers.BackingData {
  internal class PairsRaceBackup {

    private PairsRace Original { get; set; }
    private Data.RaceDistance Distance { get; set; }
    private Competition.Races.Race.RaceType Type { get; set; }
    private DateTime Date { get; set; }
    private string Info { get; set; }
    private SeedGroupsAutoConfig AutoConfig { get; set; }
    private PairDrawMethod DrawMethod { get; set; }
    private bool FillPairs { get; set; }
    private DateTime? HeatsRevisedTime { get; set; }

    private List<uint> Participants { get; set; }
    private List<SeedGroupBackup> SeedGroups { get; set; }
    private List<PairBackup> Pairs { get; set; }

    public PairsRaceBackup(PairsRace original) {
      Original = original;
      //Grab a copy of all the basic properties
      Distance = original.Distance;
      Type = original.Type;
      Date = original.Date;
      Info = original.Info;
      DrawMethod = original.DrawMethod;
      FillPairs = original.FillPairs;
      HeatsRevisedTime = original.HeatsRevisedTime;

      //Grab ID's of participants, since we only want to compare the outer simple stuff
      Participants = new List<uint>();
      foreach (Competition.Races.RaceParticipant participant in original.Participants)
        Participants.Add(participant.Participant.Id);

      // The auto configuration is held as its own instance built from the race's, not as a
      // reference to the race's object.
      AutoConfig = new SeedGroupsAutoConfig(original.SeedGroups.AutoConfig);
      SeedGroups = new List<SeedGroupBackup>();
      foreach (SeedGroup group in original.SeedGroups)
        SeedGroups.Add(new SeedGroupBackup(group));

      //Backup heat lists as well
      Pairs = new List<PairBackup>();
      foreach (Pair pair in original.Pairs)
        Pairs.Add(new PairBackup(pair));
    }

    public bool HasChanges {
      get {
        if (Distance != Original.Distance
         || Type != Original.Type
         || !Date.Equals(Original.Date)
         || !Info.Equals(Original.Info)
         || DrawMethod != Original.DrawMethod
         || FillPairs != Original.FillPairs)
          return true;
        // The counts must match and every saved id must still be present, so the order of
        // participants is ignored.
        if (Participants.Count != Original.Participants.Count)
          return true;
        foreach (uint id in Participants)
          if (!Original.Participants.Contains(id)) return true;
        if (AutoConfig != Original.SeedGroups.AutoConfig) return true;//Note that this is not the RaceAutoConfiguration class, which is not property oriented
        // Seed groups are compared by index, each by name and member set. The count check first
        // keeps index inside SeedGroups.
        if (SeedGroups.Count != Original.SeedGroups.Count) return true;
        if (SeedGroups.Count > 0) {
          int index = 0;
          foreach (SeedGroup group in Original.SeedGroups) {
            if (!SeedGroups[index].IdenticalTo(group)) return true;
            index++;
          }
        }
        return PairsChanged;

      }
    }

    public bool PairsChanged {//Had to factor out from pairsChanged to use in pairsRevised
      get {
        //Compare pair list
        if (Pairs.Count != Original.Pairs.Count) return true;
        if (Pairs.Count > 0) {
          int index = 0;
          // Pairs are matched by index, so reordering pairs counts as a change.
          foreach (Pair pair in Original.Pairs) {
            if (!Pairs[index].IdenticalTo(pair))
              return true;
            index++;
          }
        }
        return false;
      }
    }

    public bool PairsRevised {
      get {
        //If not populated, not revised, regardless of original
        if (Pairs.Count == 0) return false;
        // Example: a backup taken with no pairs, after which 6 pairs are drawn, makes PairsChanged
        // true but this property false.
        return PairsChanged;
      }
    }

    public void Restore() {
      //Used to hold participants who have missing entries
      List<uint> missingParticipant = new List<uint>();
      //Reset to backed up entries
      Original.Pairs.Clear();
      Original.SeedGroups.Clear();
      Original.Participants.Clear();
      Original.Distance = Distance;
      Original.Type = Type;
      Original.Date = Date;
      Original.Info = Info;
      Original.DrawMethod = DrawMethod;
      Original.FillPairs = FillPairs;
      Original.HeatsRevisedTime = HeatsRevisedTime;

      //Restore participants
      foreach (uint id in Participants) {
        // Missing ids are collected so the seed group and pair loops below skip them instead of
        // indexing Original.Participants with an id that was not added back.
        if (Original.Competition.Participants.Contains(id))
          Original.Participants.Add(Original.Competition.Participants[id]);
        else missingParticipant.Add(id);
      }

      // Each group is rebuilt as a new SeedGroup holding only its surviving skaters, cast back to
      // PairsRaceParticipant, together with its saved AutoCreated value.
      foreach (SeedGroupBackup groupBackup in SeedGroups) {
        SeedGroup group = new SeedGroup(groupBackup.Name);
        foreach (uint id in groupBackup.Skaters)
          if (!missingParticipant.Contains(id))
            group.Skaters.Add((PairsRaceParticipant)Original.Participants[id]);
        group.AutoCreated = groupBackup.AutoCreated;
        Original.SeedGroups.Add(group);
      }
      Original.SeedGroups.AutoConfig = AutoConfig;

      //Restore the pairs
      foreach (PairBackup pairBackup in Pairs) {
        // Every saved pair gets a new pair, in order, with its quad flag. Each lane is filled only
        // if it had a skater who is still a participant. ClearEmpty runs once all lanes are set.
        Pair pair = Original.Pairs.Add(null, null);
        pair.Quad = pairBackup.Quad;
        if (pairBackup.InnerRacer.Skater != 0 && !missingParticipant.Contains(pairBackup.InnerRacer.Skater)) {
          // As with seed groups, pair racers are checked against the missing list, so a skater
          // removed from the competition is skipped instead of looked up.
          pair.InnerRacer.Skater = Original.Participants[pairBackup.InnerRacer.Skater];
          pair.InnerRacer.Time.TimeInt = pairBackup.InnerRacer.Time.TimeInt;
          pair.InnerRacer.Flag = pairBackup.InnerRacer.Flag;
        }
        // The outer lane follows the same rule on its own, so a pair can come back with only one
        // skater when the other was removed from the competition.
        if (pairBackup.OuterRacer.Skater != 0 && !missingParticipant.Contains(pairBackup.OuterRacer.Skater)) {
          pair.OuterRacer.Skater = Original.Participants[pairBackup.OuterRacer.Skater];
          pair.OuterRacer.Time.TimeInt = pairBackup.OuterRacer.Time.TimeInt;
          pair.OuterRacer.Flag = pairBackup.OuterRacer.Flag;
        }
      }
      Original.Pairs.ClearEmpty();
    }


    private class SeedGroupBackup {
      public string Name { get; private set; }
      public List<uint> Skaters { get; private set; }
      public SeedGroupsAutoConfig.AutoMethod? AutoCreated { get; private set; }

      public SeedGroupBackup(SeedGroup original) {
        Name = original.Name;
        Skaters = new List<uint>();
        foreach (Competition.Races.RaceParticipant skater in original.Skaters)
          Skaters.Add(skater.Participant.Id);
        AutoCreated = original.AutoCreated;
      }

      /// <summary>
      /// Members are compared as a set: the names must match, the counts must be equal, and each
      /// current skater's id must be in the backup. Order within the group and AutoCreated do not
      /// affect the result.
      /// </summary>
      public bool IdenticalTo(SeedGroup group) {
        if (!Name.Equals(group.Name)) return false;
        if (Skaters.Count != group.Skaters.Count) return false;
        foreach (Competition.Races.RaceParticipant skater in group.Skaters)
          if (!Skaters.Contains(skater.Participant.Id)) return false;
        return true;
      }
    }

    private class PairBackup {//Used to hold information about a heat, for backup

      public Pair.QuadFlag Quad { get; private set; }

      public RacerBackup InnerRacer { get; private set; }

      public RacerBackup OuterRacer { get; private set; }

      //Semi-pairs involve splitting the flag between both racers. We can't do that with flags,
      //so we stick the flag (if any) into the pair structure as a whole
      public Competition.Races.Heat.Flags Flag { get; private set; }

      public PairBackup(Pair original) {
        Quad = original.Quad;
        InnerRacer = new RacerBackup(original.InnerRacer);
        OuterRacer = new RacerBackup(original.OuterRacer);
        Flag = original.Flag;
      }

      /// <summary>
      /// Lanes are compared inner to inner and outer to outer, so swapping the two skaters of a
      /// pair counts as a change.
      /// </summary>
      public bool IdenticalTo(Pair pair) {
        if (Quad != pair.Quad) return false;
        if (Flag != pair.Flag) return false;
        if (!InnerRacer.IdenticalTo(pair.InnerRacer)) return false;
        if (!OuterRacer.IdenticalTo(pair.OuterRacer)) return false;
        return true;
      }
    }

    private class RacerBackup {
      public uint Skater { get; private set; }
      public Data.Time Time { get; private set; }
      public Competition.Races.Racer.Flags Flag { get; private set; }

      /// <summary>
      /// A null skater is stored as id 0, and both IdenticalTo and Restore read 0 as an empty lane.
      /// </summary>
      public RacerBackup(Competition.Races.Racer original) {
        if (original.Skater != null) Skater = original.Skater.Participant.Id;
        else Skater = 0;
        Time = new Data.Time(original.Time);
        Flag = original.Flag;
      }

      /// <summary>
      /// An empty lane never matches a filled one, and two filled lanes need the same participant
      /// id. Two empty lanes match when their time and flag are equal.
      /// </summary>
      public bool IdenticalTo(Competition.Races.Racer racer) {
        if (Skater == 0 && racer.Skater != null) return false;
        if (racer.Skater == null && Skater != 0) return false;
        if (racer.Skater != null && Skater != racer.Skater.Participant.Id) return false;
        if (!Time.Equals(racer.Time)) return false;
        if (Flag != racer.Flag) return false;
        return true;
      }
    }

  }
}
