/*
 * Groups the records of one category, holding one Record per distance in Record.RecordDistances,
 * kept sorted by distance. The records are created blank in the constructor, and entries are never
 * added or removed afterwards. Clear blanks each record in place.
 */
using System.Collections;
using System.Collections.Generic;
using Vitesse.Lib;

namespace Vitesse.Data.Records
{
	class CategoryRecords : IEnumerable<Record>
	{
		protected SortedDictionary<RaceDistance, Record> Records { get; private set; }
		public Record.RecordCategory Category { get; private set; }
		public string CategoryName { get; private set; }

		public CategoryRecords(Record.RecordCategory category)
		{
			Category = category;
			CategoryName = EnumDescription.GetDescription(category);
			Records = new SortedDictionary<RaceDistance, Record>();
			foreach (RaceDistance distance in Record.RecordDistances)
			{
				Records[distance] = new Record(category, distance);
			}
		}

		public Record this[RaceDistance d]
		{
			get { return Records[d]; }
		}
		public Record this[ushort d]
		{
			// Builds a metric distance from the number; a distance with no entry throws
			// KeyNotFoundException.
			get { return Records[new RaceDistance(RaceDistance.DistanceCategory.Metric, d)]; }
		}

		public void Clear()
		{
			foreach(Record r in Records.Values)
			{
				r.Clear();
			}
		}

		// ToString() is used in XAML binding to produce a category label
		public override string ToString()
		{
			return CategoryName;
		}

		public IEnumerator<Record> GetEnumerator()
		{
			return Records.Values.GetEnumerator();
		}
		private IEnumerator GetEnumeratorT()
		{
			return GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumeratorT();
		}
	}
}
