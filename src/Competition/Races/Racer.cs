/*
 * Racer is one lane of a heat: it links a participant to that lane and holds the lane's time and
 * result flag. While a participant is seated, a change to either raises ResultUpdated. The Skater
 * setter keeps the link two-way by setting the participant's Racer. An empty lane cannot keep a
 * result: its time is reset to zero and flag changes are ignored. PropertyChanged reports Skater
 * and Flag changes to bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Lib;

namespace Vitesse.Competition.Races
{
    class Racer : INotifyPropertyChanged
    {
        #region Flags

        public enum Flags
        {
            [Description("")]
            None = 0,
            [Description("DNS")]
            DNS,    // did not start
            [Description("DNF")]
            DNF,    // did not finish
            [Description("DQ")]
            DQ,     // disqualified
            [Description("WDR")]
            WDR,    // withdrawn
        }

        public static EnumDescriptions<Flags> FlagsDescriptions = new EnumDescriptions<Flags>();

        #endregion

        protected RaceParticipant skater;
        public Heat Heat { get; private set; }
        public byte Lane { get; private set; }
        protected Time time;
        private Flags flag;

        public Racer(Heat heat, byte lane, RaceParticipant skater = null)
        {
            Heat = heat;
            Lane = lane;
            Skater = skater;

            time = new Time();
            time.TimeChanged += Time_TimeChanged;
        }

        /// <summary>
        /// Unlinks the old participant before linking the new one. The field is nulled first, so a
        /// call back from the old participant that clears this side finds nothing to change. The
        /// old participant's results are then cleared. Because skater is already null, the Flag
        /// setter would ignore the reset, so the flag field is set directly and no ResultUpdated is
        /// raised for it.
        /// </summary>
        public virtual RaceParticipant Skater
        {
            get { return skater; }
            set
            {
                if (skater != value)
                {
                    RaceParticipant oldSkater = skater;
                    skater = null;
                    if (oldSkater != null)
                    {
                        oldSkater.Racer = null;
                        ClearResults();
                        SetField<Flags>(ref flag, Flags.None, "Flag");
                    }
                    skater = value;
                    if (skater != null)
                    {
                        skater.Racer = this;
                    }
                    OnPropertyChanged("Skater");
                }
            }
        }

        public virtual Time Time
        {
            get { return time; }
        }

        /// <summary>
        /// A time entered on an empty lane is forced back to zero. Otherwise the change is passed
        /// on, with the unchanged flag as both the old and the new flag.
        /// </summary>
        private void Time_TimeChanged(Time.TimeChangedEventArgs args)
        {
            if (Skater != null)
                OnResultUpdated(new ResultUpdatedEventArgs(args.OldTime, Flag, args.NewTime, Flag));
            else
                Time.TimeInt = 0;
        }

        public Flags Flag
        {
            get { return flag; }
            // Ignored when no participant is seated. A real change raises ResultUpdated with the
            // same Time object as both the old and the new time.
            set
            {
                if (Skater != null)
                {
                    Flags oldFlag = flag;
                    if (SetField<Flags>(ref flag, value, "Flag"))
                    {
                        OnResultUpdated(new ResultUpdatedEventArgs(Time, oldFlag, Time, flag));
                    }
                }
            }
        }

        /// <summary>
        /// True only for a set time with no DNS, DNF, DQ or WDR flag; for example, a recorded time
        /// with DQ is not valid.
        /// </summary>
        public bool TimeValid
        {
            get
            {
                return Time.IsSet
                    && Flag == Flags.None;
            }
        }

        /// <summary>
        /// With a participant seated and a flag set, the flag reset raises ResultUpdated.
        /// </summary>
        public void ClearResults()
        {
            Time.TimeInt = 0;
            Flag = Flags.None;
        }


        #region ResultUpdated

        public class ResultUpdatedEventArgs
        {
            private Time oldTime;
            private Time newTime;
            public Flags OldFlags { get; set; }
            public Flags NewFlags { get; set; }

            public ResultUpdatedEventArgs(Time oldTime, Flags oldFlags, Time newTime, Flags newFlags)
            {
                OldTime = oldTime;
                OldFlags = oldFlags;
                NewTime = newTime;
                NewFlags = newFlags;
            }

            public Time OldTime
            {
                get { return oldTime; }
                // Stores a new Time built from the given one rather than the reference that was
                // passed in.
                set { oldTime = new Time(value); }
            }

            public Time NewTime
            {
                get { return newTime; }
                set { newTime = new Time(value); }
            }
        }

        public delegate void ResultUpdatedHandler(Racer sender, ResultUpdatedEventArgs args);
        public event ResultUpdatedHandler ResultUpdated;
        private void OnResultUpdated(ResultUpdatedEventArgs args)
        {
            if (ResultUpdated != null)
                ResultUpdated(this, args);
        }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        #endregion
    }
}
