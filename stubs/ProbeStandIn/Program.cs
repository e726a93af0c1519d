// Starts the probe stand-in (a device is not rebuilt; see Probe.cs) and keeps it answering until
// it is stopped.
using System;
using System.Threading;

namespace ProbeStandIn
{
	internal static class Program
	{
		private const string Usage =
			"ProbeStandIn [--rs232 PORT] [--usb PORT] [--type ML252] [--version 3.40] [--serial PP-0001]\n" +
			"             [--model 4] [--flow 12.5] [--batteries 100,85] [--voltages 3.61,3.58] [--alarm CODE:TEXT]...";

		private static int Main(string[] args)
		{
			Probe probe = new Probe();
			int intRs232 = -1, intUsb = -1;
			try
			{
				for (int i = 0; i < args.Length; i += 2)
				{
					string strValue = args[i + 1];
					switch (args[i])
					{
						case "--rs232": intRs232 = int.Parse(strValue); break;
						case "--usb": intUsb = int.Parse(strValue); break;
						case "--type": probe.LoggerType = strValue; break;
						case "--version": probe.Version = strValue; break;
						case "--serial": probe.SerialNumber = strValue; break;
						case "--model": probe.Model = int.Parse(strValue); break;
						case "--flow": probe.Flow = double.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture); break;
						case "--batteries": probe.Batteries = strValue; break;
						case "--voltages": probe.Voltages = strValue.Split(','); break;
						case "--alarm": probe.Alarms.Add(strValue); break;
						default: throw new FormatException(args[i]);
					}
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			if (intRs232 < 0 && intUsb < 0)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}

			Console.WriteLine("{0} V{1}, serial {2}, model {3}", probe.LoggerType, probe.Version, probe.SerialNumber, probe.Model);
			if (intRs232 >= 0)
				Console.WriteLine("RS232 lines on 127.0.0.1:{0}", probe.ListenRs232(intRs232));
			if (intUsb >= 0)
				Console.WriteLine("Modem console on 127.0.0.1:{0}", probe.ListenUsb(intUsb));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
