using System;
using System.Reflection;

namespace Vitesse
{
	/// <summary>
	/// The program's version as major.minor.build, as the results service reports the latest one.
	/// </summary>
	class Version : IComparable<Version>
	{
		public uint Major { get; private set; }
		public uint Minor { get; private set; }
		public uint Build { get; private set; }

		public Version(uint major, uint minor, uint build)
		{
			Major = major;
			Minor = minor;
			Build = build;
		}

		/// <summary>
		/// The version of the running program, from its assembly.
		/// </summary>
		public static Version Current()
		{
			System.Version v = Assembly.GetExecutingAssembly().GetName().Version;
			return new Version((uint)v.Major, (uint)v.Minor, (uint)v.Build);
		}

		public int CompareTo(Version other)
		{
			if (Major != other.Major) return Major.CompareTo(other.Major);
			if (Minor != other.Minor) return Minor.CompareTo(other.Minor);
			return Build.CompareTo(other.Build);
		}

		public override string ToString()
		{
			return Major + "." + Minor + "." + Build;
		}
	}
}
