// Stand-in for the Valmebex.SerialComms library (the serial port class), which no registry
// serves. Mono cannot open a pty as a serial port here, so the port carries its lines over a
// loopback TCP socket: the setting (environment variable) VALMEBEX_COM<n>, e.g.
// VALMEBEX_COM1=127.0.0.1:7001, gives the endpoint of port number n.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Valmebex.SerialComms
{
	/// <summary>Line speed</summary>
	public enum BaudRate
	{
		B_38400 = 38400
	}

	/// <summary>Parity bit</summary>
	public enum Parity
	{
		NONE
	}

	/// <summary>Stop bits</summary>
	public enum StopBits
	{
		one = 1
	}

	/// <summary>Handshake</summary>
	public enum FlowControl
	{
		NONE
	}

	/// <summary>No line came in time</summary>
	public class SCTimeoutException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strMessage">What timed out</param>
		public SCTimeoutException(string strMessage) : base(strMessage)
		{
		}
	}

	/// <summary>Tells when a wait that started with it has run out</summary>
	public class TimeoutFlag
	{
		private readonly DateTime m_dtDeadline;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="intMilliseconds">How long the wait may last</param>
		public TimeoutFlag(int intMilliseconds)
		{
			m_dtDeadline = DateTime.UtcNow.AddMilliseconds(intMilliseconds);
		}

		/// <summary>True once the time has run out</summary>
		public bool TimeoutReached { get { return DateTime.UtcNow >= m_dtDeadline; } }
	}

	/// <summary>The port's number and line settings</summary>
	public class PortSettings
	{
		/// <summary>Port number, as in COM1</summary>
		public int Port { get; set; } = 1;

		/// <summary>Line speed</summary>
		public BaudRate BaudRate { get; set; }

		/// <summary>Parity bit</summary>
		public Parity Parity { get; set; }

		/// <summary>Data bits</summary>
		public int DataBits { get; set; }

		/// <summary>Stop bits</summary>
		public StopBits StopBits { get; set; }

		/// <summary>Handshake</summary>
		public FlowControl FlowControl { get; set; }
	}

	/// <summary>A serial port whose lines travel over a loopback TCP socket</summary>
	public class SerialPort
	{
		private readonly PortSettings m_Settings = new PortSettings();
		private readonly StringBuilder m_sbIncoming = new StringBuilder();
		private TcpClient m_Client;

		/// <summary>Pause in ms before each send</summary>
		public int SendDelay { get; set; }

		/// <summary>How often, in ms, the port looks for incoming data</summary>
		public int ReceiveDelay { get; set; } = 10;

		/// <summary>What ends an incoming line</summary>
		public string IncomingStringTerminator { get; set; } = "\r\n";

		/// <summary>Whether the device echoes what it is sent</summary>
		public bool DeviceHasDuplexResponse { get; set; }

		/// <summary>How long, in ms, a read waits for a line</summary>
		public int TimeoutPeriod { get; set; } = 1000;

		/// <summary>The port's number and line settings</summary>
		public PortSettings Settings { get { return m_Settings; } }

		/// <summary>Sets the line up</summary>
		public void SetUpConnection(BaudRate eBaudRate, Parity eParity, int intDataBits, StopBits eStopBits, FlowControl eFlowControl)
		{
			m_Settings.BaudRate = eBaudRate;
			m_Settings.Parity = eParity;
			m_Settings.DataBits = intDataBits;
			m_Settings.StopBits = eStopBits;
			m_Settings.FlowControl = eFlowControl;
		}

		/// <summary>Opens the port at the endpoint its setting gives; false when there is none or it is open</summary>
		public bool Open()
		{
			if (m_Client != null)
				return false;
			string strEndpoint = Environment.GetEnvironmentVariable("VALMEBEX_COM" + m_Settings.Port);
			if (string.IsNullOrEmpty(strEndpoint) || strEndpoint.LastIndexOf(':') < 0)
				return false;

			int iColon = strEndpoint.LastIndexOf(':');
			try
			{
				m_Client = new TcpClient(strEndpoint.Substring(0, iColon), int.Parse(strEndpoint.Substring(iColon + 1)));
				return true;
			}
			catch (SocketException)
			{
				Close();
				return false;
			}
		}

		/// <summary>Closes the port</summary>
		public void Close()
		{
			if (m_Client != null)
				m_Client.Close();
			m_Client = null;
			m_sbIncoming.Length = 0;
		}

		/// <summary>Sends the text as it stands; false when the port is closed</summary>
		public bool SendString(string strText)
		{
			if (m_Client == null)
				return false;

			Thread.Sleep(SendDelay);
			byte[] arBytes = Encoding.ASCII.GetBytes(strText);
			try
			{
				m_Client.GetStream().Write(arBytes, 0, arBytes.Length);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>The next whole line, without its terminator</summary>
		public string ReadString()
		{
			return ReadString(int.MaxValue, true);
		}

		/// <summary>
		/// The next line, at most intMaxLength characters; without blnWholeLine, whatever has come
		/// once anything has. Throws SCTimeoutException when nothing comes in TimeoutPeriod.
		/// </summary>
		public string ReadString(int intMaxLength, bool blnWholeLine)
		{
			TimeoutFlag objTimeoutFlag = new TimeoutFlag(TimeoutPeriod);
			while (true)
			{
				string strIncoming = m_sbIncoming.ToString();
				int iEnd = strIncoming.IndexOf(IncomingStringTerminator, StringComparison.Ordinal);
				if (iEnd >= 0 && iEnd <= intMaxLength)
				{
					m_sbIncoming.Remove(0, iEnd + IncomingStringTerminator.Length);
					return strIncoming.Substring(0, iEnd);
				}
				if (strIncoming.Length >= intMaxLength || (!blnWholeLine && strIncoming.Length > 0))
				{
					int iLength = Math.Min(intMaxLength, strIncoming.Length);
					m_sbIncoming.Remove(0, iLength);
					return strIncoming.Substring(0, iLength);
				}
				if (objTimeoutFlag.TimeoutReached)
					throw new SCTimeoutException("No reply on COM" + m_Settings.Port);
				Receive();
			}
		}

		/// <summary>Drops whatever has come and not been read</summary>
		public void FlushPort()
		{
			Receive();
			m_sbIncoming.Length = 0;
		}

		/// <summary>Waits up to ReceiveDelay for data and keeps what came</summary>
		private void Receive()
		{
			int intDelay = Math.Max(ReceiveDelay, 1);
			Socket socket = m_Client == null ? null : m_Client.Client;
			if (socket != null && socket.Poll(intDelay * 1000, SelectMode.SelectRead) && socket.Available > 0)
			{
				byte[] arBuffer = new byte[socket.Available];
				int intRead = socket.Receive(arBuffer);
				m_sbIncoming.Append(Encoding.ASCII.GetString(arBuffer, 0, intRead));
				return;
			}
			// A closed port, or one whose other end has gone, has nothing to give: wait as for data.
			Thread.Sleep(intDelay);
		}
	}
}
