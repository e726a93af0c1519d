using System;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Performs sensor profiling calculations.
	/// </summary>
	public class ProfilingMaths
	{
		/// <summary>Centre-line profile factor</summary>
		private const double FpCentreLine = 0.8033f;

		/// <summary>Centre-line profile factor power</summary>
		private const double FpPower = 0.0107f;

		/// <summary>Centre-line insertion factor</summary>
		private const double FiCentreLine = 38;

		/// <summary>Eighth-diameter insertion factor: coefficient of 1 / diameter</summary>
		private const double FiEighthDiameter = 12.09f;

		/// <summary>Eighth-diameter insertion factor: coefficient of 1 / square root of the diameter</summary>
		private const double FiEighthRoot = 1.3042f;

		/// <summary>Decimal places for factor calculations and output</summary>
		private const int decimalPlaces = 4;

		/// <summary>Pipe diameter in mm</summary>
		private int pipeDiameter;

		/// <summary>
		/// Pipe diameter in mm
		/// </summary>
		public int PipeDiameter
		{
			get{ return this.pipeDiameter; }
		}

		/// <summary>
		/// Sensor insertion position
		/// </summary>
		public SensorInsertion.Position InsertionPosition
		{
			get{ return this.insertionPosition; }
		}

		/// <summary>Sensor profile-insertion position</summary>
		private SensorInsertion.Position insertionPosition = SensorInsertion.Position.CentreLine;

		/// <summary>
		/// Constructor for central complete-profile and insertion calcs.
		/// </summary>
		/// <param name="pipediameter">Pipe diameter in mm.</param>
		/// <param name="insertionposition">Sensor insertion position</param>
		public ProfilingMaths( int pipediameter, SensorInsertion.Position insertionposition)
		{
			this.pipeDiameter = pipediameter;
			this.insertionPosition = insertionposition;
		}

		/// <summary>
		/// Calculates and returns the fp centreline factor
		/// </summary>
		/// <returns>Fp value</returns>
		public double GetFp()
		{
			// Fp stays 1 for every position other than the centre line, so only centre-line
			// insertion gets a diameter-dependent profile factor.
			double fpvalue = 1;
			if (this.insertionPosition == SensorInsertion.Position.CentreLine)
			{
				// Worked example: a 100 mm pipe gives 100^0.0107 of about 1.0505, times 0.8033 is
				// about 0.8439. The constants are float literals widened to double, so they carry
				// small float rounding.
				fpvalue = Math.Pow( this.pipeDiameter, ProfilingMaths.FpPower );
				fpvalue *= ProfilingMaths.FpCentreLine;
			}
			return Math.Round( fpvalue, ProfilingMaths.decimalPlaces );
		}
		
		/// <summary>
		/// Calculates and returns the fi factor
		/// </summary>
		/// <returns>Fi value</returns>
		public double GetFi()
		{
			// Fi stays 1 for Position.None, since no case handles it.
			double firesult = 1;
			switch (this.insertionPosition)
			{
				case SensorInsertion.Position.SevenEightsDiameter:
					// The 7/8 and 1/8 formulas differ only in the sign of the square-root term. A
					// diameter of 0 gives an infinite or NaN result rather than an exception.
					firesult = 1 + (ProfilingMaths.FiEighthDiameter / this.pipeDiameter) - ( ProfilingMaths.FiEighthRoot / Math.Sqrt(this.pipeDiameter) );
					break;
				case SensorInsertion.Position.CentreLine:
					// Example: 100 mm gives 1 / (1 - 38 / 314.16), about 1.1376. When the diameter
					// reaches 38/pi, about 12.1 mm, or falls below it, the divisor becomes zero or
					// negative.
					firesult = 1 / ( 1 - ( ProfilingMaths.FiCentreLine /  (Math.PI * this.pipeDiameter)));
					break;
				case SensorInsertion.Position.OneEighthDiameter:
					firesult = 1 + (ProfilingMaths.FiEighthDiameter / this.pipeDiameter) + ( ProfilingMaths.FiEighthRoot / Math.Sqrt(this.pipeDiameter) );
					break;
			}

			return Math.Round( firesult, ProfilingMaths.decimalPlaces );
		}

	}
}
