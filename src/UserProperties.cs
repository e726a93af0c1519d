using Valmebex.Utilities;


namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Handles the storage, retrieval and persistence of PrimeProbe user properties.
	/// </summary>
	public class UserProperties
	{
		/// <summary>
		/// Returns serial port comm port
		/// </summary>
		public byte Comport
		{
			get { return this.m_bytComPort; }
			set { this.m_bytComPort = value; }
		}

		/// <summary>Serial port for data download</summary>
		private byte m_bytComPort = 1;
	    private string m_loggerFamily = "";

		/// <summary>
		/// Constructor - retrieves user properties from Valmebex/Loggers.config.
		/// </summary>
		/// <param name="a_bytSerialPort">Connection port number</param>
		public UserProperties(ref byte a_bytSerialPort, string loggerFamily)
		{
			// If the family has no ComPort entry, the default port 1 is read back. The same value
			// is returned to the caller through the ref parameter.
			ConfigFile config = new ConfigFile();
            m_loggerFamily = loggerFamily;
			this.m_bytComPort = config.GetByte(m_loggerFamily, "ComPort", this.m_bytComPort );
			a_bytSerialPort = this.m_bytComPort;
		}



		/// <summary>
		/// Saves user properties to Valmebex/Loggers.config and passes new serial port value back to entity
		/// </summary>
		/// <param name="a_bytSerialPort">Serial port to be saved.</param>
		/// <returns>True if successful</returns>
		public bool Save( ref byte a_bytSerialPort )
		{
			bool blnReturn = false;
			
			try
			{
				ConfigFile config = new ConfigFile();
				// This saves the value stored in Comport, not the value passed in. The ref
				// parameter only receives it back.
				config.SetByte( m_loggerFamily, "ComPort", this.m_bytComPort );
				a_bytSerialPort = this.m_bytComPort;
				blnReturn = true;
			}
			catch{}
			
			return blnReturn;
		}

	}
}
