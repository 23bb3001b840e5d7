/*
 * Abstract base for a race in a competition. It owns a distance, type, date, info text, an
 * optional group and a per-race participant collection. Each setter compares the old and new
 * values. On a change it raises a typed event carrying both values, then PropertyChanged, then a
 * batch of name notifications, because the composite name strings are built from these values.
 * Changing the type removes participants of the wrong gender. Joining a group turns the group's
 * renames into name notifications here. CompareTo orders races by date, distance and Id.
 * Subclasses supply heat clearing and may replace participant allocation and the seed distance.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

using Vitesse.Data;

using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races
{
	abstract class Race : INotifyPropertyChanged, IComparable<Race>
    {
        public Competition Competition { get; private set; }
        public ushort Id { get; private set; }
        public RaceParticipants Participants { get; private set; }

        private RaceDistance distance;
        private RaceType type;
        private DateTime date;
        private string info;
        private RaceGroup group;
        private DateTime? heatsRevisedTime;
        /// <summary>
        /// When true, the base SeedDistance is the same as Distance, so a distance change also
        /// raises SeedDistanceChanged and a SeedDistance notification. It is assigned first so the
        /// Distance setter below already sees it.
        /// </summary>
        private bool RaceDistanceIsSeed { get; set; }

        public Race(Competition competition, RaceDistance distance, RaceType type,
                            DateTime? date = null, string info = "", ushort id = 0, RaceGroup group = null, bool raceDistanceIsSeed = true)
        {
            this.RaceDistanceIsSeed = raceDistanceIsSeed;

            this.Competition = competition;
            // make sure this is here before calling setter

            this.Id = Competition.Races.IdAlloc(id);

            this.Distance = distance;

            // The Type setter calls InvalidParticipantsRemove. In the base version that does
            // nothing here, because Participants stays null until the last line of the
            // constructor.
            this.Type = type;

            // A null date falls back to the competition's start date. The Date setter then keeps
            // only its calendar day.
            this.Date = date == null ? Competition.StartDate : (DateTime)date;
            this.Info = info;

            // A race joins a group through the group's Races collection. That collection assigns
            // Group on this race, which subscribes to the group's name changes.
            if (group != null)
            {
                group.Races.Add(this);
            }


            // Created last, so during the setters above Participants is still null.
            Participants = new RaceParticipants(this);
        }

        public RaceDistance Distance
        {
            get
            {
                return distance; 
            }

            set
            {
                // Uses the RaceDistance != operator. On a change, DistanceChanged fires first with
                // the old and new values, followed by the property and name notifications.
                if(distance != value)
                {
                    RaceDistance oldDistance = distance;
                    distance = value;
                    OnDistanceChanged(oldDistance, distance);
                    OnPropertyChanged();
                    OnNameChanged();
                    if (RaceDistanceIsSeed)
                    {
                        OnSeedDistanceChanged(oldDistance, distance);
                        OnPropertyChanged("SeedDistance");
                    }
                }
            }
        }


        // base class, use distance
        public virtual RaceDistance SeedDistance
        {
            get
            {
                return distance;
            }
            // Writing is rejected here with NotSupportedException. Only an override can make the
            // seed distance writable.
            set
            {
                throw new NotSupportedException();
            }

        }


        public RaceType Type
        {
            get
            {
                return type; 
            }
            set
            {
                // Participants that no longer fit are removed before TypeChanged is raised, so
                // handlers already see the filtered participant list.
                if(!type.Equals(value))
                {
                    RaceType oldValue = type;
                    type = value;
                    InvalidParticipantsRemove();
                    OnTypeChanged(oldValue, type);
                    OnPropertyChanged();
                    OnNameChanged();
                }
            }
        }
        
        
        
        public DateTime Date
        {
            get
            {
                return date; 
            }
            set
            {
                if(!date.Equals(value))
                {
                    DateTime oldValue = date;
                    // The check above compares the full incoming value, but only the day is
                    // stored. For example, assigning 14:30 on the stored day passes the check and
                    // raises DateChanged with the same day as both old and new value.
                    date = value.Date; //remove time precision.
                    OnDateChanged(oldValue, date);
                    OnPropertyChanged();
                    OnNameChanged();
                }
            }
        }


        public string Info
        {
            get { return info; }
            set
            {
                // SetField already raises the Info notification. The name notifications follow
                // only when the text really changed.
                if(SetField(ref info, value))
                {
                    OnNameChanged();
                }
            }
        }


        public DateTime? HeatsRevisedTime
        {
            get { return heatsRevisedTime; }
            set { SetField(ref heatsRevisedTime, value); }
        }



        /// <summary>
        /// Setting this only moves the name subscription and raises notifications. Membership in
        /// the group's race list is maintained by RaceGroupRaces, which assigns this property
        /// itself.
        /// </summary>
        public RaceGroup Group
        {
            get
            {
                return group;
            }
            set
            {
                if (group != value)
                {
                    // Unhooking the previous group before hooking the new one keeps the race
                    // listening to a single group. Otherwise renames of a group it left would
                    // still refresh its names.
                    if(group != null)
					{
                        group.PropertyChanged -= Group_PropertyChanged;
					}

                    group = value;
                    if (group != null)
                    {
                        group.PropertyChanged += Group_PropertyChanged;
                    }
                    OnPropertyChanged();
                    OnNameChanged();
                }
            }
        }

        void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename of the group changes this race's name strings.
            if(e.PropertyName == "Name")
            {
                OnNameChanged();
            }
        }

        //  Distance Changed

        public delegate void DistanceChangedHandler(Race race, DistanceChangedEventArgs args);

        public class DistanceChangedEventArgs : RaceChangedEventArgs<RaceDistance>
        {
            public DistanceChangedEventArgs(RaceDistance oldValue, RaceDistance newValue) : base(oldValue, newValue)
            {
            }
        }


        public event DistanceChangedHandler DistanceChanged;
        void OnDistanceChanged(RaceDistance oldValue, RaceDistance newValue)
        {
            if (DistanceChanged != null)
            {
                DistanceChanged(this, new DistanceChangedEventArgs(oldValue, newValue));
            }
        }


        /// <summary>
        /// Called by RaceParticipants.Add to create the per-race wrapper. A subclass can override
        /// it to return a derived RaceParticipant.
        /// </summary>
        public virtual RaceParticipant ParticipantAlloc(Participant participant)
        {
            return new RaceParticipant(this, participant);
        }


        public event SeedDistanceChangedHandler SeedDistanceChanged;

        public delegate void SeedDistanceChangedHandler(Race race, DistanceChangedEventArgs args);

        /// <summary>
        /// Protected so that subclasses with their own seed distance can raise the event
        /// themselves.
        /// </summary>
        protected void OnSeedDistanceChanged(RaceDistance oldValue, RaceDistance newValue)
        {
            if (SeedDistanceChanged != null)
            {
                SeedDistanceChanged(this, new DistanceChangedEventArgs(oldValue, newValue));
            }
        }

        public event TypeChangedHandler TypeChanged;

        public delegate void TypeChangedHandler(Race race, TypeChangedEventArgs args);

        public class TypeChangedEventArgs : RaceChangedEventArgs<RaceType>
        {
            public TypeChangedEventArgs(RaceType oldValue, RaceType newValue) : base(oldValue, newValue)
            {
            }
        }

        void OnTypeChanged(RaceType oldValue, RaceType newValue)
        {
            if (TypeChanged != null)
            {
                TypeChanged(this, new TypeChangedEventArgs(oldValue, newValue));
            }
        }


        public event DateChangedHandler DateChanged;

        public delegate void DateChangedHandler(Race race, DateChangedEventArgs args);

        public class DateChangedEventArgs : RaceChangedEventArgs<DateTime>
        {
            public DateChangedEventArgs(DateTime oldValue, DateTime newValue) : base(oldValue, newValue)
            {
            }
        }

        void OnDateChanged(DateTime oldValue, DateTime newValue)
        {
            if (DateChanged != null)
            {
                DateChanged(this, new DateChangedEventArgs(oldValue, newValue));
            }
        }





        /// <summary>
        /// Shared payload of the distance, type and date events, carrying the value before and
        /// after the change.
        /// </summary>
        public class RaceChangedEventArgs<T>
		{
            public T OldValue { get; private set; }
            public T NewValue { get; private set; }

            public RaceChangedEventArgs(T oldValue, T newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }

        }

        public enum RaceType
        {
            [System.ComponentModel.Description("Women")]    Ladies,
            [System.ComponentModel.Description("Men")]      Men,
            [System.ComponentModel.Description("Mixed")]    Mixed
        }
        public static Lib.EnumDescriptions<RaceType> RaceTypeDescriptions = new Lib.EnumDescriptions<RaceType>();
        public static RaceTypeStrings RaceTypeDescriptionsL = new RaceTypeStrings();


        /// <summary>
        /// Tests the current participants against a candidate type without changing anything. Mixed
        /// accepts everyone. Otherwise each participant's Male must equal (type == Men). A race
        /// with no participants is valid for every type.
        /// </summary>
        public virtual bool ParticipantsGenderValid(RaceType type)
        {
            if (type != RaceType.Mixed)
            {
                bool male = type == RaceType.Men;
                foreach(var p in Participants)
                {
                    if(p.Male != male)
                    {
                        return false;
                    }
                }
                    
            }

            return true;
        }

        /// <summary>
        /// RemoveByGender removes participants whose Male equals its argument. Passing Type != Men
        /// therefore removes men from a Ladies race and women from a Men race. Mixed removes
        /// nobody.
        /// </summary>
        public virtual void InvalidParticipantsRemove()
		{
            if (Type != RaceType.Mixed)
            {
                if (Participants != null)
                {
                    Participants.RemoveByGender(Type != RaceType.Men);
                }

            }

        }


        // Name Property

        public virtual string NameNoGroup
		{
            get
            {
                // Joins the distance text and the type text from RaceTypeDescriptionsL with one
                // space. Info is appended after another space only when it is not blank.
                return Distance.ToString() + " " + RaceTypeDescriptionsL[Type] + ((String.IsNullOrWhiteSpace(Info) ? "" : " " + Info));

            }
        }


        public virtual string Name
        {
            get
            {
                // Appends a space and the group name only when the race belongs to a group.
                return NameNoGroup + ((Group != null) ? " " + Group.Name : "");
            }

        }


        public virtual string DisplayName
        {
            get
            {
                // Adds the date in the current culture's long date format after a comma.
                return Name + ", " + Date.ToLongDateString();
            }
        }


        public virtual string DisplayNameNoGroup
        {
            get
            {
                return NameNoGroup + ", " + Date.ToLongDateString();
            }
        }


        /// <summary>
        /// All four derived names are raised together, because any one input can change several of
        /// them.
        /// </summary>
        void OnNameChanged()
        {
            OnPropertyChanged("NameNoGroup");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("DisplayNameNoGroup");
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }


        #endregion


        /// <summary>
        /// Orders by date first, then distance, then Id, so two races on the same day and distance
        /// fall back to Id order. Any race sorts after null.
        /// </summary>
        public int CompareTo(Race other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = Date.CompareTo(other.Date);
            if (result != 0)
            {
                return result;
            }

            result = Distance.CompareTo(other.Distance);
            if (result != 0)
            {
                return result;
            }

            return Id.CompareTo(other.Id);
        }


        /// <summary>
        /// Created on first use and kept per race, so repeated coin flips draw from one generator.
        /// </summary>
        protected Random Rand
        {
            get
            {
                if (rand == null)
                {
                    rand = new Random();
                }
                return rand;
            }
        }
        Random rand;

        protected bool CoinFlip()
        {
            // Next(1, 101) returns 1 to 100, which holds fifty even and fifty odd values, so true
            // and false are equally likely.
            return (Rand.Next(1, 101) % 2 == 0);
        }

        /// <summary>
        /// Each concrete race decides how its heats are reset.
        /// </summary>
        public abstract void ClearHeats();

    }
}
