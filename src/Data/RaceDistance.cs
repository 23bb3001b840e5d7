/*
 * Represents a race length as a category plus a number. The number counts meters for Metric and
 * laps for the other categories, as the text forms show. Equality, hashing and ordering all use
 * the pair, ordering by category first and then by distance, so a value can serve as a dictionary
 * key or a sort key. Display text comes from the Language singleton's lookup table. Static presets
 * and lists provide the common distances.
 */
using System;
using System.Collections.Generic;

namespace Vitesse.Data
{
	using Options;


	public struct RaceDistance : IEquatable<RaceDistance>, IComparable<RaceDistance>, IComparable
	{
		/// <summary>
		/// Values start at 1, so a default RaceDistance has category 0. That matches no case in
		/// ToString or ToShortString, and both then return an empty string.
		/// </summary>
		public enum DistanceCategory
		{
			[System.ComponentModel.Description( "Metric" )] Metric = 1,
			[System.ComponentModel.Description( "Mass Start" )] MassStart,
			[System.ComponentModel.Description( "Team Pursuit" )] TeamPursuit,
			[System.ComponentModel.Description( "Team Sprint" )] TeamSprint,
		};

		public DistanceCategory Category { get; set; }
		/// <summary>
		/// Meters for Metric and laps for the other categories; the 16-bit type caps it at 65535.
		/// </summary>
		public UInt16 Distance { get; set; }
		public RaceDistance( DistanceCategory category, UInt16 distance )
		{
			Category = category;
			Distance = distance;
		}
		/// <summary>
		/// The single-argument form always builds a metric distance, as the Metric presets below
		/// rely on.
		/// </summary>
		public RaceDistance( UInt16 distance ) : this( DistanceCategory.Metric, distance )
		{
		}

		///////////////////////////////////////////////////////
		// IEquatable
		///////////////////////////////////////////////////////
		public bool Equals( RaceDistance other )
		{
			return ( Category == other.Category && Distance == other.Distance );
		}
		public override bool Equals( object obj )
		{
			if ( obj == null || GetType() != obj.GetType() )
			{
				return false;
			}
			return Equals( (RaceDistance)obj );
		}
		public override int GetHashCode()
		{
			// Packs the category into bits 16 and up and the distance into the low 16 bits, so
			// different pairs get different hashes. For example MassStart (2) with 16 laps gives 2
			// << 16 | 16 = 131088.
			return (byte)Category << 16 | Distance;
		}
		public static bool operator ==( RaceDistance a, RaceDistance b )
		{
			// If both are null, or both are same instance, return true.
			if ( System.Object.ReferenceEquals( a, b ) )
			{
				return true;
			}

			// If one is null, but not both, return false.
			if ( ( (object)a == null ) || ( (object)b == null ) )
			{
				return false;
			}

			// Return true if the fields match:
			return a.Equals( b );
		}
		public static bool operator !=( RaceDistance a, RaceDistance b )
		{
			// If both are null, or both are same instance, return false.
			if ( System.Object.ReferenceEquals( a, b ) )
			{
				return false;
			}

			// If one is null, but not both, return true.
			if ( ( (object)a == null ) || ( (object)b == null ) )
			{
				return true;
			}

			// Return true if the fields differ:
			return !a.Equals( b );
		}

	    ///////////////////////////////////////////////////////
		// IComparable
		///////////////////////////////////////////////////////
		public int CompareTo( RaceDistance other )
		{
			// Category decides before distance, so every Metric distance sorts before any Mass
			// Start one: Metric10000 < MassStart10 holds even though 10000 > 10.
			if ( Category < other.Category )
			{
				return -1;
			}
			if ( Category > other.Category )
			{
				return 1;
			}
			if ( Distance < other.Distance )
			{
				return -1;
			}
			if ( Distance > other.Distance )
			{
				return 1;
			}
			return 0;
		}
        public int CompareTo( object other )
        {
            // A null or non-RaceDistance argument makes this value compare as greater (returns 1).
            if ( other == null || GetType() !=  other.GetType() )
            {
                return 1;
            }
            return CompareTo( (RaceDistance)other );
        }
		public static bool operator<( RaceDistance d1, RaceDistance d2 ) { 
			return d1.CompareTo( d2 ) < 0;
		}
		public static bool operator>( RaceDistance d1, RaceDistance d2 )
		{
			return d1.CompareTo( d2 ) > 0;
		}
		public static bool operator<=( RaceDistance d1, RaceDistance d2 )
		{
			return d1.CompareTo( d2 ) <= 0;
		}
		public static bool operator>=( RaceDistance d1, RaceDistance d2 )
		{
			return d1.CompareTo( d2 ) >= 0;
		}

		///////////////////////////////////////////////////////
		// ToString
		///////////////////////////////////////////////////////
		public override string ToString()
		{
			Language lang = Language.GetInstance();

			// Metric shows meters with no lookup, e.g. 500m. The other categories take their name
			// from the language table by key and add the lap count, so MassStart16 becomes the
			// "ms" text, then " (16 ", the "laps" text and ")".
			switch ( Category )
			{
				case DistanceCategory.Metric:
					return Distance + "m";

				case DistanceCategory.MassStart:
					return lang["ms"] + " (" + Distance + " " + lang["laps"] + ")";

				case DistanceCategory.TeamPursuit:
					return lang["tp"] + " (" + Distance + " " + lang["laps"] + ")";

				case DistanceCategory.TeamSprint:
					{
						string s = lang["ts"];
						// The lap count is left out for a distance equal to TeamSprint3, so the
						// standard team sprint shows only its name. Because the check reads the
						// static field, reassigning TeamSprint3 changes which distance is shown
						// bare.
						if ( Distance != TeamSprint3.Distance )
						{
							s += " (" + Distance + " " + lang["laps"] + ")";
						}
						return s;
					}
			}
			return "";
		}
		public string ToShortString()
		{
			Language lang = Language.GetInstance();

			// Compact form with no spaces or brackets, e.g. MassStart16 becomes the "mss" text
			// followed directly by 16.
			switch (Category)
			{
				case DistanceCategory.Metric:
					return Distance + "m";

				case DistanceCategory.MassStart:
					return lang["mss"] + Distance;

				case DistanceCategory.TeamPursuit:
					return lang["tps"] + Distance;

				case DistanceCategory.TeamSprint:
					{
						string s = lang["tss"];
						// The same rule as ToString: the TeamSprint3 distance shows only the name,
						// and any other lap count is appended.
						if (Distance != TeamSprint3.Distance)
						{
							s += Distance;
						}
						return s;
					}
			}
			return "";
		}


		///////////////////////////////////////////////////////
		// Predefined distances
		///////////////////////////////////////////////////////
		public static RaceDistance Metric500 = new RaceDistance( 500 );
		public static RaceDistance Metric1000 = new RaceDistance( 1000 ); 
		public static RaceDistance Metric1500 = new RaceDistance( 1500 );
		public static RaceDistance Metric3000 = new RaceDistance( 3000 );
		public static RaceDistance Metric5000 = new RaceDistance( 5000 );
		public static RaceDistance Metric10000 = new RaceDistance( 10000 );

		public static RaceDistance Metric100 = new RaceDistance( 100 );
		public static RaceDistance Metric200 = new RaceDistance( 200 );
		public static RaceDistance Metric300 = new RaceDistance( 300 );
		public static RaceDistance Metric400 = new RaceDistance( 400 );
		public static RaceDistance Metric700 = new RaceDistance( 700 );

		/// <summary>
		/// Since RaceDistance is a value type, the lists hold copies of the presets, so reassigning
		/// a preset field later does not change them. StandardMetricDistances holds the PR list
		/// followed by the non-PR list, in the same order.
		/// </summary>
		public static List<RaceDistance> StandardMetricDistances = new List<RaceDistance> {
			Metric500, Metric1000, Metric1500, Metric3000, Metric5000, Metric10000,
			Metric100, Metric200, Metric300, Metric400, Metric700
		};
		public static List<RaceDistance> PRMetricDistances = new List<RaceDistance> {
			Metric500, Metric1000, Metric1500, Metric3000, Metric5000, Metric10000
		};
		public static List<RaceDistance> NonPRMetricDistances = new List<RaceDistance> {
			Metric100, Metric200, Metric300, Metric400, Metric700
		};


		public static RaceDistance MassStart16 = new RaceDistance( DistanceCategory.MassStart, 16 );
		public static RaceDistance MassStart10 = new RaceDistance( DistanceCategory.MassStart, 10 );

		public static List<RaceDistance> StandardMassStartDistances = new List<RaceDistance> {
			MassStart16, MassStart10
		};


		public static RaceDistance TeamPursuit6 = new RaceDistance( DistanceCategory.TeamPursuit, 6 );
		public static RaceDistance TeamPursuit8 = new RaceDistance( DistanceCategory.TeamPursuit, 8 );


		public static RaceDistance TeamSprint3 = new RaceDistance( DistanceCategory.TeamSprint, 3 );
	}
}
