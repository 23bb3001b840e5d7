/*
 * Links competition participants to races. RaceParticipant wraps one participant for one race,
 * exposes the seed time and display strings, and re-raises changes from the participant, its info
 * and the race as its own notifications. RaceParticipants keys these wrappers by participant Id
 * and creates them through the race's ParticipantAlloc. On add and remove it keeps the
 * participant's own race list in step. Removal also releases any assigned racer and runs the
 * wrapper's cleanup hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Vitesse.Competition.Races;
using Vitesse.Data;
using Vitesse.Lib;
using Vitesse.Server;

namespace Vitesse.Competition.Races
{
	// This is per race, skater info is in participant
	class RaceParticipant : System.ComponentModel.INotifyPropertyChanged
	{

		public Race Race { get; private set; }

		public Skaters.Participant Participant { get; private set; }

		public RaceParticipant(Race race, Skaters.Participant participant)
		{
			this.Race = race;
			// This subscription makes SeedTime re-notify whenever the race's seed distance
			// changes.
			race.SeedDistanceChanged += Race_SeedDistanceChanged;

			Participant = participant;

			Participant.PropertyChanged += Participant_PropertyChanged;
			Participant.Info.PropertyChanged += ParticipantInfo_PropertyChanged;
		}



        public Time SeedTime
        {
            get
            {
                // Looks up the participant's seed entry for the race's current SeedDistance, so
                // the value follows seed distance changes.
                return Participant.SeedTimes[Race.SeedDistance].Time;
            }
        }


        public String DisplayName
		{
			get
			{
				// Builds the race number, the name, then the org in parentheses; number 12, name A
				// and org B give "12 A (B)".
				return Participant.RaceNumber.ToString() +  " " + Participant.Info.Name + " (" + Participant.Info.Org + ")";
			}
		}

		public string NameAndCountry
		{
			get
			{
				return Participant.Info.Name + " (" + Participant.Info.Org + ")";
			}
		}

		private void ParticipantInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A Name or Country change refreshes both display strings.
			switch(e.PropertyName)
			{
				case "Name":
				case "Country":
					OnPropertyChanged("DisplayName");
					OnPropertyChanged("NameAndCountry");
					break;
				default:
					break;
			}
		}

		private void Participant_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Only the race number matters here, since NameAndCountry does not include it.
				case "RaceNumber":
					OnPropertyChanged("DisplayName");
					break;
				default:
					break;
			}
		}


		Racer racer;
		public Racer Racer
		{
			get
			{
				return racer;
			}
			set
			{
				if (racer != value)
				{

					Racer oldRacer = racer;
					// The field is null while the old racer's Skater is being cleared, so any code
					// reached from that setter sees this participant without a racer. Only then is
					// the new racer stored.
					racer = null;
					if (oldRacer != null)
					{
						oldRacer.Skater = null;
					}

					racer = value;

					OnPropertyChanged();
				}
			}

		}


		#region cleanup
		/// <summary>
		/// Called by RaceParticipants.Remove after the racer is released. The base version does
		/// nothing.
		/// </summary>
		public virtual void RemoveCleanup()
		{
		}

		private void Race_SeedDistanceChanged(Race race, Race.DistanceChangedEventArgs args)
		{
			OnPropertyChanged("SeedTime");
		}

		public bool Male
		{
			get
			{
				return Participant.Male;
			}
		}

		#region INotifyPropertyChanged
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}
		#endregion
	}


	#endregion
	/// <summary>
	/// Keyed by participant Id, so a participant appears at most once per race.
	/// </summary>
	class RaceParticipants : System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Generic.IEnumerable<RaceParticipant>
	{
		private Dictionary<uint, RaceParticipant> participants;

		public Race Race { get; private set; }

		public RaceParticipants(Race race)
		{
			this.Race = race;

			participants = new Dictionary<uint, RaceParticipant>();

		}


		public RaceParticipant Add(Skaters.Participant participant)
		{
			RaceParticipant p;
			// For an Id that is already present, the existing wrapper is returned and no event is
			// raised.
			if (!participants.TryGetValue(participant.Id, out p))
			{
				p = Race.ParticipantAlloc(participant);
				participants.Add(p.Participant.Id, p);
				participant.AddRace(Race);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, p));
			}
			return p;

		}

		public void Remove(RaceParticipant participant)
		{
			// The index must be read before the dictionary removal. Afterwards IndexOf would no
			// longer find the entry and would return Count.
			int index = IndexOf(participant);

			participants.Remove(participant.Participant.Id);
			participant.Participant.RemoveRace(Race);

			if(participant.Racer != null)
			{
				// Going through the Racer setter also clears the old racer's Skater.
				participant.Racer = null;
			}

			participant.RemoveCleanup();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, participant, index));
		}

		public void Remove(Skaters.Participant participant)
		{
			RaceParticipant p;
			// A participant that is not in this race is ignored.
			if (participants.TryGetValue(participant.Id, out p))
			{
				Remove(p);
			}
		}

        public void Clear()
		{
			// Takes the first value on each pass instead of using foreach, because Remove changes
			// the dictionary and would break an enumeration over it.
			while(participants.Values.Count > 0)
			{
				var participant = participants.Values.First();
				Remove(participant);
			}
		}


		/// <summary>
		/// The argument names the gender to remove, not the one to keep. Matches are collected
		/// first and removed afterwards, because removing inside the first loop would break the
		/// enumeration.
		/// </summary>
		public void RemoveByGender(bool male)
		{
			List<RaceParticipant> remove = new List<RaceParticipant>();
			foreach(var participant in participants.Values)
			{
				if (participant.Participant.Male == male)
				{
					remove.Add(participant);
				}
			}

			foreach(var participant in remove)
			{
				Remove(participant);
			}
		}

		public RaceParticipant this[uint id]
		{
			get
			{
				// Throws KeyNotFoundException for an Id that is not in the race; Contains can
				// check first.
				return participants[id];
			}
		}


        public bool Contains(uint id)
        {
            return participants.ContainsKey(id);
        }


		public int Count
		{
			get
			{
				return participants.Count;
			}
		}

		// Check if we have club info for any of these competition participants
		public bool HaveClubs
		{
			get
			{
				// True when at least one participant has a non-blank Club, and false for an empty
				// race.
				return (from p in participants.Values where !String.IsNullOrWhiteSpace(p.Participant.Info.Club) select p.Participant.Info.Club).Count() > 0;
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


		public IEnumerator<RaceParticipant> GetEnumerator()
		{
			return participants.Values.GetEnumerator();
		}

		private System.Collections.IEnumerator GetEnumeratorT()
		{
			return this.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorT();
		}

		private int IndexOf(RaceParticipant t)
		{
			// Counts the entries enumerated before t. For a participant that is not present it
			// returns Count.
			return this.TakeWhile(x => x != t).Count();
		}
    }
}
