// Stand-in for a PrimeProbe flow meter probe (a device is not rebuilt): its settings held in
// memory and read back as written, its identity and live readings from its start options. It
// answers RS232 lines on one loopback port and, for a PrimeProbe 3, modem-console lines on
// another, both from the same settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ProbeStandIn
{
	/// <summary>A probe that answers over loopback TCP</summary>
	public class Probe
	{
		private static readonly CultureInfo Meter = CultureInfo.InvariantCulture;

		/// <summary>Settings that writes change, by command name, with a new probe's values</summary>
		private readonly Dictionary<string, string> m_Settings = new Dictionary<string, string>
		{
			{ "PDIMV", "100" }, { "SIPOS", "1" }, { "FRFS1", "141.37" }, { "FRMUT", "0" }, { "FRMUV", "1" },
			{ "EPDEN", "1" }, { "CH1PV", "10" }, { "CH2PV", "10" }, { "CH1PT", "16" }, { "CH2PT", "16" },
			{ "MFTCV", "5" }, { "MFSKT", "25" }, { "MFCUT", "0.5" }, { "ENSST", "1" }, { "ENSVE", "1" },
			{ "ENSSN", "2" }, { "OUT1F", "14" }, { "OUT2F", "0" }, { "LLANG", "0" }, { "VTDPP", "2" },
			{ "VTMUV", "0" }, { "VTMUT", "0" }, { "CFFKI", "1.1376" }, { "CFFKP", "0.8439" }, { "MPROF", "3" },
			{ "RSVDM", "1-32-2.000-mm" }, { "SIDKP", "1" },
			{ "VTTPV", "1234.5" }, { "VTPPV", "234.5" }, { "VTTNV", "12.5" }, { "VTPNV", "2.5" }
		};

		/// <summary>Commands that act once they are written 1, and the totaliser each clears</summary>
		private static readonly Dictionary<string, string> Actions = new Dictionary<string, string>
		{
			{ "EPDCC", null }, { "SZPCC", null }, { "SZPCR", null },
			{ "VTTPR", "VTTPV" }, { "VTPPR", "VTPPV" }, { "VTTNR", "VTTNV" }, { "VTPNR", "VTPNV" }
		};

		private static readonly string[] FlowUnits = { "m3/s", "m3/h", "Sm3/h" };
		private static readonly Dictionary<string, double> LitresOfVolumeUnit = new Dictionary<string, double> { { "0", 1 }, { "2", 1000 } };
		private static readonly Dictionary<string, string> VolumeUnits = new Dictionary<string, string> { { "0", "l" }, { "2", "m3" } };

		private readonly object m_Lock = new object();
		private readonly List<TcpListener> m_Listeners = new List<TcpListener>();

		/// <summary>Logger type that MODSV gives, e.g. ML252 or MV252</summary>
		public string LoggerType { get; set; } = "ML252";

		/// <summary>Firmware version that MODSV gives</summary>
		public string Version { get; set; } = "3.40";

		/// <summary>Serial number</summary>
		public string SerialNumber { get; set; } = "PP-0001";

		/// <summary>Live flow in the current flow units</summary>
		public double Flow { get; set; } = 12.5;

		/// <summary>Battery states</summary>
		public string Batteries { get; set; } = "100,85";

		/// <summary>Battery voltages 1 and 2</summary>
		public string[] Voltages { get; set; } = { "3.61", "3.58" };

		/// <summary>Alarms as "code:text", none by default</summary>
		public List<string> Alarms { get; } = new List<string>();

		/// <summary>Sensor model: 4 integrated, 16 remote, 22 PrimeProbe 3</summary>
		public int Model
		{
			get { return int.Parse(this["SMODL"]); }
			set { this["SMODL"] = value.ToString(Meter); }
		}

		/// <summary>A setting by its command name, as the probe holds it</summary>
		public string this[string strName]
		{
			get { lock (m_Lock) return m_Settings[strName]; }
			set { lock (m_Lock) m_Settings[strName] = value; }
		}

		/// <summary>Constructor</summary>
		public Probe()
		{
			Model = 4;
		}

		/// <summary>Listens for RS232 lines on the loopback port; 0 takes a free one. Gives the port.</summary>
		public int ListenRs232(int intPort)
		{
			return Listen(intPort, Rs232Answer);
		}

		/// <summary>Listens for modem-console lines on the loopback port; 0 takes a free one. Gives the port.</summary>
		public int ListenUsb(int intPort)
		{
			return Listen(intPort, UsbAnswer);
		}

		/// <summary>Stops listening for new connections</summary>
		public void Stop()
		{
			foreach (TcpListener listener in m_Listeners)
				listener.Stop();
		}

		private int Listen(int intPort, Func<string, IEnumerable<string>> answer)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, intPort);
			listener.Start();
			m_Listeners.Add(listener);
			new Thread(() => Accept(listener, answer)) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		private static void Accept(TcpListener listener, Func<string, IEnumerable<string>> answer)
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client, answer)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
				// Stopped.
			}
		}

		/// <summary>Answers each line it is sent, line by line</summary>
		private static void Serve(TcpClient client, Func<string, IEnumerable<string>> answer)
		{
			using (client)
			{
				try
				{
					StreamReader reader = new StreamReader(client.GetStream());
					StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
					string strLine;
					while ((strLine = reader.ReadLine()) != null)
					{
						foreach (string strReply in answer(strLine.Trim()))
							writer.WriteLine(strReply);
					}
				}
				catch (IOException)
				{
					// The other end has gone.
				}
			}
		}

		/// <summary>
		/// An RS232 line gets two lines back: itself, then the value of NAME? or the code of
		/// NAME=value. "ACODE=code,NAME=value" writes behind an access code. An empty line gets nothing.
		/// </summary>
		private IEnumerable<string> Rs232Answer(string strLine)
		{
			if (strLine.Length == 0)
				return new string[0];

			string strAnswer = "CMD ERR";
			foreach (string strPart in strLine.Split(','))
			{
				if (strPart.EndsWith("?"))
					strAnswer = Read(strPart.TrimEnd('?')) ?? "CMD ERR";
				else if (strPart.StartsWith("ACODE="))
					strAnswer = "OK";
				else
					strAnswer = Write(strPart);
			}
			return new[] { strLine, strAnswer };
		}

		/// <summary>
		/// A modem-console line gets one line back. "ACODE=code;X" is answered part by part, joined
		/// with ';'; the bare MODSV?, ALARM?, FRVTU?, ENSSN?, ACODE? and ACODE=n on their own.
		/// </summary>
		private IEnumerable<string> UsbAnswer(string strLine)
		{
			string[] arParts = strLine.Split(';');
			if (arParts.Length > 1)
			{
				List<string> replies = new List<string> { "ACODE:OK" };
				for (int i = 1; i < arParts.Length; i++)
					replies.Add(UsbPart(arParts[i]));
				return new[] { string.Join(";", replies) };
			}
			if (strLine == "ACODE?")
				return new[] { this["MFSKT"] };
			if (strLine.StartsWith("ACODE="))
				return new[] { "ACODE:" + Write("MFSKT=" + strLine.Substring(6)) };
			return new[] { Read(strLine.TrimEnd('?')) ?? "CMD ERR" };
		}

		/// <summary>One part of a modem-console line, in the layout its command has there</summary>
		private string UsbPart(string strPart)
		{
			string strName = strPart.Split('=', '?')[0];
			string strChannel = strName.Length == 5 && strName.StartsWith("OP") ? "CH" + strName[2] + strName.Substring(3) : null;
			if (strPart.EndsWith("?"))
			{
				switch (strName)
				{
					case "SIPOS": case "SMODL": case "CFFKI": case "CFFKP":
						return this[strName];
					case "SBVL1": case "SBVL2":
						return "V=" + Voltages[strName[4] - '1'];
					case "OP1PV": case "OP2PV":
						// The console gives pulse values in cubic metres, unit code 2.
						return "2," + (double.Parse(this[strChannel], Meter) * LitresOfVolumeUnit[this["VTMUV"]] / 1000).ToString("R", Meter);
					case "OP1PT": case "OP2PT":
						return this[strChannel] + ":(ms)";
					case "FRFS1":
						return FlowUnits[int.Parse(this["FRMUV"])] + "," + this[strName];
					default:
						string strValue = Read(strName);
						return strValue == null ? strName + ":CMD ERR" : strValue.IndexOf(',') >= 0 ? strValue : strValue + ":OK";
				}
			}
			string strCode;
			if (strName == "OP1PV" || strName == "OP2PV")
			{
				// The value comes with its volume unit code and is kept in the totaliser units.
				string[] arValue = strPart.Substring(6).Split(',');
				double dblValue;
				strCode = arValue.Length == 2 && LitresOfVolumeUnit.ContainsKey(arValue[0]) && double.TryParse(arValue[1], NumberStyles.Float, Meter, out dblValue)
					? Write(strChannel + "=" + (dblValue * LitresOfVolumeUnit[arValue[0]] / LitresOfVolumeUnit[this["VTMUV"]]).ToString("R", Meter))
					: "PARAM ERR";
			}
			else
			{
				strCode = Write(strChannel != null ? strChannel + strPart.Substring(5) : strPart.IndexOf('=') < 0 ? strPart + "=1" : strPart);
			}
			return strName + ":" + strCode;
		}

		/// <summary>The value of a read, null for a command the probe does not know</summary>
		private string Read(string strName)
		{
			lock (m_Lock)
			{
				switch (strName)
				{
					case "MODSV":
						return LoggerType + "," + Version;
					case "SRNUM":
						return SerialNumber;
					case "BATTS":
						return Batteries;
					case "ALARM":
						return Alarms.Count + "," + string.Join(";", Alarms);
					case "FRVTU":
						return FlowUnits[int.Parse(m_Settings["FRMUV"])] + "," + Flow.ToString(Meter);
					case "VTTPV": case "VTPPV": case "VTTNV": case "VTPNV":
						return VolumeUnits[m_Settings["VTMUV"]] + "," + m_Settings[strName];
					case "CH1PV": case "CH2PV":
						// A pulse value means nothing on an output that does not pulse.
						int intFunction = int.Parse(m_Settings["OUT" + strName[2] + "F"]);
						return intFunction >= 14 && intFunction <= 16 ? m_Settings[strName] : "EXEC ERR";
				}
				string strValue;
				return m_Settings.TryGetValue(strName, out strValue) ? strValue : null;
			}
		}

		/// <summary>Carries out NAME=value and gives its return code</summary>
		private string Write(string strPart)
		{
			int iEquals = strPart.IndexOf('=');
			if (iEquals <= 0)
				return "CMD ERR";
			string strName = strPart.Substring(0, iEquals);
			string strValue = strPart.Substring(iEquals + 1);
			double dblValue;
			lock (m_Lock)
			{
				if (Actions.ContainsKey(strName))
				{
					if (Actions[strName] != null)
						m_Settings[Actions[strName]] = "0";
					return "OK";
				}
				if (!m_Settings.ContainsKey(strName) || strName == "SMODL" || strName.StartsWith("VT") && strName.EndsWith("V") && strName != "VTMUV")
					return "CMD ERR";
				if (strName != "RSVDM" && !double.TryParse(strValue, NumberStyles.Float, Meter, out dblValue))
					return "PARAM ERR";
				m_Settings[strName] = strValue;
				return "OK";
			}
		}
	}
}
