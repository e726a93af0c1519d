using System;
using System.Reflection;
using System.Resources;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Specifies the sensor insertion positions for profile calculations.
	/// </summary>
	public class SensorInsertion
	{
		/// <summary>Sensor insertion positions</summary>
		public enum Position
		{
			OneEighthDiameter, CentreLine, SevenEightsDiameter, None
		}

		/// <summary>
		/// Returns the profile position of the object.
		/// </summary>
		public SensorInsertion.Position Value
		{
			get { return this.m_ePosition; }
		}

		/// <summary>
		/// Returns the name of the insertion position.
		/// </summary>
		public string Name
		{
			get { return this.ToString(); }
		}

		/// <summary>Resource manager for error and other strings</summary>
		private static ResourceManager resourceManager = 
			new ResourceManager("Valmebex.Logger.PrimeProbe2.Language", 
			Assembly.GetExecutingAssembly());


		/// <summary>Sensor insertion position</summary>
		private SensorInsertion.Position m_ePosition = SensorInsertion.Position.CentreLine;



		public SensorInsertion(SensorInsertion.Position ePosition)
		{
			this.m_ePosition = ePosition;
		}

		/// <summary>
		/// Returns an array of SensorInsertion objects for logging profiles.
		/// </summary>
		/// <returns>SensorInsertion[] array</returns>
		public static SensorInsertion[] GetPositions(bool isusb = false)
		{
			SensorInsertion.Position[] ePositions = 
				(SensorInsertion.Position[]) Enum.GetValues(typeof(SensorInsertion.Position));
			
			// Without the isusb flag, the array is one slot shorter so that None is left out.
			int num = ePositions.Length;
			if (!isusb)
				num--;

			SensorInsertion[] arrSensorInsertions = new SensorInsertion[num];
			for (int i = 0; i < ePositions.Length; i++)
			{
				// Filling by the same index i relies on None being the last enum value, because an
				// earlier None would leave a null slot and push later values out of range.
				if (isusb || ePositions[i] != SensorInsertion.Position.None)
					arrSensorInsertions[i] = new SensorInsertion(ePositions[i]);
			}

			return arrSensorInsertions;
		}


		/// <summary>
		/// Returns a string representation of the position object.
		/// </summary>
		/// <returns>Position string</returns>
		public override string ToString()
		{
			string strTemp;
			switch (this.m_ePosition)
			{
				case SensorInsertion.Position.CentreLine:
					strTemp = SensorInsertion.resourceManager.GetString("srCentreLine");
					break;
			
				case SensorInsertion.Position.OneEighthDiameter:
					strTemp = SensorInsertion.resourceManager.GetString("srOneEighthDiameter");
					break;
			
				case SensorInsertion.Position.SevenEightsDiameter:
					strTemp = SensorInsertion.resourceManager.GetString("srSevenEighthsDiameter");
					break;

				case SensorInsertion.Position.None:
					// This is the only name not taken from the resources, so it is not localised.
					strTemp = "User defined";
					break;

				// This branch is reached only for an integer cast into Position that is outside
				// the defined names.
				default:
					strTemp = "";
					break;
			}
			return strTemp;
		}
	}

}
