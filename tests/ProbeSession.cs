using System;
using System.Threading;
using ProbeStandIn;
using Xunit;

// The USB trace file and the modem console's entry are one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	/// <summary>A probe stand-in on its own COM port number, and a logger set to that port</summary>
	internal sealed class ProbeSession : IDisposable
	{
		private static int s_intLastComPort = 10;

		public readonly Probe Probe = new Probe();
		public readonly PrimeProbe2Logger Logger = new PrimeProbe2Logger(CommsType.RS232);
		public readonly int ComPort = Interlocked.Increment(ref s_intLastComPort);

		public ProbeSession(string strLoggerType = "ML252", string strVersion = "3.40")
		{
			Probe.LoggerType = strLoggerType;
			Probe.Version = strVersion;
			Environment.SetEnvironmentVariable("VALMEBEX_COM" + ComPort, "127.0.0.1:" + Probe.ListenRs232(0));
			Logger.SerialPort.Settings.Port = ComPort;
		}

		/// <summary>A PrimeProbe 3 whose modem console is the active connection entry</summary>
		public static ProbeSession Usb()
		{
			ProbeSession session = new ProbeSession("MV252");
			session.Probe.Model = 22;
			Environment.SetEnvironmentVariable("LIBMCP_ACTIVE_ENTRY", "PP3=127.0.0.1:" + session.Probe.ListenUsb(0));
			return session;
		}

		public void Dispose()
		{
			Probe.Stop();
		}
	}
}
