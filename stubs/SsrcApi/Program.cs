// Stand-in for the online results service (SSRC API), for local runs and tests.
// Usage: dotnet run --project stubs/SsrcApi -- [port] [datafile]   (port 0 or none = a free port)
using System;
using System.Globalization;
using System.Threading;

namespace SsrcApiStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
			using (StandInServer server = args.Length > 1 ? new StandInServer(args[1]) : new StandInServer())
			{
				server.Start(port);
				Console.WriteLine("SSRC API stand-in serving " + server.BaseUrl + "json/...; Ctrl+C to stop.");
				ManualResetEventSlim stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				stop.Wait();
			}
			return 0;
		}
	}
}
