using System;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Contains the logger model which gives flags for PrimeProbe and PrimeMag
	/// </summary>
	[Flags] public enum SensorModel : int
	{
		PrimeProbe2Remote = 0x0e,
		PrimeProbe2 = 0x10,
		PrimeMag = 0x04,
        /// <summary>
        /// The values are distinct model codes rather than independent bits, so combining or
        /// testing them with flag operators does not give meaningful results.
        /// </summary>
        PrimeProbe3 = 0x16,  //not really flags but we follow the convention
        PrimeProbe3USB = 0x18
	}
}
