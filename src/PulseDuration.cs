using System;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Holds units and values for PrimeProbe pulse duration
	/// </summary>
	public class PulseDuration
	{
		/// <summary>Indices of the pulse duration table</summary>
		public static class Units
		{
			/// <summary>The table's first entry</summary>
			public const int mSec_0_0625 = 0;
		}

		/// <summary>Pulse durations in ms</summary>
		private static Duration[] Durations = new Duration[]{
																new Duration(0, 16, "ms"),
																new Duration(1, 31, "ms"),
																new Duration(2, 63, "ms"),
																new Duration(3, 125, "ms"),
																new Duration(4, 250, "ms"),
																new Duration(5, 500, "ms"),
																new Duration(6, 1000, "ms"),
																new Duration(7, 2000, "ms") };

		/// <summary>Pulse durations in ms</summary>
		private static Duration[] PP3Durations = new Duration[]{
		                                                           	new Duration(0, 16, "ms"),
		                                                           	new Duration(1, 31, "ms"),
		                                                           	new Duration(2, 63, "ms")
		                                                           };


		/// <summary>
		/// Returns an array of Duration objects
		/// </summary>
		/// <returns>Duration[] array</returns>
		public Duration[] GetUnits(bool ispp3 = false)
		{
			// Both branches return clones, so callers can change the returned array without
			// touching the shared tables.
			if (ispp3)
				return (Duration[])PulseDuration.PP3Durations.Clone();

			return (Duration[]) PulseDuration.Durations.Clone();
		}

		/// <summary>
		/// Returns the Duration object corresponding to a given info string
		/// </summary>
		/// <param name="strInfo">Info string</param>
		/// <returns>Duration object</returns>
		public static Duration GetUnit( string strInfo )
		{
			// Both lookups search only the full table. Because the PP3 entries are its first
			// three, they still resolve. A null strInfo throws, and a string with no match returns
			// null.
			Duration duration = null;

			foreach( Duration du in PulseDuration.Durations )
				if((du.Value + " " + du.Units).ToUpper() == strInfo.ToUpper() )
				{
					duration = du;
					break;
				}

			return duration;
		}

		/// <summary>
		/// Returns Duration object with a given index
		/// </summary>
		/// <param name="index">Array index</param>
		/// <returns>Duration object</returns>
		public static Duration GetUnit( int index )
		{
			// This matches on the Duration's own Index rather than the array position. An index
			// with no match returns null.
			Duration duration = null;

			foreach( Duration du in PulseDuration.Durations )
				if( du.Index == index )
				{
					duration = du;
					break;
				}

			return duration;
		}


	}
}
