/*
 * Models one heat of a race as a numbered list of Racer entries with an optional flag. Changes to
 * Number or Flag go through SetField, which raises PropertyChanged only when the value actually
 * differs. Clear empties the heat by resetting each racer's results and skater before emptying the
 * list.
 */
using System;
using System.Collections.Generic;

using Vitesse.Data;

namespace Vitesse.Competition.Races
{
    class Heat : System.ComponentModel.INotifyPropertyChanged
    {
        private int number;
        private Flags flag;

        public Race Race { get; private set; }

        public List<Racer> Racers { get; private set; }

        public Heat(Race race, int number = 0, Flags flag = Flags.None) : base()
        {
            this.Race = race;
            this.Number=number;
            this.Flag = flag;

            Racers = new List<Racer>();
        }

        public int Number { get {  return number; } set{ SetField(ref number, value);}}
        public Flags Flag { get { return flag; } set { SetField(ref flag, value); } } 


        /// <summary>
        /// Each racer is reset while it is still in the list, because the loop needs the entries
        /// that Racers.Clear removes afterwards.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var racer in Racers)
            {
                racer.ClearResults();
                racer.Skater = null;
            }

            Racers.Clear();

        }


        /// <summary>
        /// Gives the text for each flag: None shows as an empty string and Reskate as "RS".
        /// </summary>
        public static Lib.EnumDescriptions<Flags> FlagsDescriptions = new Lib.EnumDescriptions<Flags>();
        public enum Flags
        {
            [System.ComponentModel.Description("")]    None,
            [System.ComponentModel.Description("RS")]  Reskate,
         }


        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with the type's default equality comparer. When the value is unchanged it
        /// returns false and raises no event. Otherwise it stores the value and raises
        /// PropertyChanged under the calling property's name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }


}
