// Stand-in for LibMcp's McpConsole, the console of the M5 modem that reaches a PrimeProbe 3 over
// USB (a device's dial-up link, not rebuilt). The active connection entry comes from the setting
// (environment variable) LIBMCP_ACTIVE_ENTRY, "name=host:port", e.g. PP3=127.0.0.1:7002; console
// lines go to that endpoint over TCP, one reply line each.
using System;
using System.IO;
using System.Net.Sockets;

namespace LibMcp
{
	/// <summary>The modem console</summary>
	public class McpConsole
	{
		private const string ENTRY_SETTING = "LIBMCP_ACTIVE_ENTRY";
		private string m_strEntryName = "";
		private TcpClient m_Client;
		private StreamReader m_Reader;

		/// <summary>True while the link is up</summary>
		public bool IsConnected { get { return m_Client != null && m_Client.Connected; } }

		/// <summary>Name of the active connection entry, "" when there is none</summary>
		public string GetEntrybyActiveConnection()
		{
			string strSetting = Environment.GetEnvironmentVariable(ENTRY_SETTING) ?? "";
			int iEquals = strSetting.IndexOf('=');
			return iEquals < 0 ? "" : strSetting.Substring(0, iEquals);
		}

		/// <summary>Chooses the entry that Start dials</summary>
		public void SetEntryName(string strEntryName)
		{
			m_strEntryName = strEntryName;
		}

		/// <summary>Brings the link of the chosen entry up; throws when it cannot</summary>
		public void Start()
		{
			string strSetting = Environment.GetEnvironmentVariable(ENTRY_SETTING) ?? "";
			if (m_strEntryName == "" || !strSetting.StartsWith(m_strEntryName + "="))
				throw new InvalidOperationException("No connection entry " + m_strEntryName);

			string strEndpoint = strSetting.Substring(m_strEntryName.Length + 1);
			int iColon = strEndpoint.LastIndexOf(':');
			m_Client = new TcpClient(strEndpoint.Substring(0, iColon), int.Parse(strEndpoint.Substring(iColon + 1)));
			m_Client.ReceiveTimeout = 5000;
			m_Reader = new StreamReader(m_Client.GetStream());
		}

		/// <summary>Sends one console line and gives back its reply; false when none came</summary>
		public bool SendMcpCmd(string strCommand, ref string strOutput)
		{
			if (!IsConnected)
				return false;
			try
			{
				byte[] arLine = System.Text.Encoding.ASCII.GetBytes(strCommand + "\r\n");
				m_Client.GetStream().Write(arLine, 0, arLine.Length);
				string strReply = m_Reader.ReadLine();
				if (strReply == null)
					return false;
				strOutput = strReply;
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>Drops the link</summary>
		public void DisconnectRas()
		{
			if (m_Client != null)
				m_Client.Close();
			m_Client = null;
		}
	}
}
