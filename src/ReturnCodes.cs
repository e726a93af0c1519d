using System;
using System.Reflection;
using System.Resources;

namespace Valmebex.Logger.PrimeProbe2
{
	public class ReturnCodes
	{
		/// <summary>PrimeProbe and PrimeMag return codes</summary>
		public enum Codes
		{
			OK,
			CMD_ERR,
			PARAM_ERR,
			EXEC_ERR,
			RANGE_ADJ,
			ACCESS_ERR,
			BUFFER_FULL, 
			EXECUTE,
			OFF,
			ON,
			UNKNOWN
		}

		/// <summary>
		/// Returns returned code
		/// </summary>
		public ReturnCodes.Codes returnCode
		{
			get{ return this.m_eCode; }
		}

		/// <summary>Resource manager for error and other strings</summary>
		private static ResourceManager resourceManager = 
			new ResourceManager("Valmebex.Logger.PrimeProbe2.Language", 
			Assembly.GetExecutingAssembly());

		/// <summary>Current return code</summary>
		private Codes m_eCode = Codes.UNKNOWN;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_eCode">Return code</param>
		public ReturnCodes(Codes a_eCode)
		{
			this.m_eCode = a_eCode;
		}

		/// <summary>
		/// Returns a ReturnCodes object for a given serial response
		/// </summary>
		/// <param name="strResponse">Serial response</param>
		/// <returns>ReturnCodes object</returns>
		public static ReturnCodes Parse(string strResponse)
		{
			// The device's reply text is matched exactly, so any extra whitespace or a different
			// case yields UNKNOWN.
			ReturnCodes rc;
			if(strResponse != null)
				switch(strResponse)
				{
					case "OK":
						rc = new ReturnCodes(Codes.OK);
						break;
			
					case "CMD ERR":
						rc = new ReturnCodes(Codes.CMD_ERR);
						break;
			
					case "PARAM ERR":
						rc = new ReturnCodes(Codes.PARAM_ERR);
						break;
					
					case "EXEC ERR":
						rc = new ReturnCodes(Codes.EXEC_ERR);
						break;

					case "ACCESS ERR":
						rc = new ReturnCodes(Codes.ACCESS_ERR);
						break;
			
					case "RANGE ADJ":
						rc = new ReturnCodes(Codes.RANGE_ADJ);
						break;
			
					case "BUFFER FULL":
						rc = new ReturnCodes(Codes.BUFFER_FULL);
						break;

					case "EXECUTE":
						rc = new ReturnCodes(Codes.EXECUTE);
						break;

					case "OFF":
						rc = new ReturnCodes(Codes.OFF);
						break;

					case "ON":
						rc = new ReturnCodes(Codes.ON);
						break;

					default:
						rc = new ReturnCodes(Codes.UNKNOWN);
						break;
				}
			else
				rc = new ReturnCodes(Codes.UNKNOWN);

			return rc;
		}
		
		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		/// <returns>String respresenatation</returns>
		public override string ToString()
		{
			string strReturn = "";
			// Only OK and the three error codes have their own text. RANGE_ADJ, EXEC_ERR,
			// BUFFER_FULL, EXECUTE, OFF, ON and UNKNOWN all show the unknown-error string.
			switch(this.m_eCode)
			{
				case Codes.OK:
					strReturn = ReturnCodes.resourceManager.GetString("srOK");
					break;
			
				case Codes.CMD_ERR:
					strReturn = ReturnCodes.resourceManager.GetString("srCMD_ERR");
					break;
			
				case Codes.PARAM_ERR:
					strReturn = ReturnCodes.resourceManager.GetString("srPARAM_ERR");
					break;
			
				case Codes.ACCESS_ERR:
					strReturn = ReturnCodes.resourceManager.GetString("srACCESS_ERR");
					break;
			
				default:
					strReturn = ReturnCodes.resourceManager.GetString("srUNKNOWN_ERR");
					break;
			}
			return strReturn;
		}

		/// <summary>
		/// Returns true only if the return code is either OK or RANGE_ADJ, which is not an error.
		/// </summary>
		/// <returns>ReturnCodes</returns>
		public bool Check()
		{
			// RANGE_ADJ counts as success alongside OK. Every other code, including EXECUTE, ON
			// and OFF, fails the check.
			return (this.m_eCode == Codes.OK || this.m_eCode == Codes.RANGE_ADJ);
		}
		
		/// <summary>
		/// Throws an exception containing a meaningful error message if the return code is not OK
		/// </summary>
		/// <param name="strInfo">Extra info to be included in the error message</param>
		public void CheckReturn(string strInfo)
		{
			// The exception message is the localised code text followed by strInfo.
			if(!this.Check())
				throw new Exception(this.ToString() + " " + strInfo);
		}
	}

}
