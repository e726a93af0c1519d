using System;
using System.Globalization;
using System.Threading;
using Valmebex.Logger.PrimeProbe2;
using Xunit;
using ReadBackResult = Valmebex.Logger.PrimeProbe2.PrimeProbe2Logger.ReadBackResult;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class UsbTests
	{
		private const SensorModel Remote = SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2;

		public UsbTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void ReadAll_OnAPrimeProbe3()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				// SIPOS 3 reads as position None, and together with the seeded CFFKI and CFFKP it
				// gives manual factors.
				session.Probe["SIPOS"] = "3";
				session.Probe["CFFKI"] = "1.2345";
				session.Probe["CFFKP"] = "0.9876";
				session.Probe["OUT2F"] = "13";
				session.Probe["MPROF"] = "1";
				PrimeProbe2Logger logger = session.Logger;

				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, Remote, true));
				PP2Properties p = logger.Properties;
				Assert.True(logger.ISProbe3);
				Assert.Equal("MV252", logger.Version.LoggerType);
				Assert.Equal(SensorInsertion.Position.None, p.InsertionPosition.Value);
				Assert.False(p.AutomaticFactors);
				Assert.Equal(1.2345, p.InsertionFactor);
				Assert.Equal(0.9876, p.ProfileFactor);
				Assert.Equal(0.01, p.Channel1Pulses, 9);
				Assert.Equal("m3", p.VolumeUnits.Abreviation);
				// OUT2F 13 reads as SIGN, and writing SIGN later produces "13"; MPROF 1 reads as
				// Smart, as on 3.40 firmware over serial.
				Assert.Equal(Outputs.Function.SIGN, p.Output2.Funct);
				Assert.Equal(MeasureProfile.Characteristic.Smart, p.MeasureProfile.Value);
				Assert.Equal(100, p.PipeDiameter);
			}
		}

		[Fact]
		public void ProgramAll_WithAutomaticFactors_TurnsDynamicKpOn()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, Remote, true));
				PP2Properties p = logger.Properties;
				Assert.True(p.AutomaticFactors);
				p.PipeDiameter = 300;
				p.InsertionPosition = new SensorInsertion(SensorInsertion.Position.SevenEightsDiameter);
				p.Output1 = new Outputs(Outputs.Function.SIGN);
				p.MeasureProfile = new MeasureProfile(MeasureProfile.Characteristic.ContinuousPower);
				// SIDKP is preset to 0, so the "1" checked afterwards must have been written by
				// ProgramAll.
				session.Probe["SIDKP"] = "0";
				Assert.True(logger.ProgramAll(null, logger.SerialNumber));

				Assert.Equal("1", session.Probe["SIDKP"]);
				Assert.Equal("2", session.Probe["SIPOS"]);
				Assert.Equal("300", session.Probe["PDIMV"]);
				Assert.Equal("13", session.Probe["OUT1F"]);
				Assert.Equal("0", session.Probe["MPROF"]);
				// 1.1376 is the automatic insertion factor for 300 mm at seven eighths. FRFS1
				// follows the same 5 m/s rule as over serial: π·0.15²·5·3600 ≈ 1272.345 m3/h.
				Assert.Equal("1.1376", session.Probe["CFFKI"]);
				Assert.Equal(1272.345, double.Parse(session.Probe["FRFS1"], CultureInfo.InvariantCulture), 3);

				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, Remote, true));
				Assert.Equal(Outputs.Function.SIGN, logger.Properties.Output1.Funct);
				Assert.Equal(SensorInsertion.Position.SevenEightsDiameter, logger.Properties.InsertionPosition.Value);
			}
		}

		[Fact]
		public void ProgramAll_WithManualFactors_WritesThemBehindPositionNone()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, Remote, true));
				PP2Properties p = logger.Properties;
				// With manual factors, ProgramAll writes position 3, SIDKP 0 and the factors as
				// given, so 1.5 goes out as "1.5" with no padding.
				p.AutomaticFactors = false;
				p.InsertionFactor = 1.5;
				p.ProfileFactor = 0.9;
				p.Channel1Pulses = 0.05;
				Assert.True(logger.ProgramAll(null, logger.SerialNumber));

				Assert.Equal("3", session.Probe["SIPOS"]);
				Assert.Equal("0", session.Probe["SIDKP"]);
				Assert.Equal("1.5", session.Probe["CFFKI"]);
				Assert.Equal("0.9", session.Probe["CFFKP"]);

				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, Remote, true));
				Assert.False(logger.Properties.AutomaticFactors);
				Assert.Equal(1.5, logger.Properties.InsertionFactor);
				// The pulse value of 0.05 survives the write and read in m3 units.
				Assert.Equal(0.05, logger.Properties.Channel1Pulses, 9);
			}
		}

		[Fact]
		public void LiveReadings_TotalisersAlarmsAndVoltages()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				session.Probe.Flow = 3.5;
				session.Probe.Alarms.Add("3:Empty pipe");
				session.Probe.Alarms.Add("9:Coil fault");
				session.Probe["VTMUV"] = "2";
				PrimeProbe2Logger logger = session.Logger;
				// USB uses ConnectToUSBPort and DisconnectUSB in place of Connect and Disconnect.
				Assert.True(logger.ConnectToUSBPort());
				try
				{
					Assert.Equal(3.5, logger.GetFlowRateValueTechnicalUnits().Value);
					FlowRateEventArgs total = logger.GetVolumeTotaliser();
					Assert.Equal(1234.5, total.Value);
					// The totaliser units here are "m3", where the serial tests get "l".
					Assert.Equal("m3", total.Units);
					Assert.Equal(234.5, logger.GetVolumePartialTotaliser().Value);
					Assert.Equal(12.5, logger.GetVolumeNegativeTotaliser().Value);
					Assert.Equal(2.5, logger.GetVolumePartialNegativeTotaliser().Value);
					Assert.Equal(new[] { "Empty pipe", "Coil fault" }, logger.GetAlarmStatus().Alarms);
					// The battery voltages come back as text, not as numbers.
					Assert.Equal("3.61", logger.GetBatteryVoltage1());
					Assert.Equal("3.58", logger.GetBatteryVoltage2());
					// The VTMUV value "2" seeded above is what GetEnergySavingSampleNumber
					// returns.
					Assert.Equal(2, logger.GetEnergySavingSampleNumber());
				}
				finally
				{
					logger.DisconnectUSB();
				}
			}
		}

		[Fact]
		public void UsbOnlyCommands_DynamicKpAndSkipThreshold()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.True(logger.ConnectToUSBPort());
				try
				{
					Assert.True(logger.SetSensorInsertionDynamicKP(false).Check());
					Assert.Equal("0", session.Probe["SIDKP"]);
					Assert.True(logger.SetSkipThreshold(60).Check());
					Assert.Equal(60, logger.GetSkipThreshold());
					Assert.Equal("60", session.Probe["MFSKT"]);
				}
				finally
				{
					logger.DisconnectUSB();
				}
			}
		}

		[Fact]
		public void ReadAll_WithoutAConnectionEntry_FailsToConnect()
		{
			using (ProbeSession session = ProbeSession.Usb())
			{
				// Clearing the entry makes ReadAll return FailedToConnect rather than throw; the
				// next ProbeSession.Usb sets the entry again.
				Environment.SetEnvironmentVariable("LIBMCP_ACTIVE_ENTRY", null);
				Assert.Equal(ReadBackResult.FailedToConnect, session.Logger.ReadAll(null, Remote, true));
			}
		}
	}
}
