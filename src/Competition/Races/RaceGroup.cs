/*
 * Models a named group that races can belong to. Its Id comes from the competition's RaceGroups
 * allocator. Without a name it is called "Group " followed by that Id, so Id 3 gives "Group 3".
 * The member races are held in a RaceGroupRaces collection, and renames raise PropertyChanged,
 * which member races listen to.
 */
using System;
using System.Collections.Generic;

using Vitesse.Data;
using Vitesse.Competition.Races;
using Newtonsoft.Json;
using Vitesse.Competition.Skaters;
using Vitesse.Lib;

namespace Vitesse.Competition.Races
{
	class RaceGroup : System.ComponentModel.INotifyPropertyChanged
	{
		private string name;

		public Competition Competition { get; private set; }

		public RaceGroup(Competition competition, ushort id = 0, string name = null)
		{
			Competition = competition;
			// The Id must be known before the default name below, which includes it. A requested
			// Id that is already taken is replaced by a free one.
			Id = Competition.RaceGroups.IdAlloc(id);
			if (string.IsNullOrEmpty(name))
			{
				Name = "Group " + Id.ToString();
			}
			else
			{
				Name = name;
			}

			Races = new RaceGroupRaces(this);

		}


		public ushort Id { get; private set; }


		public string Name { get { return name; } set { SetField(ref name, value); } }
        public RaceGroupRaces Races { get; private set; }

		#region INotifyPropertyChanged
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}
		#endregion
	}






}
