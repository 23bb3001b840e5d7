/// \file Projects/Vitesse.Competition.Races.cs/Vitesse.Competition.Races.Lib/PairsRace/SeedGroupsAutoConfig.cs
/// \brief Configuration used to automatically create seed groups.

namespace Vitesse.Competition.Races.PairsRace
{
	using System;
	using System.ComponentModel;
	using Vitesse.Lib;

	/// <summary>
	/// Holds the method and parameters for auto-creating seed groups; compared by value on all
	/// three fields.
	/// </summary>
	public class SeedGroupsAutoConfig : IEquatable<SeedGroupsAutoConfig>
	{
		/// <summary>
		/// The descriptions are the user-facing labels looked up through AutoMethodDescriptions.
		/// </summary>
		public enum AutoMethod
		{
			[Description("Size")]
			Size,
			[Description("Count")]
			Count,
			[Description("Single")]
			Single,
			[Description("Ladies/Men")]
			Gender,
		}

		/// <summary>
		/// Lookup descriptions based on enum values.
		/// </summary>
		public static EnumDescriptions<AutoMethod> AutoMethodDescriptions = new EnumDescriptions<AutoMethod>();

		/// <summary>
		/// Method used to create seed groups: By size or count
		/// </summary>
		public AutoMethod Method { get; set; }

		/// <summary>
		/// Size of group.
		/// </summary>
		public int Size { get; set; }

		/// <summary>
		/// Number of groups
		/// </summary>
		public int GroupCount { get; set; }

		/// <summary>
		/// How to create seed groups.
		/// </summary>
		/// <param name="method"></param>
		/// <param name="size"></param>
		/// <param name="groupCount"></param>
		public SeedGroupsAutoConfig(SeedGroupsAutoConfig.AutoMethod method, int size, int groupCount)
		{
			Method = method;
			Size = size;
			GroupCount = groupCount;
		}

		/// <summary>
		/// Copy constructor, so a race can edit its own config without changing the one it was
		/// copied from.
		/// </summary>
		public SeedGroupsAutoConfig(SeedGroupsAutoConfig other)
		{
			this.Method = other.Method;
			this.Size = other.Size;
			this.GroupCount = other.GroupCount;
		}

		public bool Equals(SeedGroupsAutoConfig other)
		{
			if (other == null)
				return false;

			return Method == other.Method && Size == other.Size && GroupCount == other.GroupCount;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			return Equals((SeedGroupsAutoConfig)obj);
		}

		/// <summary>
		/// Hash combines only Method and the low byte of Size; GroupCount is left out, which still
		/// keeps equal objects on equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return ((byte) Method << 8 | (byte) Size);
		}

		public static bool operator ==(SeedGroupsAutoConfig a, SeedGroupsAutoConfig b)
		{
			// Same reference, including both null.
			if (Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// Cast to object so the null test does not call this operator again.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(SeedGroupsAutoConfig a, SeedGroupsAutoConfig b)
		{
			if (Object.ReferenceEquals(a, b))
				return false;

			if (((object)a == null) || ((object)b == null))
				return true;

			return !a.Equals(b);
		}
	}
}
