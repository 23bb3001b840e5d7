/*
 * Keeps each competition participant's seed times, personal records and season bests in step with
 * the SSRC API. Requests go into an ApiQueue, and each completion callback checks the result,
 * applies it to the participant on the dispatcher's thread and refreshes the status line. Changes
 * to the participant list, the seed time settings, the season or the connection state queue new
 * requests. Replacing the competition drops any queued requests first.
 */
using System.Windows.Threading;
using Vitesse.Competition;
using Vitesse.Lib;
using Vitesse.Competition.Races;
using System.Collections.Specialized;
using System.Windows;
using Vitesse;
using Vitesse.SsrcApi;
using Vitesse.SsrcApiAsync;
using Vitesse.UI;
using Vitesse.Competition.Skaters;
using Connection = Vitesse.SsrcApiAsync.Connection;
using ApiResult = Vitesse.SsrcApi.ApiResult;
using ApiError = Vitesse.SsrcApi.ApiError;

namespace Vitesse
{
	class ParticipantTimesManager
	{
		/// <summary>
		/// Queue and Connection are set before Competition because the Competition setter calls
		/// UpdateAll, which reads Connection.IsConnected and adds to Queue.
		/// </summary>
		public ParticipantTimesManager(Connection connection, IStatus status, Dispatcher dispatcher, Competition.Competition competition = null)
		{
			Queue = new ApiQueue();
			Connection = connection;
			Status = status;
			Dispatcher = dispatcher;
			Competition = competition;
		}

		public Connection Connection
		{
			get { return connection; }
			private set
			{
				connection = value;
				connection.Connected += Connection_Connected;
				connection.Disconnected += Connection_Disconnected;
			}
		}

		public Competition.Competition Competition
		{
			get { return competition; }
			// Queued requests and the handlers on the old competition are dropped first, so its
			// events no longer queue work. A non-null value then gets handlers and a full refresh.
			set
			{
				// Clean up event handlers
				if (competition != null)
				{
					Clear();
					competition.Participants.CollectionChanged -= Participants_CollectionChanged;
					competition.SeedTimesConfig.PropertyChanged -= SeedTimesConfig_PropertyChanged;
					competition.SeasonChanged -= Competition_SeasonChanged;
				}

				competition = value;

				if (competition != null)
				{
					// Attach event handlers
					competition.Participants.CollectionChanged += Participants_CollectionChanged;
					competition.SeedTimesConfig.PropertyChanged += SeedTimesConfig_PropertyChanged;
					competition.SeasonChanged += Competition_SeasonChanged;

					UpdateAll();
				}
			}
		}

		public class SsrcUpdateErrorArgs
		{
			public ApiError Error { get; private set; }
			public string Info { get; private set; }

			public SsrcUpdateErrorArgs(ApiError error, string info)
			{
				Error = error;
				Info = info;
			}
		}
		public delegate void SsrcUpdateErrorHandler(SsrcUpdateErrorArgs args);
		public event SsrcUpdateErrorHandler SsrcUpdateError;

		private void OnError(ApiError error, string info)
		{
			if (SsrcUpdateError != null)
				SsrcUpdateError(new SsrcUpdateErrorArgs(error, info));
		}

		/// <summary>
		/// The status is refreshed only when something was actually removed.
		/// </summary>
		private void Clear()
		{
			if (!Queue.IsEmpty)
			{
				Queue.Clear();
				StatusUpdate();
			}
		}

		/// <summary>
		/// Pending requests force all three kinds on, because Clear below drops requests of every
		/// kind. For example, a season change while PR requests are waiting requeues seed times,
		/// PRs and SBs. While disconnected nothing is queued until Connection_Connected calls this
		/// again.
		/// </summary>
		private void UpdateAll(bool seedTimes = true, bool prs = true, bool sbs = true)
		{
			if (!Queue.IsEmpty)
				seedTimes = prs = sbs = true;
			Clear();

			if (Connection.IsConnected)
			{
				foreach (Participant participant in Competition.Participants)
					UpdateParticipant(participant, seedTimes, prs, sbs);
			}
		}

		private void UpdateParticipant(Participant participant, bool seedTimes = true, bool prs = true, bool sbs = true)
		{
			if (Connection.IsConnected && !participant.IsNewSkater)
			{
				if (seedTimes)
					SeedTimesUpdate(participant);
				if (prs)
					PRsUpdate(participant);
				if (sbs)
					SBsUpdate(participant);
			}	
		}

		#region Seed Times
		private void SeedTimesUpdate(Participant participant)
		{
			// The date range, ISU flag and track filter are read from the seed time settings at
			// the moment the request is queued.
			SeedTimesRequest request = new SeedTimesRequest(SeedTimesUpdateCompleted,
				participant.Id, 
				Competition.SeedTimesConfig.StartDate,
				Competition.SeedTimesConfig.EndDate,
				Competition.SeedTimesConfig.ISU,
				Competition.SeedTimesConfig.TrackFilter
				);
			Queue.Add(request);

			StatusUpdate();
		}

		private void SeedTimesUpdateCompleted(ApiResult result)
		{
			// A failed result keeps its own error, and a successful one of the wrong type becomes
			// a Parse error. Dispatcher.Invoke waits for the bests to be applied on the
			// dispatcher's thread, so status and error reporting come after the update. The PR and
			// SB callbacks work the same way.
			ApiError error = result.Error;

			if (result.Success)
			{
				SkaterBestsResult bestsResult = result as SkaterBestsResult;
				if (bestsResult != null)
				{
					Dispatcher.Invoke(() => SeedTimesUpdateParticipant(bestsResult));
				}
				else
					error = new ApiError(ApiError.ErrorType.Parse, "Unexpected seed times result type");
			}

			StatusUpdate();
			if (error != null)
				OnError(error, "seed times");
		}

		private void SeedTimesUpdateParticipant(SkaterBestsResult result)
		{
			// The skater is looked up by id when the result arrives. Any exception from the lookup
			// or the update is discarded, so such a result is dropped without an error event.
			try
			{
				Participant participant = Competition.Participants[result.SkaterId];
				participant.SsrcSeedTimesUpdate(result.Bests);
			}
			catch { }
		}
		#endregion

		#region Personal Records
		private void PRsUpdate(Participant participant)
		{
			PRRequest request = new PRRequest(PRsUpdateCompleted, participant.Id);
			Queue.Add(request);

			StatusUpdate();
		}

		private void PRsUpdateCompleted(ApiResult result)
		{
			ApiError error = result.Error;

			if (result.Success)
			{
				SkaterBestsResult bestsResult = result as SkaterBestsResult;
				if (bestsResult != null)
				{
					Dispatcher.Invoke(() => PRsUpdateParticipant(bestsResult));
				}
				else
					error = new ApiError(ApiError.ErrorType.Parse, "Unexpected PRs result type");
			}

			StatusUpdate();
			if (error != null)
				OnError(error, "PRs");
		}

		private void PRsUpdateParticipant(SkaterBestsResult result)
		{
			try
			{
				Participant participant = Competition.Participants[result.SkaterId];
				participant.SsrcPRsUpdate(result.Bests);
			}
			catch { }
		}
		#endregion

		#region Season bests
		private void SBsUpdate(Participant participant)
		{
			// Season bests are requested from the season start derived from the competition's
			// start date.
			SBRequest request = new SBRequest(SBsUpdateCompleted, participant.Id, DateFormatter.SeasonStart(Competition.StartDate));
			Queue.Add(request);

			StatusUpdate();
		}

		private void SBsUpdateCompleted(ApiResult result)
		{
			ApiError error = result.Error;

			if (result.Success)
			{
				SkaterBestsResult bestsResult = result as SkaterBestsResult;
				if (bestsResult != null)
				{
					Dispatcher.Invoke(() => SBsUpdateParticipant(bestsResult));
				}
				else
					error = new ApiError(ApiError.ErrorType.Parse, "Unexpected SBs result type");
			}

			StatusUpdate();
			if (error != null)
				OnError(error, "SBs");
		}

		private void SBsUpdateParticipant(SkaterBestsResult result)
		{
			try
			{
				Participant participant = Competition.Participants[result.SkaterId];
				participant.SsrcSBsUpdate(result.Bests);
			}
			catch { }
		}
		#endregion

		private void StatusUpdate()
		{
			if (Status != null)
			{
				// With 3 requests in progress and 10 waiting, this reads "Retrieving skater times
				// (Active=3, Pending=10)".
				if (Queue.IsEmpty)
					Status.Clear();
				else
					Status.Update("Retrieving skater times (Active=" + Queue.InProgressCount + ", Pending=" + Queue.PendingCount + ")", true);
			}
		}

		private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only additions and resets queue requests. Other actions are ignored, as are added
			// items that are not Participants.
			switch (e.Action)
			{
				// New participant
				case NotifyCollectionChangedAction.Add:
					foreach (object item in e.NewItems)
					{
						Participant newP = item as Participant;
						if (newP != null)
							UpdateParticipant(newP);
					}	
					break;

				// New Data Source or significant change
				case NotifyCollectionChangedAction.Reset:
					UpdateAll();
					break;
			}
		}

		/// <summary>
		/// Only seed times are re-requested, unless other requests were pending (see UpdateAll).
		/// </summary>
		private void SeedTimesConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Seed times changed
			UpdateAll(true, false, false);
		}

		private void Competition_SeasonChanged()
		{
			// Season changed
			UpdateAll(false, false, true);
		}

		private void Connection_Disconnected()
		{
			// Pending requests are cleared on disconnection
			Clear();
		}

		/// <summary>
		/// Anything queued was cleared on disconnect, so all three kinds are requested again for
		/// every participant.
		/// </summary>
		private void Connection_Connected()
		{
			if (Competition != null)
				UpdateAll();
		}

		private ApiQueue Queue { get; set; }
		private IStatus Status { get; set; }
		private Dispatcher Dispatcher { get; set; }
		private Connection connection;
		private Competition.Competition competition;
	}
}
