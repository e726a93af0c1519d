// Stand-in for the PrimeWorks libraries (CommonData, CommonLib, Utilities), which no registry
// serves: the data units and their conversions, the meter's fixed number format and the
// machine check that src/ calls.
using System;
using System.Globalization;

namespace PrimeWorks.CommonData
{
	/// <summary>Units of velocity and of the pipe diameter's display</summary>
	public enum DataUnitsEnum
	{
		MetresPerSecond,
		FeetPerSecond,
		Millimetres,
		Inches
	}

	/// <summary>A data unit with its short description</summary>
	public class DataUnitsType
	{
		/// <summary>Size of each unit in its base unit (m/s, m), and its short description</summary>
		private static readonly double[] s_arSizes = { 1, 0.3048, 0.001, 0.0254 };
		private static readonly string[] s_arShortDescriptions = { "m/s", "ft/s", "mm", "in" };

		private readonly DataUnitsEnum m_eUnits;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eUnits">The unit</param>
		public DataUnitsType(DataUnitsEnum eUnits)
		{
			m_eUnits = eUnits;
		}

		/// <summary>Short description, e.g. mm</summary>
		public string ShortDescription { get { return s_arShortDescriptions[(int)m_eUnits]; } }

		/// <summary>A value in unit eFrom, given in unit eTo</summary>
		public static double ConvertUnits(double dblValue, DataUnitsEnum eFrom, DataUnitsEnum eTo)
		{
			return dblValue * s_arSizes[(int)eFrom] / s_arSizes[(int)eTo];
		}
	}
}

namespace PrimeWorks.CommonLib
{
	/// <summary>Number formats of the meters</summary>
	public class LanguageConversion
	{
		/// <summary>The meter's fixed number format: '.' for the decimal point, no grouping</summary>
		public NumberFormatInfo NumberFormat { get { return CultureInfo.InvariantCulture.NumberFormat; } }
	}
}

namespace PrimeWorks.Utilities
{
	/// <summary>Machine checks</summary>
	public static class Win32Wrapper
	{
		/// <summary>True on a 64-bit operating system</summary>
		public static bool IsthisMachine64bit()
		{
			return Environment.Is64BitOperatingSystem;
		}
	}
}
