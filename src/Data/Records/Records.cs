/*
 * Holds the CategoryRecords for a set of categories, by default every RecordCategory value, sorted
 * by enum value. Clear blanks every record but keeps the structure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vitesse.Lib;

namespace Vitesse.Data.Records
{
	class Records : IEnumerable<CategoryRecords>
	{
		protected SortedDictionary<Record.RecordCategory, CategoryRecords> Categories;

		public Records(IEnumerable<Record.RecordCategory> categories = null)
		{
			Categories = new SortedDictionary<Record.RecordCategory, CategoryRecords>();
			if (categories == null)
				categories = (Record.RecordCategory[])Enum.GetValues(typeof(Record.RecordCategory));
			foreach (Record.RecordCategory c in categories)
			{
				// A category listed twice throws ArgumentException from SortedDictionary.Add.
				Categories.Add(c, new CategoryRecords(c));
			}
		}

		public CategoryRecords this[Record.RecordCategory c]
		{
			// A category not given to the constructor throws KeyNotFoundException.
			get { return Categories[c]; }
		}

		public void Clear()
		{
			foreach (CategoryRecords cat in Categories.Values)
			{
				cat.Clear();
			}
		}

		public IEnumerator<CategoryRecords> GetEnumerator()
		{
			return Categories.Values.GetEnumerator();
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
