using System;
using System.Collections.Generic;
using System.Globalization;
using PrimeWorks.CommonData;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Base of the replies that SendCommand builds. An RS232 reply is the command line joined to
	/// the probe's answer by a space, e.g. "PDIMV? 150" or "PDIMV=150 OK". A write carries the
	/// probe's return code; a read carries one only when the probe answered with a code instead
	/// of a value.
	/// </summary>
	public abstract class PrimeProbe2EventArgs : LoggerResponseEventArgs
	{
		private ReturnCodes m_ReturnCode;

		/// <summary>
		/// Constructor for a value set by the caller
		/// </summary>
		protected PrimeProbe2EventArgs()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="e">The reply</param>
		protected PrimeProbe2EventArgs(LoggerResponseEventArgs e)
		{
			Response = e.Response;
			string strReply = e.Response ?? "";
			int iSpace = strReply.IndexOf(' ');
			if (iSpace < 0)
				return;

			string strAnswer = strReply.Substring(iSpace + 1);
			ReturnCodes rc = ReturnCodes.Parse(strAnswer);
			if (strReply.Substring(0, iSpace).IndexOf('=') >= 0 || rc.returnCode != ReturnCodes.Codes.UNKNOWN)
				m_ReturnCode = rc;
			else
				ParseValue(strAnswer);
		}

		/// <summary>The probe's return code; null for a read that gave a value</summary>
		public ReturnCodes ReturnCode { get { return m_ReturnCode; } }

		/// <summary>Takes the value from the probe's answer to a read</summary>
		protected abstract void ParseValue(string strValue);

		/// <summary>A whole number in the meter's format</summary>
		protected static int ToInt(string strValue)
		{
			return int.Parse(strValue, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Base of the replies that hold one value</summary>
	public abstract class PrimeProbe2EventArgs<T> : PrimeProbe2EventArgs
	{
		private T m_Value;

		/// <summary>Constructor</summary>
		protected PrimeProbe2EventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>The value read</summary>
		public T Value { get { return m_Value; } }

		/// <summary>Takes the value</summary>
		protected override void ParseValue(string strValue)
		{
			m_Value = Parse(strValue);
		}

		/// <summary>The value in the probe's answer</summary>
		protected abstract T Parse(string strValue);
	}

	/// <summary>Reply holding a whole number</summary>
	public class IntEventArgs : PrimeProbe2EventArgs<int>
	{
		/// <summary>Constructor</summary>
		public IntEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override int Parse(string strValue)
		{
			return ToInt(strValue);
		}
	}

	/// <summary>Reply holding a flag sent as 1 or 0: anything but 0 is set</summary>
	public class BoolEventArgs : PrimeProbe2EventArgs<bool>
	{
		/// <summary>Constructor</summary>
		public BoolEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override bool Parse(string strValue)
		{
			return ToInt(strValue) != 0;
		}
	}

	/// <summary>Reply holding a number</summary>
	public class DoubleEventArgs : PrimeProbe2EventArgs<double>
	{
		/// <summary>Constructor</summary>
		public DoubleEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override double Parse(string strValue)
		{
			return double.Parse(strValue, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Reply holding a pulse time in ms; a time not in the table gives null</summary>
	public class PulseTimeEventArgs : PrimeProbe2EventArgs<Duration>
	{
		/// <summary>Constructor</summary>
		public PulseTimeEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>True when the probe answered with a return code</summary>
		public bool IsReturnCode { get { return ReturnCode != null; } }

		/// <summary>Takes the value</summary>
		protected override Duration Parse(string strValue)
		{
			return PulseDuration.GetUnit(strValue + " ms");
		}
	}

	/// <summary>Reply holding the totaliser units by their code</summary>
	public class VolumeUnitsEventArgs : PrimeProbe2EventArgs<Unit>
	{
		/// <summary>Constructor</summary>
		public VolumeUnitsEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override Unit Parse(string strValue)
		{
			return VolumeUnit.GetUnit((VolumeUnit.Units)ToInt(strValue));
		}
	}

	/// <summary>Reply holding the flow units by their code</summary>
	public class FlowUnitsEventArgs : PrimeProbe2EventArgs<Unit>
	{
		/// <summary>Constructor</summary>
		public FlowUnitsEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override Unit Parse(string strValue)
		{
			return FlowUnit.GetUnit((FlowUnit.Units)ToInt(strValue));
		}
	}

	/// <summary>Reply holding an output function by its code</summary>
	public class OutputEventArgs : PrimeProbe2EventArgs<Outputs>
	{
		/// <summary>Constructor</summary>
		public OutputEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override Outputs Parse(string strValue)
		{
			return new Outputs((Outputs.Function)ToInt(strValue));
		}
	}

	/// <summary>Reply holding the display language by its code</summary>
	public class LanguageEventArgs : PrimeProbe2EventArgs<Languages>
	{
		/// <summary>Constructor</summary>
		public LanguageEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override Languages Parse(string strValue)
		{
			return new Languages((Languages.Language)ToInt(strValue));
		}
	}

	/// <summary>Reply holding the measure profile by its code</summary>
	public class MeasureProfileEventArgs : PrimeProbe2EventArgs<MeasureProfile>
	{
		/// <summary>Constructor</summary>
		public MeasureProfileEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Takes the value</summary>
		protected override MeasureProfile Parse(string strValue)
		{
			return new MeasureProfile(ToInt(strValue));
		}
	}

	/// <summary>
	/// Reply holding the scratch pad that SetScratchPad writes as "a-b-c-d": flow unit index,
	/// maximum output frequency, velocity and the pipe diameter's display unit.
	/// </summary>
	public class ScratchPadEventArgs : PrimeProbe2EventArgs
	{
		private LoggerType m_MaximumOutputFrequency;
		private double m_dblVelocity;
		private DataUnitsType m_PipeDiameterDisplayUnits;

		/// <summary>Constructor</summary>
		public ScratchPadEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>The maximum output frequency; null when the pad holds none that is known</summary>
		public LoggerType MaximumOutputFrequency { get { return m_MaximumOutputFrequency; } }

		/// <summary>The velocity; 0 when the pad holds none</summary>
		public double Velocity { get { return m_dblVelocity; } }

		/// <summary>The pipe diameter's display unit; null when the pad holds none that is known</summary>
		public DataUnitsType PipeDiameterDisplayUnits { get { return m_PipeDiameterDisplayUnits; } }

		/// <summary>Takes the values</summary>
		protected override void ParseValue(string strValue)
		{
			string[] arFields = strValue.Split('-');
			if (arFields.Length < 4)
				return;

			int intFrequency;
			if (int.TryParse(arFields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out intFrequency))
			{
				LoggerType frequency = new LoggerType(intFrequency);
				if (frequency.CurrentLogger != null)
					m_MaximumOutputFrequency = frequency;
			}
			double.TryParse(arFields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m_dblVelocity);
			foreach (DataUnitsEnum eUnits in Enum.GetValues(typeof(DataUnitsEnum)))
			{
				DataUnitsType units = new DataUnitsType(eUnits);
				if (units.ShortDescription == arFields[3])
					m_PipeDiameterDisplayUnits = units;
			}
		}
	}

	/// <summary>Reply holding the logger type and firmware version, e.g. "ML252,3.40"</summary>
	public class MODSVEventArgs : PrimeProbe2EventArgs
	{
		private string m_strLoggerType = "";
		private System.Version m_Version;

		/// <summary>Constructor for a reply parsed by ParseResponse</summary>
		public MODSVEventArgs() { }

		/// <summary>Constructor</summary>
		public MODSVEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>Logger type, e.g. ML250, ML252, MV252</summary>
		public string LoggerType { get { return m_strLoggerType; } }

		/// <summary>Firmware version</summary>
		public System.Version Version { get { return m_Version; } }

		/// <summary>
		/// Reads a reply: over USB the modem console's bare answer, over RS232 the command line
		/// and the answer.
		/// </summary>
		public void ParseResponse(string strResponse, bool usb)
		{
			ParseValue(usb ? strResponse : strResponse.Substring(strResponse.IndexOf(' ') + 1));
		}

		/// <summary>Takes the values</summary>
		protected override void ParseValue(string strValue)
		{
			string[] arFields = strValue.Split(',');
			m_strLoggerType = arFields[0].Trim();
			m_Version = new System.Version(arFields[1].Trim());
		}
	}

	/// <summary>Reply holding the probe's serial number</summary>
	public class SRNUMEventArgs : PrimeProbe2EventArgs
	{
		private string m_strSerialNumber = "";

		/// <summary>Constructor</summary>
		public SRNUMEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>The serial number</summary>
		public string SerialNumber { get { return m_strSerialNumber; } }

		/// <summary>Takes the value</summary>
		protected override void ParseValue(string strValue)
		{
			m_strSerialNumber = strValue.Trim();
		}
	}

	/// <summary>Reply holding the battery states, e.g. "100,85"</summary>
	public class BatteryStatusEventArgs : PrimeProbe2EventArgs
	{
		private List<int> m_Batteries = new List<int>();

		/// <summary>Constructor</summary>
		public BatteryStatusEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>One state a battery</summary>
		public List<int> Batteries { get { return m_Batteries; } }

		/// <summary>Takes the values</summary>
		protected override void ParseValue(string strValue)
		{
			foreach (string strBattery in strValue.Split(','))
				m_Batteries.Add(ToInt(strBattery));
		}
	}

	/// <summary>Reply holding the alarms as "n,code:text;code:text"</summary>
	public class AlarmEventArgs : PrimeProbe2EventArgs
	{
		private List<string> m_Alarms = new List<string>();

		/// <summary>Constructor</summary>
		public AlarmEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>The alarms' texts</summary>
		public List<string> Alarms { get { return m_Alarms; } }

		/// <summary>Takes the values</summary>
		protected override void ParseValue(string strValue)
		{
			foreach (string strAlarm in strValue.Substring(strValue.IndexOf(',') + 1).Split(';'))
			{
				if (strAlarm.Length > 0)
					m_Alarms.Add(strAlarm.Substring(strAlarm.IndexOf(':') + 1));
			}
		}
	}

	/// <summary>Reply holding a flow or a totaliser with its units, e.g. "m3/h,12.5"</summary>
	public class FlowRateEventArgs : PrimeProbe2EventArgs
	{
		private double m_dblValue;
		private string m_strUnits = "";

		/// <summary>Constructor for a value set by the caller</summary>
		public FlowRateEventArgs() { }

		/// <summary>Constructor</summary>
		public FlowRateEventArgs(LoggerResponseEventArgs e) : base(e) { }

		/// <summary>The value read</summary>
		public double Value { get { return m_dblValue; } }

		/// <summary>Its units as the probe gives them</summary>
		public string Units { get { return m_strUnits; } }

		/// <summary>Sets the value</summary>
		public void SetValue(double dblValue)
		{
			m_dblValue = dblValue;
		}

		/// <summary>Sets the units</summary>
		public void SetUnits(string strUnits)
		{
			m_strUnits = strUnits;
		}

		/// <summary>Takes the values</summary>
		protected override void ParseValue(string strValue)
		{
			int iComma = strValue.LastIndexOf(',');
			SetUnits(strValue.Substring(0, Math.Max(iComma, 0)));
			SetValue(double.Parse(strValue.Substring(iComma + 1), CultureInfo.InvariantCulture));
		}
	}
}
