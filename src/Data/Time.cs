/*
 * Holds a race time as a packed integer of minutes, seconds and hundredths, with an optional
 * one-digit tie-breaker, and converts it to and from text. The packed form is min*100000 +
 * sec*1000 + hun*10, so 1:23.45 is stored as 123450, and zero means no time. Setting TimeInt,
 * TimeStr or TieBreaker raises PropertyChanged and a TimeChanged event that carries copies of the
 * old and new values. Ordering puts unset times last and uses the tie-breaker only between equal
 * times; TimeStrComparer applies that ordering to raw strings. The parsing and display separators
 * are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Data
{
	using Options;


	internal class Time : INotifyPropertyChanged, IComparable<Time>, IComparable, IEquatable<Time>
	{
		string timeStr = "";
		uint timeInt = 0;
		byte? tieBreaker = null;

		/// <summary>
		/// Equals 59*100000 + 59*1000 + 999 in the packed form.
		/// </summary>
		public const uint MaxTime = 5959999; // 59:59.99
		public const uint NoTime = 0;

		public Time( string time )
		{
			// Empty or unparsable text leaves the time unset with no tie-breaker. Valid text is
			// reformatted, so "83,45" is stored as 123450 and shown as 1.23,45 with the default
			// separators.
			ParsedTime parsed = FromString( time );
			if ( parsed.Time != 0 )
			{
				timeInt = parsed.Time;
				tieBreaker = parsed.TieBreaker;
				timeStr = FromInt( parsed.Time );
			}
		}
		/// <summary>
		/// The integer is stored as given, so the text can be empty when the value is not a
		/// displayable time (seconds above 59, or under one second). A tie-breaker is kept only
		/// with a nonzero time.
		/// </summary>
		public Time( uint time, byte? tiebreaker = null)
		{
			if ( time != 0 )
			{
				timeInt = time;
				timeStr = FromInt( time );
				tieBreaker = tiebreaker;
			}
		}
		/// <summary>
		/// Copies the three fields only; event subscribers are not carried over to the copy.
		/// </summary>
		public Time( Time orig )
		{
			timeInt = orig.TimeInt;
			timeStr = orig.TimeStr;
			tieBreaker = orig.TieBreaker;
		}
		public Time()
			: this( 0 )
		{
		}
		public uint TimeInt
		{
			get { return timeInt; }
			set
			{
				if ( timeInt != value )
				{
					// Built before any field changes, so its OldTime is a snapshot of the previous
					// value.
					TimeChangedEventArgs e = new TimeChangedEventArgs( this );
					// The value goes through text and back, so the last digit is dropped and
					// invalid values become 0. For example, 123459 becomes 123450, and 61000 (61
					// seconds) formats to empty text and so stores 0. Any tie-breaker is cleared.
					timeStr = FromInt( value );
					ParsedTime parsed = FromString( timeStr );
					timeInt = parsed.Time;
					tieBreaker = null;
					OnPropertyChanged( "TimeInt" );
					OnPropertyChanged( "TimeStr" );
					OnPropertyChanged( "TieBreaker" );
					OnPropertyChanged( "TimePrintable" );
					e.NewTime = this;
					OnTimeChanged( e );
				}
			}
		}
		public byte? TieBreaker
		{
			get { return tieBreaker; }
			set
			{
				if (tieBreaker != value)
				{
					// With no time set, the new value is not stored; only a TieBreaker change
					// notification is raised.
					if (timeInt != 0)
					{
						TimeChangedEventArgs e = new TimeChangedEventArgs(this);
						tieBreaker = value;
						OnPropertyChanged("TieBreaker");
						OnPropertyChanged("TimePrintable");
						e.NewTime = this;
						OnTimeChanged(e);
					}
					else
					{
						OnPropertyChanged("TieBreaker");
					}
				}
			}
		}
		public string TimeStr
		{
			get { return timeStr; }
			set
			{
				// All notifications and TimeChanged fire even when the text is unchanged. Text
				// that fails to parse clears both the time and the tie-breaker.
				TimeChangedEventArgs e = new TimeChangedEventArgs( this );
				ParsedTime parsed = FromString( value );
				if ( parsed.Time == 0 )
				{
					timeInt = 0;
					tieBreaker = null;
					timeStr = "";
				}
				else
				{
					timeInt = parsed.Time;
					tieBreaker = parsed.TieBreaker;
					timeStr = FromInt( parsed.Time );
				}
				OnPropertyChanged( "TimeInt" );
				OnPropertyChanged( "TimeStr" );
				OnPropertyChanged( "TieBreaker" );
				OnPropertyChanged( "TimePrintable" );
				e.NewTime = this;
				OnTimeChanged( e );
			}
		}
		public string TimePrintable
		{
			// Appends the tie-breaker in brackets, e.g. 1.23,45(2) with the default separators.
			get { return timeStr + ( tieBreaker == null ? "" : "(" + (byte)tieBreaker + ")" ); }
		}
		public string TimeXLS
		{
			get
			{
				if ( timeInt != 0)
				{
					// Uses a fixed colon and dot and two-digit minutes, whatever the static
					// separators are. For example, 123450 gives 01:23.45, and an unset time gives
					// NT.
					uint t = timeInt;
					uint hundreds = ( t % 1000 ) / 10;
					t /= 1000;
					uint secs = t % 100;
					uint mins = t / 100;
					string time = mins.ToString("00") + ":" + secs.ToString("00") + "." + hundreds.ToString("00");
					return time;
				}
				return "NT";
			}
		}
		public override string ToString()
		{
			return TimePrintable;
		}

		public bool IsSet
		{
			get
			{
				return ( timeInt != 0 );
			}
		}

		/// <summary>
		/// Seconds are zero-padded only when minutes are shown. With the default separators, 5450
		/// gives 5,45 and 105450 gives 1.05,45. Minutes or seconds above 59, or a time under one
		/// second, give an empty string.
		/// </summary>
		string FromInt( uint time )
		{
			string str = "";
			if ( time != 0 )
			{
				uint hundreds = ( time % 1000 ) / 10;
				time /= 1000;
				uint secs = time % 100;
				uint mins = time / 100;

				if ( mins > 59 || secs > 59 || (mins == 0 && secs == 0) )
				{
					/* Only default to no time */
					return "";
				}
				else
				{
					if ( mins > 0 )
					{
						str = mins.ToString() + minSeparator.ToString();
					}
					if ( secs <= 9 && mins > 0 )
					{
						str += "0";
					}
					str += secs.ToString() + secSeparator.ToString() + hundreds.ToString( "00" );
				}
			}
			return str;
		}

        class ParsedTime
        {
            public uint Time { get; set; }
            public byte? TieBreaker { get; set; }
            public ParsedTime(uint time=0, byte? tiebreaker=null)
            {
                Time = time;
                TieBreaker = tiebreaker;
            }
        }

        /// <summary>
        /// Returns time 0 on any failure. All spaces, including non-breaking ones, are removed
        /// first.
        /// </summary>
        ParsedTime FromString( string time )
		{
			ParsedTime parsed = new ParsedTime();
			if ( !string.IsNullOrWhiteSpace( time ) )
			{
				time = time.Trim().Replace('\u00A0', ' ').Replace(" ", "");
				// An optional bracketed tie-breaker must be a single digit, as in (3); longer text
				// such as (12) fails.
				int pos = time.IndexOf( '(' );
				if ( pos >= 0 )
				{
					string tb = time.Substring( pos );
					time = time.Substring( 0, pos );
					if ( tb.Length > 3 )
					{
						return Failed();
					}
					tb = tb.Replace( "(", "" ).Replace( ")", "" );
					byte t;
					if ( tb.Length != 1 || !byte.TryParse( tb, out t ) )
					{
						return Failed();
					}
					parsed.TieBreaker = t;
				}
				if ( !time.Equals( string.Empty ) )
				{
					uint hun = 0, sec = 0, min = 0, i = 0;
					string[] sl = time.Split( uiSeparatorChars );
					// Only two or three separated parts are accepted. Other counts, such as the
					// bare "2345", return with time 0.
					if ( sl.Length > 3 || sl.Length <= 1)
					{
						return parsed;
					}
					// With three parts, the first is minutes (0 to 59, empty meaning 0), and the
					// seconds must then be exactly two digits no greater than 59.
					if ( sl.Length == 3 )
					{
						string s = sl[i];
						if ( s.Equals( string.Empty ) )
						{
							min = 0;
						}
						else
						{
							if ( !uint.TryParse( s, out min ) || min > 59 )
							{
								return Failed();
							}
						}
						i++;
					}
					string first = sl[i];
					if ( first.Equals( string.Empty ) || ( i > 0 && first.Length != 2 ) || !uint.TryParse( first, out sec ) )
					{
						return Failed();
					}

					if ( i > 0 )
					{
						if ( sec > 59 )
						{
							return Failed();
						}
					}
					else
					{
						// When only seconds and a fraction are given, whole minutes are carried
						// out of the seconds, so 83 seconds become 1 minute 23.
						for ( ; sec >= 60; sec -= 60, min++ ) ;
					}

					i++;
					string second = sl[i];
					if ( second.Length < 1 || second.Length > 3 )
					{
						return Failed();
					}
					// A single fraction digit means tenths, so 5 becomes 50 hundredths. A third
					// digit becomes the tie-breaker unless brackets already gave one, so 1:23.456
					// yields 123450 with tie-breaker 6.
					if ( second.Length == 1 )
					{
						second += "0";
					}
					else if ( second.Length == 3 )
					{
						byte t;
						if ( !byte.TryParse( second.Substring( 2, 1 ), out t ) )
						{
							return Failed();
						}
						if ( parsed.TieBreaker==null )
						{
							parsed.TieBreaker = t;
						}
						second = second.Substring( 0, 2 );
					}
					if ( !uint.TryParse( second, out hun ) )
					{
						return Failed();
					}
					parsed.Time = min * 100000 + sec * 1000 + hun * 10;
				}
				else
				{
					return Failed();
				}
			}
			return parsed;

			ParsedTime Failed()
			{
				parsed.Time = 0;
				parsed.TieBreaker = null;
				return parsed;
			}
		}

		/// <summary>
		/// Static, so a change affects formatting for every instance. A digit is rejected and the
		/// current separator kept.
		/// </summary>
		static char minSeparator = '.';
		public static char MinSeparator { 
			get { return minSeparator; }
			set
			{
				if ( !char.IsDigit( value ) )
				{
					minSeparator = value;
				}
			}
		}
		static char secSeparator = ',';
		public static char SecSepartor
		{
			get { return secSeparator; }
			set
			{
				if ( !char.IsDigit( value ) )
				{
					secSeparator = value;
				}
			}
		}

		/// <summary>
		/// Characters that split text when parsing. The defaults include both display separators,
		/// so formatted text parses back. A new set containing any digit is rejected whole.
		/// </summary>
		static string uiSeparators = ":.,'\"";
		static char[] uiSeparatorChars = uiSeparators.ToCharArray();

		public static string UISeparators
		{
			get { return uiSeparators; }
			set
			{
				bool unsup = false;
				foreach ( char c in value )
				{
					if ( char.IsDigit( c ) )
					{
						unsup = true;
						break;
					}
				}
				if ( !unsup )
				{
					uiSeparators = value;
					uiSeparatorChars = uiSeparators.ToCharArray();
				}
			}
		}

		/// <summary>
		/// Unset times sort after set ones, and two unset times compare equal. Equal set times are
		/// ordered by tie-breaker: one that has a tie-breaker comes before one without, and a lower
		/// digit comes before a higher one.
		/// </summary>
		public int CompareTo( Time other )
		{
			// If other is not a valid object reference, this instance is greater.
			if ( other == (Time)null )
			{
				return 1;
			}

			// No time is always highest 
			if ( !IsSet || !other.IsSet)
			{
			   	if ( IsSet == false && other.IsSet)
				{
					return 1;
				}
				if ( IsSet && other.IsSet == false )
				{
					return -1;
				}
				return 0;
			}

			// Same mins/secs, but only tenths different: Now tie breaker may count
			if ( timeInt < other.timeInt )
			{
				return -1;
			}
			if ( timeInt > other.timeInt )
			{
				return 1;
			}
			if ( tieBreaker == null && other.tieBreaker != null )
			{
				// No tie-breaker is always less!
				return 1;
			}
			if ( tieBreaker != null && other.tieBreaker == null )
			{
				// No tie-breaker is always less!
				return -1;
			}
			if ( tieBreaker < other.tieBreaker )
			{
				return -1;
			}
			if ( tieBreaker > other.tieBreaker )
			{
				return 1;
			}

			// Equal
			return 0;
		}
        /// <summary>
        /// A null or non-Time argument makes this instance compare as greater.
        /// </summary>
        public int CompareTo(object other)
        {
			if ( other == null || GetType() != other.GetType() ) {
				return 1;
			}
            return CompareTo((Time)other);
        }

		public static bool operator <( Time t1, Time t2 )
		{
			return t1.CompareTo( t2 ) < 0;
		}
		public static bool operator >( Time t1, Time t2 )
		{
			return t1.CompareTo( t2 ) > 0;
		}
		public static bool operator <=( Time t1, Time t2 )
		{
			return t1.CompareTo( t2 ) <= 0;
		}
		public static bool operator >=( Time t1, Time t2 )
		{
			return t1.CompareTo( t2 ) >= 0;
		}

		public bool Equals( Time other )
		{
			// A null reference is never equal.
			if ( other == (Time)null )
			{
				return false;
			}

			// Compares the packed time and the tie-breaker, so 1:23.45 with tie-breaker 2 is not
			// equal to 1:23.45 without one.
			if ( timeInt == other.timeInt && tieBreaker == other.tieBreaker )
			{
				return true;
			}
			return false;
		}
		public override bool Equals( object obj )
		{
			if ( obj == null || GetType() != obj.GetType() )
			{
				return false;
			}
			return Equals( (Time)obj );
		}
		public override int GetHashCode()
		{
			// Example: 123450 with tie-breaker 6 hashes to 1234506, and equal times give equal
			// hashes.
			long tm = ( timeInt * 10 ) + ( tieBreaker == null ? 0 : (byte)tieBreaker );
			return unchecked((int)tm);
		}

		public static bool operator ==( Time t1, Time t2 )
		{
			// If both are null, or both are same instance, return true.
			if ( System.Object.ReferenceEquals( t1, t2 ) )
			{
				return true;
			}

			// If one is null, but not both, return false.
			if ( ( (object)t1 == null ) || ( (object)t2 == null ) )
			{
				return false;
			}

			// Return true if the fields match:
			return t1.Equals( t2 );
		}
		public static bool operator !=( Time t1, Time t2 )
		{
			// If both are null, or both are same instance, return false.
			if ( System.Object.ReferenceEquals( t1, t2 ) )
			{
				return false;
			}

			// If one is null, but not both, return true.
			if ( ( (object)t1 == null ) || ( (object)t2 == null ) )
			{
				return true;
			}

			// Return true if the fields differ:
			return !t1.Equals( t2 );
		}

		///////////////////////////////////////////////////////
		// INotifyProperryChanged
		///////////////////////////////////////////////////////
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged( string propertyName )
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if ( handler != null )
			{
				handler( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
		/// <summary>
		/// Assigns the value and raises PropertyChanged only when it differs under the default
		/// equality comparer; returns whether it changed.
		/// </summary>
		protected bool SetField<T>( ref T field, T value, 
				[CallerMemberName] string propertyName = null )
		{
			if ( EqualityComparer<T>.Default.Equals( field, value ) )
				return false;

			field = value;
			OnPropertyChanged( propertyName );
			return true;
		}

		///////////////////////////////////////////////////////
		// Events
		///////////////////////////////////////////////////////
		public class TimeChangedEventArgs
		{
			private Time oldTime;
			private Time newTime;

			public TimeChangedEventArgs( Time oldTime = null, Time newTime = null )
			{
				OldTime = oldTime;
				NewTime = newTime;
			}
			/// <summary>
			/// Both setters store a copy, so later changes to the source Time do not alter the
			/// event arguments.
			/// </summary>
			public Time OldTime {
				get { return oldTime; }
				set {
					if (value == (Time)null)
					{
						oldTime = null;
					}
					else
					{
						oldTime = new Time( value );
					}
				}
			}
			public Time NewTime
			{
				get { return newTime; }
				set {
					if (value == (Time)null)
					{
						newTime = null;
					}
					else
					{
						newTime = new Time( value );
					}
				}
			}
		}
		public delegate void TimeChangedHandler( TimeChangedEventArgs args );
		public event TimeChangedHandler TimeChanged;

		private void OnTimeChanged( TimeChangedEventArgs args )
		{
			TimeChanged?.Invoke( args );
		}
	}



	/// <summary>
	/// Orders time strings by parsing them, so empty or unparsable strings sort last, like unset
	/// times. Non-string arguments compare as equal.
	/// </summary>
	public class TimeStrComparer : IComparer<string>, System.Collections.IComparer
	{
		public int Compare( string a, string b )
		{
			Time tA = new Time( a );
			Time tB = new Time( b );
			return tA.CompareTo( tB );
		}
		public int Compare( object a, object b )
		{
			if ( a is string && b is string )
			{
				return Compare( (string)a, (string)b );
			}
			return 0;
		}
	}
}
