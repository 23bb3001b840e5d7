/*
 * Keeps a copy of a mass start race so an editor can tell whether it was changed and roll it back.
 * The constructor copies the scalar settings, keeps participants as ids, and stores each start
 * position's racer as a RacerBackup. HasChanges checks the scalar settings, then the participant
 * set, then the start list position by position, and StartListRevised reuses that start list
 * check. Restore writes all of it back into the same race object, adding participants before start
 * positions because each position looks its skater up in the rebuilt participant list.
 */
using System;
using System.Collections.Generic;
using Vitesse.Competition.Races.MassStart;

namespace Vitesse.UI.Controllers.BackingData {

  internal class MassStartBackup {
    private MassStartRace Original { get; set; }
    private Data.RaceDistance Distance { get; set; }
    private Competition.Races.Race.RaceType Type { get; set; }
    private DateTime Date { get; set; }
    private string Info { get; set; }
    private MassStartDrawMethod DrawMethod { get; set; }
    private DateTime? HeatsRevisedTime { get; set; }

    private List<uint> Participants { get; set; }
    private List<PositionBackup> StartPositions { get; set; }

    public MassStartBackup(MassStartRace original) {
      Original = original;
      //Grab a copy of all the basic properties
      Distance = original.Distance;
      Type = original.Type;
      Date = original.Date;
      Info = original.Info;
      DrawMethod = original.DrawMethod;
      HeatsRevisedTime = original.HeatsRevisedTime;

      //Grab ID's of participants, since we only want to compare the outer simple stuff
      Participants = new List<uint>();
      foreach (Competition.Races.RaceParticipant participant in original.Participants)
        Participants.Add(participant.Participant.Id);

      //Backup heat lists as well
      StartPositions = new List<PositionBackup>();
      foreach (Competition.Races.MassStart.StartPosition position in original.StartPositions)
        StartPositions.Add(new PositionBackup(position));
    }

    public bool HasChanges {
      get {
        if (Distance != Original.Distance
         || Type != Original.Type
         || !Date.Equals(Original.Date)
         || !Info.Equals(Original.Info)
         || DrawMethod != Original.DrawMethod)
          return true;
        // The counts must match and every saved id must still be in the race, so the order of
        // participants does not matter.
        if (Participants.Count != Original.Participants.Count)
          return true;
        foreach (uint id in Participants)
          if (!Original.Participants.Contains(id)) return true;
        return StartListChanged;
      }
    }

    private bool StartListChanged {//Factored out from HasChanges to use in StartListRevised
      get {
        //Compare start list
        if (StartPositions.Count != Original.StartPositions.Count) return true;
        if (StartPositions.Count > 0) {
          int index = 0;
          // Positions are matched by index, so swapping two skaters counts as a change. The count
          // check above keeps index inside StartPositions.
          foreach (StartPosition position in Original.StartPositions) {
            if (!StartPositions[index].IdenticalTo(position))
              return true;
            index++;
          }
        }
        return false;
      }
    }

    public bool StartListRevised {
      get {
        //If not populated, not revised, regardless of original
        if (StartPositions.Count == 0) return false;
        // Example: a backup taken before any start list existed has 0 positions, so a list of 10
        // drawn later gives false here, while HasChanges still gives true.
        return StartListChanged;
      }
    }

    public void Restore() {
      //Used to hold participants who have missing entries
      List<uint> missingParticipant = new List<uint>();
      //Reset to backed up entries
      Original.StartPositions.Clear();
      // Both lists are cleared first, so Restore replaces the current contents instead of merging
      // with edits.
      Original.Participants.Clear();
      Original.Distance = Distance;
      Original.Type = Type;
      Original.Date = Date;
      Original.Info = Info;
      Original.DrawMethod = DrawMethod;
      Original.HeatsRevisedTime = HeatsRevisedTime;

      //Restore participants
      foreach (uint id in Participants) {
        // An id that is no longer in the competition is recorded as missing, so the start position
        // loop leaves its slot empty instead of looking it up.
        if (Original.Competition.Participants.Contains(id))
          Original.Participants.Add(Original.Competition.Participants[id]);
        else missingParticipant.Add(id);
      }

      //Restore the start positions
      foreach (PositionBackup positionBackup in StartPositions) {
        // Every saved position gets a new slot, in the same order. Skater, time and flag are set
        // only when the saved skater is non-zero and not missing.
        StartPosition position = Original.StartPositions.Add(null, 0);
        if (positionBackup.Racer.Skater != 0 && !missingParticipant.Contains(positionBackup.Racer.Skater)) {
          position.Racer.Skater = Original.Participants[positionBackup.Racer.Skater];
          position.Racer.Time.TimeInt = positionBackup.Racer.Time.TimeInt;
          position.Racer.Flag = positionBackup.Racer.Flag;
        }
      }
      Original.StartPositions.ClearEmpty();
    }

    private class PositionBackup {//Used to hold information about a start position, for backup

      public RacerBackup Racer { get; private set; }

      public PositionBackup(StartPosition original) {
        Racer = new RacerBackup(original.Racer);
      }

      public bool IdenticalTo(StartPosition position) {
        return Racer.IdenticalTo(position.Racer);
      }
    }

    private class RacerBackup {
      public uint Skater { get; private set; }
      public Data.Time Time { get; private set; }
      public Competition.Races.Racer.Flags Flag { get; private set; }

      public RacerBackup(Competition.Races.Racer original) {
        // A null skater is stored as 0, and both IdenticalTo and Restore read 0 as an empty slot.
        if (original.Skater != null) Skater = original.Skater.Participant.Id;
        else Skater = 0;
        Time = new Data.Time(original.Time);
        Flag = original.Flag;
      }

      public bool IdenticalTo(Competition.Races.Racer racer) {
        // An empty slot never matches a filled one, and two filled slots must hold the same
        // participant id. Two empty slots match when their time and flag are equal.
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
