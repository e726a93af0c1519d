/*
 * Checks the logger's flow, velocity, output-frequency and cut-off arithmetic against worked
 * values, and that a saved COM port comes back from the settings file. xUnit builds a new instance
 * for each test, so property changes stay within one test.
 */
using System;
using System.IO;
using Valmebex.Logger.PrimeProbe2;
using Xunit;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class CalculationTests
	{
		private readonly PrimeProbe2Logger m_Logger = new PrimeProbe2Logger(CommsType.RS232);

		[Fact]
		public void Flow_AndVelocity_AreInverse()
		{
			// 39.2699 is π/4 × 100² × 5 / 1000, and feeding it back must give velocity 5 again.
			Assert.Equal(39.2699, m_Logger.CalculateFlow(100, 5), 4);
			Assert.Equal(5, m_Logger.CalculateVelocity(100, m_Logger.CalculateFlow(100, 5)), 9);
		}

		[Fact]
		public void Fcal_PicksTheDecadeBand()
		{
			LoggerInfo logger = new LoggerType(10).CurrentLogger;
			Assert.Equal(1, m_Logger.CalculateFcal(5, logger));
			Assert.Equal(10, m_Logger.CalculateFcal(50, logger));
			Assert.Equal(100, m_Logger.CalculateFcal(500, logger));
			Assert.Equal(1000, m_Logger.CalculateFcal(10000, logger));
			Assert.Equal(1, m_Logger.CalculateFcal(10001, logger));
		}

		[Fact]
		public void FcalOfTheProperties_ComparesTheMaximumFlowInCubicMetresPerSecond()
		{
			PP2Properties p = m_Logger.Properties;
			p.PipeDiameter = 100;
			p.Velocity = 5;
			p.Channel1Pulses = 1;
			m_Logger.CalculateFcal(true);
			Assert.Equal(32, p.MaximumOutputFrequency.CurrentLogger.Value);

			// 141.37 is 39.2699 × 3.6, the flow of diameter 100 at velocity 5, so the frequency
			// stays 32; ten times the pulses then leave the type at None.
			p.FullScale = 141.37;
			m_Logger.CalculateFcal(false);
			Assert.Equal(32, p.MaximumOutputFrequency.CurrentLogger.Value);

			p.Channel1Pulses = 10;
			m_Logger.CalculateFcal(false);
			Assert.Equal(LoggerInfo.eType.None, p.MaximumOutputFrequency.CurrentLogger.CurrentType);
		}

		[Fact]
		public void CutOffThreshold_IsAPercentageOfFiveMetresPerSecond()
		{
			// 1/0.3048 is one metre in feet, and 20 is 1 as a percentage of 5.
			Assert.Equal(20, m_Logger.CalculateCutOffThreshold(1 / 0.3048), 9);
			Assert.Equal(1 / 0.3048, m_Logger.UnCalculateCutOffThreshold(20), 9);
		}

		[Fact]
		public void SavedComPort_IsReadBackForTheSameFamily()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			// On Linux the application data folder follows XDG_CONFIG_HOME, so the settings file
			// lands in a fresh temp folder; the finally block restores the variable.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
			try
			{
				byte port = 0;
				UserProperties props = new UserProperties(ref port, PrimeProbe2Logger.LOGGER_NAME);
				Assert.Equal(1, port);
				props.Comport = 7;
				Assert.True(props.Save(ref port));
				// A save under another logger name in between must leave this family's 7 in place.
				new UserProperties(ref port, "PrimeMag").Save(ref port);

				byte readBack = 0;
				new UserProperties(ref readBack, PrimeProbe2Logger.LOGGER_NAME);
				Assert.Equal(7, readBack);
				Assert.True(File.Exists(Path.Combine(folder, "Valmebex", "Loggers.config")));
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}
