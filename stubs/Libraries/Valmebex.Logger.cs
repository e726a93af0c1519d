// Stand-in for the Valmebex.Logger library (the logger framework that PrimeProbe2Logger derives
// from), which no registry serves. Only the members that src/ calls, doing the real work: the
// base opens its serial port, wakes the probe, sends commands, gathers replies through
// ILoggerComms.GetNextResponse and keeps each reply's event args in m_objResponses.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Valmebex.SerialComms;

namespace Valmebex.Logger
{
	/// <summary>How the logger is reached</summary>
	public enum CommsType
	{
		RS232,
		USB
	}

	/// <summary>One bit a command; each name carries its value</summary>
	[Flags]
	public enum LoggerCommandFlags : ulong
	{
		CommandFlag04 = 4,
		CommandFlag08 = 8,
		CommandFlag16 = 16,
		CommandFlag32 = 32,
		CommandFlag64 = 64,
		CommandFlag128 = 128,
		CommandFlag256 = 256,
		CommandFlag512 = 512,
		CommandFlag1024 = 1024,
		CommandFlag2048 = 2048,
		CommandFlag4096 = 4096,
		CommandFlag8192 = 8192,
		CommandFlag16384 = 16384,
		CommandFlag32768 = 32768,
		CommandFlag65536 = 65536,
		CommandFlag131072 = 131072,
		CommandFlag262144 = 262144,
		CommandFlag524288 = 524288,
		CommandFlag1048576 = 1048576,
		CommandFlag2097152 = 2097152,
		CommandFlag4194304 = 4194304,
		CommandFlag8388608 = 8388608,
		CommandFlag16777216 = 16777216,
		CommandFlag33554432 = 33554432,
		CommandFlag67108864 = 67108864,
		CommandFlag134217728 = 134217728,
		CommandFlag268435456 = 268435456,
		CommandFlag536870912 = 536870912,
		CommandFlag1073741824 = 1073741824,
		CommandFlag2147483648 = 2147483648,
		CommandFlag4294967296 = 4294967296,
		CommandFlag8589934592 = 8589934592,
		CommandFlag17179869184 = 17179869184,
		CommandFlag34359738368 = 34359738368,
		CommandFlag68719476736 = 68719476736,
		CommandFlag137438953472 = 137438953472,
		CommandFlag274877906944 = 274877906944,
		CommandFlag549755813888 = 549755813888,
		CommandFlag1099511627776 = 1099511627776,
		CommandFlag2199023255552 = 2199023255552,
		CommandFlag4398046511104 = 4398046511104,
		CommandFlag8796093022208 = 8796093022208,
		CommandFlag17592186044416 = 17592186044416,
		CommandFlag35184372088832 = 35184372088832
	}

	/// <summary>Carries the text of a reply to the event args built from it</summary>
	public class LoggerResponseEventArgs : EventArgs
	{
		/// <summary>The whole reply as it was gathered</summary>
		public string Response { get; set; }
	}

	/// <summary>A reply that the logger knows by its header</summary>
	public class LoggerResponse
	{
		private readonly string m_strHeader;
		private readonly LoggerCommandFlags m_eFlag;
		private readonly Type m_EventArgsType;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="arHeader">Text that the reply starts with</param>
		/// <param name="eFlag">The command's bit</param>
		/// <param name="strDescription">What the reply is</param>
		/// <param name="eventArgsType">Event args type built from the reply</param>
		public LoggerResponse(byte[] arHeader, LoggerCommandFlags eFlag, string strDescription, Type eventArgsType)
		{
			m_strHeader = Encoding.ASCII.GetString(arHeader);
			m_eFlag = eFlag;
			m_EventArgsType = eventArgsType;
		}

		/// <summary>Event args of the last reply with this header</summary>
		public LoggerResponseEventArgs LastResponseEventArgs { get; set; }

		internal LoggerCommandFlags Flag { get { return m_eFlag; } }

		internal bool Matches(string strReply)
		{
			return strReply.StartsWith(m_strHeader, StringComparison.Ordinal);
		}

		/// <summary>Builds this reply's event args from the reply text and keeps them</summary>
		internal void Store(string strReply)
		{
			LoggerResponseEventArgs args = new LoggerResponseEventArgs();
			args.Response = strReply;
			LastResponseEventArgs = (LoggerResponseEventArgs)Activator.CreateInstance(m_EventArgsType, args);
		}
	}

	/// <summary>The logger's replies, looked up by the command's flag bit</summary>
	public class LoggerResponseCollection
	{
		private readonly List<LoggerResponse> m_Responses;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="arResponses">The logger's replies</param>
		public LoggerResponseCollection(IEnumerable<LoggerResponse> arResponses)
		{
			m_Responses = new List<LoggerResponse>(arResponses);
		}

		/// <summary>The reply whose flag has the value of eFlag, any enum of command bits</summary>
		public LoggerResponse this[Enum eFlag]
		{
			get
			{
				ulong ulFlag = Convert.ToUInt64(eFlag);
				LoggerResponse response = m_Responses.Find(r => (ulong)r.Flag == ulFlag);
				if (response == null)
					throw new KeyNotFoundException("No response for " + eFlag);
				return response;
			}
		}

		internal LoggerResponse Find(string strReply)
		{
			return m_Responses.Find(r => r.Matches(strReply));
		}
	}

	/// <summary>What a logger gives its base</summary>
	public interface ILogger
	{
		/// <summary>Every reply the logger knows</summary>
		LoggerResponse[] LoggerResponses { get; }

		/// <summary>Wakes the logger once the port is open</summary>
		bool SendLoggerWakeUp();
	}

	/// <summary>How the base gathers a reply</summary>
	public interface ILoggerComms
	{
		/// <summary>Next reply, its size known</summary>
		byte[] GetNextResponse(TimeoutFlag objTimeoutFlag);

		/// <summary>Next reply</summary>
		byte[] GetNextResponse(ref TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize);
	}

	/// <summary>Base of a logger's command builder</summary>
	public class LoggerCommandBuilder
	{
		/// <summary>The logger the commands are built for</summary>
		protected Logger m_objLogger;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="logger">The logger the commands are built for</param>
		public LoggerCommandBuilder(Logger logger)
		{
			m_objLogger = logger;
		}
	}

	/// <summary>Base of every logger: its port, its commands and their replies</summary>
	public class Logger
	{
		/// <summary>Replies by command flag, from ILogger.LoggerResponses</summary>
		protected LoggerResponseCollection m_objResponses;

		private readonly SerialPort m_SerialPort = new SerialPort();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eCommsType">How the logger is reached</param>
		public Logger(CommsType eCommsType)
		{
			CommsType = eCommsType;
			ILogger logger = this as ILogger;
			m_objResponses = new LoggerResponseCollection(logger != null ? logger.LoggerResponses : new LoggerResponse[0]);
		}

		/// <summary>How the logger is reached</summary>
		public CommsType CommsType { get; set; }

		/// <summary>The serial port</summary>
		public SerialPort SerialPort { get { return m_SerialPort; } }

		/// <summary>How long a command waits for its reply</summary>
		public TimeSpan HardwareInactivityTimeout { get; set; } = new TimeSpan(0, 0, 15);

		/// <summary>
		/// Opens the port and wakes the logger; the port is closed again when it does not wake.
		/// </summary>
		public virtual bool Connect(IWin32Window owner, int iPortNo)
		{
			SerialPort.Settings.Port = iPortNo;
			if (!SerialPort.Open())
				return false;

			ILogger logger = this as ILogger;
			if (logger == null || logger.SendLoggerWakeUp())
				return true;

			SerialPort.Close();
			return false;
		}

		/// <summary>Closes the port</summary>
		public virtual void Disconnect()
		{
			SerialPort.Close();
		}

		/// <summary>
		/// Sends a command and gathers its reply; the reply whose header it starts with gets its
		/// event args. False when nothing came back or no header fits.
		/// </summary>
		public bool SendCommand(byte[] arCommand, string strDesc, LoggerCommandFlags eFlags)
		{
			if (!SerialPort.SendString(Encoding.ASCII.GetString(arCommand)))
				return false;

			TimeoutFlag objTimeoutFlag = new TimeoutFlag((int)HardwareInactivityTimeout.TotalMilliseconds);
			string strReply;
			try
			{
				strReply = Encoding.ASCII.GetString(((ILoggerComms)this).GetNextResponse(ref objTimeoutFlag, true));
			}
			catch (SCTimeoutException)
			{
				return false;
			}

			LoggerResponse response = m_objResponses.Find(strReply);
			if (strReply.Length == 0 || response == null)
				return false;

			response.Store(strReply);
			return true;
		}

		/// <summary>Text to bytes as they go down the line</summary>
		protected byte[] StringToArray(string strText)
		{
			return Encoding.ASCII.GetBytes(strText);
		}
	}
}
