/*
 * Holds a list of skater ids to leave out, without duplicates, loaded through the asynchronous
 * list base class. SkaterList.PurgeOmitted enumerates it to drop those skaters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Data.Skaters
{
	class SkatersOmitted : SsrcListAsync<uint>
	{
		public List<uint> omitted = new List<uint>();

		public SkatersOmitted()
		{
		}

		// IEnumerable
		public override int Count { get { return omitted.Count; } }
		/// <summary>
		/// Unlike the country and skater lists, Reset is raised even when the list was already
		/// empty.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			omitted.Clear();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		// FromJson add
		public override void Add(uint skaterId, bool notify = true)
		{
			// An id already present is ignored and raises no event.
			if (!omitted.Contains(skaterId))
			{
				omitted.Add(skaterId);
				if(notify)
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, skaterId));
		}
		}
		public override void Remove(uint skaterId)
		{
			omitted.Remove(skaterId);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, skaterId));
		}

		// ListAsync support
		protected override ApiListRequest SsrcUpdateRequestAlloc()
		{
			return new SkatersOmittedRequest();
		}
		public override IEnumerator<uint> GetEnumerator()
		{
			return omitted.GetEnumerator();
		}
	}
}
