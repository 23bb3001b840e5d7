// Stand-in for the online results service (SSRC API), for local runs and tests. It serves
// GET {BaseUrl}json/<call>.php?... from a small data file; every answer is computed from that data
// and the query, in the JSON form the parsers in src/Json and src/SsrcApi(Async) read.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SsrcApiStandIn
{
	public class StandInServer : IDisposable
	{
		private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss";
		private const string DateFormat = "yyyy-MM-dd";

		private readonly StandInData data;
		private HttpListener listener;
		private Thread thread;

		public int Port { get; private set; }
		/// "http://127.0.0.1:PORT/"; the client calls BaseUrl + "json/" + call.
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		public StandInServer() : this(StandInData.Load()) { }
		public StandInServer(string dataFile) : this(StandInData.Load(dataFile)) { }
		public StandInServer(StandInData data) { this.data = data; }

		/// Binds to 127.0.0.1:port (0 = a free port) and serves on a background thread; returns the port.
		public int Start(int port = 0)
		{
			if (listener != null) { throw new InvalidOperationException("already started"); }
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { l.Start(); }
				catch (HttpListenerException) when (port == 0 && attempt < 5) { l.Close(); continue; }
				listener = l;
				Port = p;
				break;
			}
			thread = new Thread(Serve) { IsBackground = true, Name = "SsrcApiStandIn" };
			thread.Start();
			return Port;
		}

		public void Stop()
		{
			HttpListener l = listener;
			listener = null;
			if (l == null) { return; }
			try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
			thread?.Join(2000);
		}

		public void Dispose() { Stop(); }

		private static int FreePort()
		{
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		private void Serve()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { break; }   // stopped
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			JToken body;
			try
			{
				string raw = ctx.Request.RawUrl ?? "/";
				int q = raw.IndexOf('?');
				string path = q >= 0 ? raw.Substring(0, q) : raw;
				NameValueCollection query = HttpUtility.ParseQueryString(q >= 0 ? raw.Substring(q + 1) : "");
				body = Answer(path.TrimStart('/'), query, out status);
			}
			catch (Exception e)
			{
				status = 400;
				body = Error("bad request: " + e.Message);
			}
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.OutputStream.Close();
			}
			catch (Exception) { }   // client went away
		}

		private static JObject Error(string message) { return new JObject(new JProperty("error", message)); }

		/// Query value with URL-decoding already done and surrounding double quotes stripped; null if absent.
		private static string Param(NameValueCollection query, string key)
		{
			string v = query[key];
			return v == null ? null : v.Trim().Trim('"');
		}

		/// The answer for one call; status is 200, or 404 for an unknown call or skater (with an
		/// {"error":...} body, never an empty one).
		public JToken Answer(string path, NameValueCollection query, out int status)
		{
			status = 200;
			if (!path.StartsWith("json/")) { status = 404; return Error("unknown api type: " + path); }
			string call = path.Substring(5);
			switch (call)
			{
				case "status.php": return new JObject(new JProperty("status", "ok"));
				case "app_versions.php":
					return new JObject(new JProperty("vitesse", JObject.FromObject(new
					{ major = data.AppVersion.Major, minor = data.AppVersion.Minor, build = data.AppVersion.Build, notes = data.AppVersion.Notes })));
				case "country_list.php":
					return List(query, "countries", data.Countries, c => c.Id, c => c.Updated, c => new JObject(
						new JProperty("id", c.Id), new JProperty("abbrev", c.Abbrev), new JProperty("name", c.Name), new JProperty("native", c.Native)));
				case "track_list.php":
					return List(query, "tracks", data.Tracks, t => t.Id, t => t.Updated, t => new JObject(
						new JProperty("id", t.Id), new JProperty("location", t.Location)));
				case "skater_list.php":
					return List(query, "skaters", data.Skaters, s => s.Id, s => s.Updated, SkaterJson);
				case "skaters_omitted.php": return new JObject(new JProperty("omitted", new JArray(data.Omitted)));
			}
			if (call != "personal_records.php" && call != "season_bests.php" && call != "seed_times.php")
			{ status = 404; return Error("unknown call: " + call); }

			string skaterStr = Param(query, "skater");
			if (!uint.TryParse(skaterStr, NumberStyles.None, CultureInfo.InvariantCulture, out uint skaterId))
			{ status = 400; return Error("skater missing or not a number"); }
			if (SkaterById(skaterId) == null)
			{ status = 404; return Error("skater " + skaterId + " not found"); }
			IEnumerable<ResultData> results = data.Results.Where(r => r.Skater == skaterId);

			switch (call)
			{
				case "personal_records.php":
					return new JObject(new JProperty("skater", skaterId), new JProperty("records", Bests(results)));
				case "season_bests.php":
					int start = int.Parse(Param(query, "start"), CultureInfo.InvariantCulture);
					DateTime from = new DateTime(start, 7, 1), to = new DateTime(start + 1, 6, 30);
					JObject season = new JObject(new JProperty("start", start),
						new JProperty("records", Bests(results.Where(r => r.Day >= from && r.Day <= to))));
					return new JObject(new JProperty("skater", skaterId), new JProperty("seasons", new JArray(season)));
				default: // seed_times.php
					DateTime first = StandInData.ParseDate(Param(query, "start")), last = StandInData.ParseDate(Param(query, "end"));
					results = results.Where(r => r.Day >= first && r.Day <= last);
					if (Param(query, "filter") == "1") { results = results.Where(r => r.Isu); }
					HashSet<ushort> itrack = Ids(Param(query, "itrack")), xtrack = Ids(Param(query, "xtrack"));
					if (itrack != null) { results = results.Where(r => itrack.Contains(r.Track)); }
					if (xtrack != null) { results = results.Where(r => !xtrack.Contains(r.Track)); }
					string itypeStr = Param(query, "itype");
					if (!string.IsNullOrEmpty(itypeStr))
					{
						int itype = int.Parse(itypeStr, CultureInfo.InvariantCulture);
						results = results.Where(r =>
						{
							TrackData t = data.Tracks.FirstOrDefault(x => x.Id == r.Track);
							return t != null && (itype & t.TypeBit) != 0 && (itype & t.AltitudeBit) != 0;
						});
					}
					return new JObject(new JProperty("skater", skaterId), new JProperty("times", Bests(results)));
			}
		}

		private SkaterData SkaterById(uint id) { return data.Skaters.FirstOrDefault(s => s.Id == id); }

		private static HashSet<ushort> Ids(string list)
		{
			if (string.IsNullOrWhiteSpace(list)) { return null; }
			return new HashSet<ushort>(list.Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Select(s => ushort.Parse(s.Trim(), CultureInfo.InvariantCulture)));
		}

		/// Entries newer than the query's lastupdated (timestamp) or lastid; the header carries the
		/// newest timestamp and the highest id of the whole list, so the client can ask for changes later.
		private static JObject List<T>(NameValueCollection query, string key, List<T> items,
			Func<T, uint> id, Func<T, string> updated, Func<T, JObject> toJson)
		{
			string lu = Param(query, "lastupdated"), li = Param(query, "lastid");
			DateTime? lastUpdated = string.IsNullOrEmpty(lu) ? (DateTime?)null : StandInData.ParseDate(lu);
			uint? lastId = string.IsNullOrEmpty(li) ? (uint?)null : uint.Parse(li, CultureInfo.InvariantCulture);
			IEnumerable<T> selected = items;
			if (lastUpdated.HasValue || lastId.HasValue)
			{
				selected = items.Where(i => (lastUpdated.HasValue && StandInData.ParseDate(updated(i)) > lastUpdated.Value)
					|| (lastId.HasValue && id(i) > lastId.Value));
			}
			DateTime newest = items.Count == 0 ? new DateTime(2000, 1, 1) : items.Max(i => StandInData.ParseDate(updated(i)));
			return new JObject(
				new JProperty("lastupdated", newest.ToString(TimestampFormat, CultureInfo.InvariantCulture)),
				new JProperty("lastid", items.Count == 0 ? 0 : items.Max(id)),
				new JProperty(key, new JArray(selected.Select(toJson))));
		}

		private static JObject SkaterJson(SkaterData s)
		{
			JObject o = new JObject(new JProperty("id", s.Id), new JProperty("cn", s.Country), new JProperty("g", s.Male ? "m" : "f"),
				new JProperty("fn", s.Family), new JProperty("gn", s.Given), new JProperty("sf", s.Suffix ?? ""),
				new JProperty("fx", s.FamilyNative ?? ""));
			if (!string.IsNullOrEmpty(s.GivenNative)) { o.Add("gx", s.GivenNative); }
			if (!string.IsNullOrEmpty(s.Dob)) { o.Add("db", s.Dob); }
			return o;
		}

		/// Best (lowest) time per distance, earliest date first on a tie, ordered by distance.
		private static JArray Bests(IEnumerable<ResultData> results)
		{
			return new JArray(results.GroupBy(r => r.Distance).OrderBy(g => g.Key)
				.Select(g => g.OrderBy(r => r.Hundredths).ThenBy(r => r.Day).First())
				.Select(BestJson));
		}

		private static JObject BestJson(ResultData r)
		{
			JObject o = new JObject(new JProperty("distance", r.Distance), new JProperty("time", r.Time),
				new JProperty("date", r.Day.ToString(DateFormat, CultureInfo.InvariantCulture)), new JProperty("location", r.Location));
			if (!string.IsNullOrEmpty(r.Name)) { o.Add("name", r.Name); }
			return o;
		}
	}
}
