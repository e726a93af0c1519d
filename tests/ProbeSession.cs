using System;
using System.Threading;
using ProbeStandIn;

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

		public void Dispose()
		{
			Probe.Stop();
		}
	}
}
