// Stand-in for the Valmebex.Measure library (units of measure), which no registry serves. Only
// the units that src/ names; each unit knows its size in its kind's base unit (cubic metres,
// cubic metres per second), so conversions are real.
using System;

namespace Valmebex.Measure
{
	/// <summary>A unit of measure</summary>
	public class Unit
	{
		private readonly int m_intIndex;
		private readonly string m_strAbreviation;
		private readonly double m_dblSize;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="intIndex">The meter's code for the unit</param>
		/// <param name="strAbreviation">Short name, e.g. m3</param>
		/// <param name="dblSize">One of this unit in its kind's base unit</param>
		protected Unit(int intIndex, string strAbreviation, double dblSize)
		{
			m_intIndex = intIndex;
			m_strAbreviation = strAbreviation;
			m_dblSize = dblSize;
		}

		/// <summary>The meter's code for the unit</summary>
		public int Index { get { return m_intIndex; } }

		/// <summary>Short name, e.g. m3</summary>
		public string Abreviation { get { return m_strAbreviation; } }

		/// <summary>A value in this unit, given in unit target</summary>
		public double ConvertTo(double dblValue, Unit target)
		{
			return dblValue * m_dblSize / target.m_dblSize;
		}
	}

	/// <summary>Units of volume</summary>
	public class VolumeUnit : Unit
	{
		/// <summary>Volume units by the meter's code</summary>
		public enum Units
		{
			Litre = 0,
			Cubic_Metres = 2
		}

		private static readonly VolumeUnit[] s_arUnits =
		{
			new VolumeUnit(Units.Litre, "l", 0.001),
			new VolumeUnit(Units.Cubic_Metres, "m3", 1)
		};

		private VolumeUnit(Units eUnit, string strAbreviation, double dblCubicMetres)
			: base((int)eUnit, strAbreviation, dblCubicMetres)
		{
		}

		/// <summary>The unit with that code; null for a code it does not know</summary>
		public static VolumeUnit GetUnit(Units eUnit)
		{
			return Array.Find(s_arUnits, u => u.Index == (int)eUnit);
		}
	}

	/// <summary>Units of flow</summary>
	public class FlowUnit : Unit
	{
		/// <summary>Flow units by the meter's code</summary>
		public enum Units
		{
			CubicMetresPerSecond = 0,
			CubicMetresPerHour = 1,
			StandardCubicMetresPerHour = 2
		}

		private static readonly FlowUnit[] s_arUnits =
		{
			new FlowUnit(Units.CubicMetresPerSecond, "m3/s", "m3persecond", 1),
			new FlowUnit(Units.CubicMetresPerHour, "m3/h", "m3perhour", 1 / 3600.0),
			new FlowUnit(Units.StandardCubicMetresPerHour, "Sm3/h", "Sm3perhour", 1 / 3600.0)
		};

		private readonly string m_strIndexString;

		private FlowUnit(Units eUnit, string strAbreviation, string strIndexString, double dblCubicMetresPerSecond)
			: base((int)eUnit, strAbreviation, dblCubicMetresPerSecond)
		{
			m_strIndexString = strIndexString;
		}

		/// <summary>The unit with that code; null for a code it does not know</summary>
		public static FlowUnit GetUnit(Units eUnit)
		{
			return Array.Find(s_arUnits, u => u.Index == (int)eUnit);
		}

		/// <summary>Every flow unit</summary>
		public static FlowUnit[] GetUnits()
		{
			return (FlowUnit[])s_arUnits.Clone();
		}

		/// <summary>The unit spelled out, '/' as "per" and the time in full: m3/h is m3perhour</summary>
		public string GetIndexString()
		{
			return m_strIndexString;
		}
	}

	/// <summary>A time span from a table of choices</summary>
	public class Duration
	{
		private readonly int m_intIndex;
		private readonly int m_intValue;
		private readonly string m_strUnits;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="intIndex">Place in its table</param>
		/// <param name="intValue">Length in units</param>
		/// <param name="strUnits">Units, e.g. ms</param>
		public Duration(int intIndex, int intValue, string strUnits)
		{
			m_intIndex = intIndex;
			m_intValue = intValue;
			m_strUnits = strUnits;
		}

		/// <summary>Place in its table</summary>
		public int Index { get { return m_intIndex; } }

		/// <summary>Length in units</summary>
		public int Value { get { return m_intValue; } }

		/// <summary>Units, e.g. ms</summary>
		public string Units { get { return m_strUnits; } }
	}
}
