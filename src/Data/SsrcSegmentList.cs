/*
 * Abstract collection filled from the server API in segments. SsrcUpdate queues a first request
 * built by the derived class. SsrcUpdateCompleted merges each returned segment and queues the
 * next, until an empty segment or an error ends the run. Per-run state (request, dispatcher,
 * queue, callback, ReqInfo and SegOffset) is kept in fields and cleared when the run ends. Derived
 * classes supply storage through Add, Remove and GetEnumerator, and build requests in
 * SsrcUpdateRequestAlloc.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;


namespace Vitesse.Data
{
	using SsrcApi;


	internal abstract class SsrcSegmentList<TItem> : IEnumerable<TItem>, INotifyCollectionChanged
	{

		public ApiListInfo Info { get; private set; }
		/// <summary>
		/// Non-null while a run is in progress; SsrcUpdate tests it so that calls made during a run
		/// are ignored.
		/// </summary>
		ApiListRequest ssrcRequest;

		int SegmentSize { get; set; }

		public SsrcSegmentList( int segmentSize = 1000 )
		{
			SegmentSize = segmentSize;
			Info = new ApiListInfo();
		}
		public virtual void Clear()
		{
			Info.Clear();
		}

		public ApiListInfo ReqInfo { get; private set; }
		public uint SegOffset { get; private set; }

		public delegate void SsrcUpdateCompletedHandler( ApiError error );
		SsrcUpdateCompletedHandler completedCallback;
		Dispatcher dispatcher;
		ApiQueue queue;

		/// <summary>
		/// A call made while a request is pending does nothing, and its callback is not stored or
		/// invoked.
		/// </summary>
		public virtual void SsrcUpdate( Dispatcher dispatcher = null,
					SsrcUpdateCompletedHandler completedCallback = null, ApiQueue queue = null )
		{
			if ( ssrcRequest == null )
			{
				this.completedCallback = completedCallback;
				this.dispatcher = dispatcher;
				// Snapshot of the list's last update time and last id at the start of the run,
				// kept until the run ends.
				ReqInfo = new ApiListInfo( Info.LastUpdated, Info.LastId );
				SegOffset = 0;

				ssrcRequest = SsrcUpdateRequestAlloc();
				if ( queue == null )
				{
					this.queue = ApiQueue.DefaultQueue;
				}
				else
				{
					this.queue = queue;
				}
				// If the first request cannot be queued, the request is dropped and the callback
				// receives a general error at once.
				if ( !this.queue.Add( ssrcRequest ) )
				{
					ssrcRequest = null;
					OnCompleted( new ApiError( ApiError.ErrorType.General, "API queue add failed" ) );
				}
			}
		}

		protected virtual void SsrcUpdateCompleted( ApiResult result )
		{
			ApiError error = result.Error;
			bool done = true;

			if ( result.Success )
			{
				if ( result is ApiListResult<TItem> listResult )
				{
					// With a dispatcher, the merge is posted at background priority, so it can run
					// after the next segment request is already queued. Without one, it runs on
					// the calling thread before continuing.
					if ( dispatcher != null )
					{
						dispatcher.BeginInvoke( DispatcherPriority.Background, new FromApiListDelegate( FromApiList ), listResult.List );
					}
					else
					{
						FromApiList( listResult.List );
					}
					// A non-empty segment continues the run from that segment's last id; an empty
					// segment ends it.
					if ( listResult.List.Count > 0 )
					{
						done = false;
						SegOffset = listResult.List.Info.LastId;
					}
				}
				else
				{
					error = new ApiError( ApiError.ErrorType.Parse, "Unexpected list result type" );
				}
			}

			if ( !done )
			{
				ssrcRequest = SsrcUpdateRequestAlloc();
				// If the add fails the run ends below: the state is reset and the error reported.
				if ( !queue.Add( ssrcRequest ) )
				{
					error = new ApiError( ApiError.ErrorType.General, "API queue add failed" );
					done = true;
				}
				else
				{
					queue.Start();
				}
			}
			if ( done )
			{
				// All run state is cleared before the callback runs, and the callback reference is
				// dropped after it returns.
				ssrcRequest = null;
				dispatcher = null;
				ReqInfo = null;
				SegOffset = 0;
				queue = null;
				OnCompleted( error );
				completedCallback = null;
			}
		}
		void OnCompleted( ApiError error )
		{
			if ( completedCallback != null )
			{
				completedCallback( error );
			}
		}

		private delegate void FromApiListDelegate( ApiList<TItem> result );
		public virtual void FromApiList( ApiList<TItem> list )
		{
			// Info keeps the maximum of its own and the segment's values. Items are added without
			// per-item events, and a single Reset event follows.
			Info.MaxOf( list.Info );
			foreach ( TItem item in list )
			{
				Add( item, false );
			}
			OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
		}
		public virtual ApiList<TItem> ToApiList()
		{
			// Only LastUpdated and LastId are copied from Info; the items follow the derived
			// enumerator's order.
			ApiList<TItem> result = new ApiList<TItem>();
			result.Info.LastUpdated = Info.LastUpdated;
			result.Info.LastId = Info.LastId;
			foreach ( TItem item in this )
			{
				result.Add( item );
			}
			return result;
		}

		public abstract void Add( TItem item, bool notify = true );
		public abstract void Remove( TItem item );
		protected abstract ApiListRequest SsrcUpdateRequestAlloc();

		public abstract IEnumerator<TItem> GetEnumerator();
		IEnumerator GetEnumeratorT()
		{
			return GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumeratorT();
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;
		protected virtual void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
		{
			CollectionChanged?.Invoke( this, e );
		}

		private delegate void StatusExecutedDelegate();
	}
}
