/*
 * Builds the ASCII command lines for a logger device and maps reply text back to command codes.
 * Each read request is the command name followed by '?' and CRLF. Each write is the name, '=', a
 * value and CRLF, and some writes are prefixed by an access-code clause. Every Get/Set method only
 * returns the text and sends nothing, so the caller must send it through the logger passed to the
 * base class. FindResponse does the reverse: it finds which command name appears in a received
 * line.
 */
using System;
using Valmebex.Measure;
using PrimeWorks.CommonLib;

namespace Valmebex.Logger.PrimeProbe2
{		
	public class PrimeProbe2Commands : LoggerCommandBuilder
	{	
		/// <summary>
		/// Each member's name is the literal text placed on the wire, because string.Format writes
		/// an enum value by its name. A single flag prints as one name, but a combination of flags
		/// would print as several comma-separated names.
		/// </summary>
		[Flags]
		public enum Commands : ulong
		{
			/// <summary>
			/// NONE is bit 1, not zero, so it is a real flag and not an empty value. It is also
			/// what FindResponse returns when no name matches.
			/// </summary>
			NONE  = (ulong) 1 << 1,
			MODSV = (ulong) 1 << 2,
			PDIMV = (ulong) 1 << 3,
			SIPOS = (ulong) 1 << 4,
			FRFS1 = (ulong) 1 << 5,
			CH1PV = (ulong) 1 << 6,
			CH2PV = (ulong) 1 << 7,
			FRMUT = (ulong) 1 << 8,
			FRMUV = (ulong) 1 << 9,
			EPDEN = (ulong) 1 << 10,
			EPDCC = (ulong) 1 << 11,
			SZPCC = (ulong) 1 << 12,
			SZPCR = (ulong) 1 << 13,
			CH1PT = (ulong) 1 << 14,
			CH2PT = (ulong) 1 << 15,
            MFTCV = (ulong) 1 << 16,
            MFCUT = (ulong) 1 << 17,
            ENSST = (ulong) 1 << 18,
            OUT1F = (ulong) 1 << 19,
            OUT2F = (ulong) 1 << 20,
            LLANG = (ulong) 1 << 21,
            VTTPR = (ulong) 1 << 22,
			VTPPR = (ulong) 1 << 23,
			VTTNR = (ulong) 1 << 24,
			VTPNR = (ulong) 1 << 25,
			VTDPP = (ulong) 1 << 26,
			VTMUV = (ulong) 1 << 27,
			VTMUT = (ulong) 1 << 28,
			MFSKT = (ulong) 1 << 29,
			FRVTU = (ulong) 1 << 30,
			ENSVE = (ulong) 1 << 31,
			VTTPV = (ulong) 1 << 32,
			VTPPV = (ulong) 1 << 33,
			VTTNV = (ulong) 1 << 34,
			VTPNV = (ulong) 1 << 35,
			ALARM = (ulong) 1 << 36,
			ACODE = (ulong) 1 << 37,
			SRNUM = (ulong) 1 << 38,
			CFFKP = (ulong) 1 << 39,
			CFFKI = (ulong) 1 << 40,
			SMODL = (ulong) 1 << 41,
			ENSSN = (ulong) 1 << 42,
			BATTS = (ulong) 1 << 43,
			MPROF = (ulong) 1 << 44,
			RSVDM = (ulong) 1 << 45,
			/// <summary>
			/// This marks the first bit left free for members added elsewhere. Its name is also
			/// returned by Enum.GetNames, so FindResponse will match it if that text appears in a
			/// reply.
			/// </summary>
			InheritedCommandsStart	= (ulong) 1 << 46
		}

		/// <summary>
		/// This suffix turns a command name into a read request, as in "BATTS?".
		/// </summary>
		private const char m_chrRead = '?' ;

		public bool IsUsingUSBPort 
		{ 	 get;
			 set; 
		}

		// fixed access level details
		public class Access
		{
			string strPasword = string.Empty;
			AccessLevels ACode = AccessLevels.LevelOne;

			/// <summary>
			/// A level only labels the code. Command text built from an Access carries just the
			/// password.
			/// </summary>
			public enum AccessLevels
			{
				LevelOne = 1,
				LevelTwo = 2,
				LevelThree = 3,
				LevelFour = 4
			}

			public Access ( string a_strPasword, AccessLevels a_ACode )
			{
				strPasword = a_strPasword;
				ACode = a_ACode;
			}

			public string Password
			{
				get {return strPasword;}
			}

			public AccessLevels Level
			{
				get {return ACode;}
			}

			/// <summary>
			/// This builds the prefix that CreateWriteCommand puts ahead of a protected write,
			/// separated by a comma.
			/// </summary>
			public string Command
			{
				get {return string.Format ( "ACODE={0}", strPasword );}
			}
		}

		/// <summary>
		/// These two fixed codes are shared by all commands from this instance. Level three is used
		/// only by SetMeasureSkipThreshold, and level four is exposed only through GetAccessFour.
		/// </summary>
		Access ALevelThree = new Access ( "13482", Access.AccessLevels.LevelThree );
		Access ALevelFour = new Access ( "40000000", Access.AccessLevels.LevelFour );

		public PrimeProbe2Commands ( PrimeProbe2Logger logger ) : base ( logger )
		{}

		/// <summary>
		/// CRLF ends every read and write command built here.
		/// </summary>
		const string m_strLineEnd = "\r\n" ;

		/// <summary>
		/// This is a substring search. A line such as "PDIMV=150" yields PDIMV even if other text
		/// surrounds it. A null strResponse throws when IndexOf is called.
		/// </summary>
		public Commands FindResponse ( string strResponse )
		{
			// Enum.GetNames returns names in order of value, so NONE is tested first and lower
			// bits win. If a reply contains two names, only the one with the smaller flag is
			// returned.
			foreach ( string strCommand in Enum.GetNames ( typeof ( Commands ) ) )
			{
				if ( strResponse.IndexOf ( strCommand ) >= 0 )
				{
					return (Commands ) Enum.Parse ( typeof ( Commands ), strCommand ) ;
				}
			}
			// This result is the same one returned when the reply really contains "NONE", so
			// callers cannot tell the two cases apart.
			return Commands.NONE ;
		}



		public Access GetAccessFour ()
		{
			return ALevelFour ;
		}

		/// <summary>
		/// Example: BATTS gives "BATTS?\r\n".
		/// </summary>
		private string CreateReadCommand ( Commands eCommand )
		{
			return string.Format ( "{0}{1}{2}", eCommand, m_chrRead, m_strLineEnd ) ;
		}

		public string GetBatteryStatus ()
		{
			return CreateReadCommand ( Commands.BATTS ) ;
		}

		public string GetEnergySavingSampleNumber ()
		{
			return CreateReadCommand ( Commands.ENSSN ) ;
		}

		public string GetSensorModel ()
		{
			return CreateReadCommand ( Commands.SMODL ) ;
		}

		public string GetInsertionFactor ()
		{
			return CreateReadCommand ( Commands.CFFKI ) ;
		}

		public string GetProfilingFactor ()
		{
			return CreateReadCommand ( Commands.CFFKP ) ;
		}

		public string GetSerialNumber ()
		{
			return CreateReadCommand ( Commands.SRNUM ) ;
		}

		public string GetAlarmStatus ()
		{
			return CreateReadCommand ( Commands.ALARM ) ;
		}

		public string GetVolumePartialTotaliser ()
		{
			return CreateReadCommand ( Commands.VTPPV ) ;
		}

		public string GetVolumeNegativePartialTotaliser ()
		{
			return CreateReadCommand ( Commands.VTPNV ) ;
		}

		public string GetVolumeNegativeTotaliser ()
		{
			return CreateReadCommand ( Commands.VTTNV ) ;
		}

		public string GetVolumeTotaliser ()
		{
			return CreateReadCommand ( Commands.VTTPV ) ;
		}

		public string GetEnergySaving ()
		{
			return CreateReadCommand ( Commands.ENSVE ) ;
		}

		public string GetFlowRateValueTechnicalUnits ()
		{
			return CreateReadCommand ( Commands.FRVTU ) ;
		}

		public string GetModelAndSoftwareVersion ()
		{
			return CreateReadCommand ( Commands.MODSV ) ;
		}

		public string GetPipeDiameterValue ()
		{
			return CreateReadCommand ( Commands.PDIMV ) ;
		}

		public string GetSensorInsertionPosition ()
		{
			return CreateReadCommand ( Commands.SIPOS ) ;
		}

		public string GetFlowRateUnitType ()
		{
			return CreateReadCommand ( Commands.FRMUT ) ;
		}

		public string GetFlowRateUnitValue ()
		{
			return CreateReadCommand ( Commands.FRMUV ) ;
		}

		public string GetFlowRateFullScale1 ()
		{
			return CreateReadCommand ( Commands.FRFS1 ) ;
		}

		public string GetChannel1PulseValue ()
		{
			return CreateReadCommand ( Commands.CH1PV ) ;
		}

		public string GetChannel2PulseValue ()
		{
			return CreateReadCommand ( Commands.CH2PV ) ;
		}

		public string GetVolumeUnits ()
		{
			return CreateReadCommand ( Commands.VTMUV ) ;
		}

		public string GetEmptyPipeDetection ()
		{
			return CreateReadCommand ( Commands.EPDEN ) ;
		}

		public string GetSensorZeroPointCalibration ()
		{
			return CreateReadCommand ( Commands.SZPCC ) ;
		}

		public string GetVolumeTotaliserDecimalPoint ()
		{
			return CreateReadCommand ( Commands.VTDPP ) ;
		}

		public string GetChannel1PulseTime ()
		{
			return CreateReadCommand ( Commands.CH1PT ) ;
		}

		public string GetChannel2PulseTime ()
		{
			return CreateReadCommand ( Commands.CH2PT ) ;
		}

		public string GetMeasureFilterTimeConstant ()
		{
			return CreateReadCommand ( Commands.MFTCV ) ;
		}

		public string GetMeasureFilterCutOff ()
		{
			return CreateReadCommand ( Commands.MFCUT ) ;
		}

		public string GetMeasureSkipThreshold ()
		{
			return CreateReadCommand ( Commands.MFSKT ) ;
		}

		public string GetEnergySavingSampleTime ()
		{
			return CreateReadCommand ( Commands.ENSST ) ;
		}

		public string GetOutputFunction1 ()
		{
			return CreateReadCommand ( Commands.OUT1F ) ;
		}

		public string GetOutputFunction2 ()
		{
			return CreateReadCommand ( Commands.OUT2F ) ;
		}

		public string GetLanguageSetup ()
		{
			return CreateReadCommand ( Commands.LLANG ) ;
		}

		public string GetMeasureProfile ()
		{
			return CreateReadCommand ( Commands.MPROF ) ;
		}

		/// <summary>
		/// This reads RSVDM, the same command that SetScratchPadString writes.
		/// </summary>
		public string GetImperialUnits ()
		{
			return CreateReadCommand ( Commands.RSVDM ) ;
		}


		/// <summary>
		/// Example: PDIMV with 150 gives "PDIMV=150\r\n". Number formatting comes from the provider
		/// that LanguageConversion supplies.
		/// </summary>
		private string CreateWriteCommand ( Commands eCommand, int intValue )
		{
			return string.Format ( new LanguageConversion().NumberFormat, "{0}={1}{2}", eCommand, intValue, m_strLineEnd );
		}

		/// <summary>
		/// Example: MFSKT with 5 gives "ACODE=&lt;password&gt;,MFSKT=5\r\n". The access clause
		/// comes first so the device receives the code within the same line.
		/// </summary>
		private string CreateWriteCommand ( Commands eCommand, int intValue, Access ALevel )
		{
            return string.Format ( new LanguageConversion().NumberFormat, "{0},{1}={2}{3}", ALevel.Command, eCommand, intValue, m_strLineEnd);
		}

		/// <summary>
		/// Doubles get two decimal places by default. For example, FRFS1 with 12.5 gives
		/// "FRFS1=12.50\r\n", with the decimal separator set by LanguageConversion's format.
		/// </summary>
		private string CreateWriteCommand ( Commands eCommand, double dblValue )
		{
			return CreateWriteCommand(eCommand, dblValue, 2);
		}

		/// <summary>
		/// The format string is built at run time as "{1:F&lt;decimals&gt;}". With decimals of 4, a
		/// value of 0.9 is written as "0.9000". The value is rounded, not truncated, to that many
		/// places.
		/// </summary>
		private string CreateWriteCommand(Commands eCommand, double dblValue, int decimals)
		{
			return string.Format ( new LanguageConversion().NumberFormat, "{0}={1:F" + decimals.ToString() + "}{2}", eCommand, dblValue, m_strLineEnd );
		}

		/// <summary>
		/// No format provider is passed here, so the text goes out exactly as given. Any '=' or
		/// CR/LF inside it becomes part of the line.
		/// </summary>
		private string CreateWriteCommand ( Commands eCommand, string sScratchPad )
		{
			return string.Format ( "{0}={1}{2}", eCommand, sScratchPad, m_strLineEnd );
		}

		public string SetPipeDiameterValue ( int intValue )
		{
			return CreateWriteCommand ( Commands.PDIMV, intValue );
		}

		public string SetSensorInsertionPosition ( SensorInsertion.Position ePosition )
		{
			// The device receives the enum's numeric value, so the order of
			// SensorInsertion.Position members must match the device's codes.
			return CreateWriteCommand ( Commands.SIPOS, (int) ePosition );
		}

		public string SetEmptyPipeDetection ( bool blnEnable )
		{
			// Convert.ToInt32 maps true to 1 and false to 0.
			return CreateWriteCommand ( Commands.EPDEN, Convert.ToInt32 ( blnEnable ) );
		}

		/// <summary>
		/// These trigger-style writes always send the value 1 and take no argument.
		/// </summary>
		public string SetEmptyPipeCalibration ()
		{
			return CreateWriteCommand ( Commands.EPDCC, 1 );
		}

		public string SetAutoZeroCalibration ()
		{
			return CreateWriteCommand ( Commands.SZPCC, 1  );
		}

		public string SetAutoZeroReset ()
		{
			return CreateWriteCommand ( Commands.SZPCR, 1  );
		}

		/// <summary>
		/// This always writes 0. No other unit type can be chosen through this method.
		/// </summary>
		public string SetFlowUnitsType ()
		{
			return CreateWriteCommand ( Commands.FRMUT, 0 ) ;
		}

		public string SetVolumeUnitsType ()
		{
			return CreateWriteCommand ( Commands.VTMUT, 0 ) ;
		}

		public string SetFlowRateFullScale1 ( double dblValue )
		{
			return CreateWriteCommand ( Commands.FRFS1, dblValue ) ;
		}

		public string SetVolumeUnits ( Unit measure )
		{
			// The unit's Index is sent as the code, so the caller's Unit table must follow the
			// device's numbering.
			return CreateWriteCommand ( Commands.VTMUV, measure.Index ) ;
		}

		public string SetFlowUnits ( Unit flow )
		{
			return CreateWriteCommand ( Commands.FRMUV, flow.Index ) ;
		}

		public string SetVolumeUnitsDP ( int intDP )
		{
			return CreateWriteCommand ( Commands.VTDPP, intDP) ;
		}

		public string SetChannel1PulseTime ( Duration duration )
		{
			return CreateWriteCommand ( Commands.CH1PT, duration.Value ) ;
		}

		public string SetChannel2PulseTime ( Duration duration )
		{
			return CreateWriteCommand ( Commands.CH2PT, duration.Value ) ;
		}

		public string SetChannel1PulseValue ( double dblValue )
		{
			return CreateWriteCommand ( Commands.CH1PV, dblValue ) ;
		}

		public string SetChannel2PulseValue ( double dblValue )
		{
			return CreateWriteCommand ( Commands.CH2PV, dblValue ) ;
		}

		/// <summary>
		/// The text is written to RSVDM without escaping, using the string overload.
		/// </summary>
		public string SetScratchPadString ( string sScratchPad )
		{
			return CreateWriteCommand ( Commands.RSVDM, sScratchPad ) ;
		}

        public string SetMeasureFilterTimeConstant(double dblValue)
        {
            return CreateWriteCommand(Commands.MFTCV, dblValue);
        }

        public string SetMeasureSkipThreshold(int intValue)
        {
            // This is the only setter here that adds an access code, using the level-three
            // password.
            return CreateWriteCommand(Commands.MFSKT, intValue, ALevelThree);
        }

        public string SetMeasureFilterCutOff(double dblValue)
        {
            return CreateWriteCommand(Commands.MFCUT, dblValue);
        }

		public string SetEnergySavingSampleTime ( int intValue )
		{
			return CreateWriteCommand ( Commands.ENSST , intValue ) ;
		}

		/// <summary>
		/// As with empty-pipe detection, true and false become 1 and 0.
		/// </summary>
		public string SetEnergySaving ( bool blnEnable )
		{
			return CreateWriteCommand ( Commands.ENSVE , Convert.ToInt32 ( blnEnable ) ) ;
        }

        public string SetEnergySavingSampleNumber(int intValue)
        {
            return CreateWriteCommand(Commands.ENSSN, intValue);
        }

		public string SetMeasureProfile ( MeasureProfile measureProfile )
		{
			// Convert.ToInt32 turns Value into the integer code that goes on the wire.
			return CreateWriteCommand ( Commands.MPROF , Convert.ToInt32 ( measureProfile.Value ) ) ;
		}

		public string SetOutputFunction1 ( Outputs output )
		{
			// The output function enum is cast to its integer, so its member values must match the
			// device's codes.
			return CreateWriteCommand ( Commands.OUT1F , (int) output.Funct ) ;
		}

		public string SetOutputFunction2 ( Outputs output )
		{
			return CreateWriteCommand ( Commands.OUT2F , (int) output.Funct ) ;
		}

		public string SetLanguage ( Languages language )
		{
			return CreateWriteCommand ( Commands.LLANG , (int) language.Lang ) ;
		}

		/// <summary>
		/// Each reset sends 1 to its own command, one each for the total and partial counters in
		/// the positive and negative flow directions.
		/// </summary>
		public string SetTotalPosFlowReset ()
		{
			return CreateWriteCommand ( Commands.VTTPR , 1 ) ;
		}

		public string SetPartialPosFlowReset ()
		{
			return CreateWriteCommand ( Commands.VTPPR , 1 ) ;
		}

		public string SetTotalNegFlowReset ()
		{
			return CreateWriteCommand ( Commands.VTTNR , 1  ) ;
		}

		public string SetPartialNegFlowReset ()
		{
			return CreateWriteCommand ( Commands.VTPNR , 1  ) ;
		}

		/// <summary>
		/// The two correction factors are written with four decimal places instead of the default
		/// two. For example, 1.23456 becomes "CFFKP=1.2346\r\n".
		/// </summary>
		public string SetProfilingFactor ( double profilingfactor )
		{
			return CreateWriteCommand ( Commands.CFFKP , profilingfactor, 4 );
		}

		public string SetInsertionFactor ( double insertionfactor )
		{
			return CreateWriteCommand ( Commands.CFFKI , insertionfactor, 4 );
		}
        }
}
