using System;
using System.Globalization;
using System.Threading;
using Valmebex.Logger.PrimeProbe2;
using Xunit;
using ReadBackResult = Valmebex.Logger.PrimeProbe2.PrimeProbe2Logger.ReadBackResult;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class SerialTests
	{
		public SerialTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void Connect_FillsVersionAndSerialNumber_AndTheGatesFollowTheFirmware()
		{
			using (ProbeSession session = new ProbeSession("ML250", "3.31"))
			{
				session.Probe.SerialNumber = "PP-4711";
				PrimeProbe2Logger logger = session.Logger;
				// No version has been read before Connect, so the gates report false.
				Assert.False(logger.IsVersion3_10orGreater());

				// The version and serial number stay set on the logger after Disconnect, which is
				// why the checks come after it.
				Assert.True(logger.Connect(null, session.ComPort));
				logger.Disconnect();
				Assert.Equal("ML250", logger.Version.LoggerType);
				Assert.Equal(new Version(3, 31), logger.Version.Version);
				Assert.Equal("PP-4711", logger.SerialNumber);
				Assert.True(logger.IsVersion3_10orGreater());
				Assert.True(logger.IsVersion3_20orGreater());
				// Version 3.31 passes the 3.10, 3.20 and 3.31 gates but not the 3.40 one.
				Assert.True(logger.IsVersion3_31orGreater());
				Assert.False(logger.IsVersion3_40orGreater());
			}
		}

		[Fact]
		public void ReadAll_FillsTheProperties()
		{
			using (ProbeSession session = new ProbeSession())
			{
				session.Probe["PDIMV"] = "150";
				session.Probe["SIPOS"] = "2";
				session.Probe["OUT2F"] = "16";
				session.Probe["CH2PV"] = "250";
				session.Probe["CH2PT"] = "125";
				session.Probe["EPDEN"] = "0";
				session.Probe["MFCUT"] = "1.5";
				session.Probe["MPROF"] = "2";
				// From this one value the test expects a velocity of 3.5 and pipe display units of
				// "in".
				session.Probe["RSVDM"] = "1-10-3.500-in";
				session.Probe.Batteries = "90,80";

				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, SensorModel.PrimeProbe2));
				PP2Properties p = logger.Properties;
				Assert.Equal(150, p.PipeDiameter);
				Assert.Equal(SensorInsertion.Position.SevenEightsDiameter, p.InsertionPosition.Value);
				Assert.Equal(Outputs.Function.PULSE_FWD, p.Output1.Funct);
				Assert.Equal(0.01, p.Channel1Pulses, 9);
				// CH2PV 250 reads as 0.25, a factor of 1000 that matches the write in ProgramAll,
				// where 0.05 goes out as "50.00"; CH1PV is not seeded, yet it still reads as 0.01.
				Assert.Equal(0.25, p.Channel2Pulses, 9);
				Assert.Equal(125, p.Channel2PulseTime.Value);
				Assert.False(p.EmptyPipeDetection);
				Assert.Equal(1.5, p.CutOffThreshold);
				Assert.Equal(MeasureProfile.Characteristic.Average, p.MeasureProfile.Value);
				Assert.Equal(3.5, p.Velocity);
				Assert.Equal("in", p.PipeDiameterDisplayUnits.ShortDescription);
				Assert.Equal(new[] { 90, 80 }, p.Batteries);
				// Reading this setup gives manual factors with an insertion factor of 1.1376.
				Assert.False(p.AutomaticFactors);
				Assert.Equal(1.1376, p.InsertionFactor);
				Assert.Empty(logger.ErrorMessages);
			}
		}

		[Fact]
		public void ReadAll_RefusesTheOtherModel_AndFailsWhenNothingListens()
		{
			using (ProbeSession session = new ProbeSession())
			{
				// The combined flags act as a request of their own, not as "either model". The
				// default model passes only for PrimeProbe2, and model 16 passes only for the
				// combined request.
				Assert.Equal(ReadBackResult.WrongSensorConnected,
					session.Logger.ReadAll(null, SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2));
				session.Probe.Model = 16;
				Assert.Equal(ReadBackResult.WrongSensorConnected, session.Logger.ReadAll(null, SensorModel.PrimeProbe2));
				Assert.Equal(ReadBackResult.Succeeded,
					session.Logger.ReadAll(null, SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2));

				// The micro sensor's automatic profile factor is 1.
				session.Probe.Model = 22;
				session.Probe["CFFKP"] = "1";
				Assert.Equal(ReadBackResult.Succeeded,
					session.Logger.ReadAll(null, SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2));
				Assert.True(session.Logger.Properties.AutomaticFactors);

				session.Probe.Stop();
				Assert.Equal(ReadBackResult.FailedToConnect, session.Logger.ReadAll(null, SensorModel.PrimeProbe2));
			}
		}

		[Fact]
		public void ProgramAll_WritesWhatReadAllReadsBack()
		{
			using (ProbeSession session = new ProbeSession())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, SensorModel.PrimeProbe2));
				PP2Properties p = logger.Properties;
				p.PipeDiameter = 250;
				p.InsertionPosition = new SensorInsertion(SensorInsertion.Position.OneEighthDiameter);
				p.Output2 = new Outputs(Outputs.Function.PULSE_REV);
				p.Channel1Pulses = 0.05;
				p.Channel2Pulses = 0.2;
				p.Channel2PulseTime = PulseDuration.GetUnit(4);
				Assert.True(logger.ProgramAll(null, "PP-0001"));

				// Full scale 1 is 250 mm at 5 m/s in m3/h; the pulse values go out in litres.
				Assert.Equal("883.57", session.Probe["FRFS1"]);
				Assert.Equal("0", session.Probe["VTMUV"]);
				Assert.Equal("50.00", session.Probe["CH1PV"]);
				// The written value 1.1308 is the automatic insertion factor for 250 mm at one
				// eighth of the diameter.
				Assert.Equal("1.1308", session.Probe["CFFKI"]);

				// A new logger reads the values back, so the round trip cannot come from the first
				// logger's cached properties.
				PrimeProbe2Logger again = new PrimeProbe2Logger(CommsType.RS232);
				again.SerialPort.Settings.Port = session.ComPort;
				Assert.Equal(ReadBackResult.Succeeded, again.ReadAll(null, SensorModel.PrimeProbe2));
				PP2Properties q = again.Properties;
				Assert.Equal(250, q.PipeDiameter);
				Assert.Equal(SensorInsertion.Position.OneEighthDiameter, q.InsertionPosition.Value);
				Assert.Equal(Outputs.Function.PULSE_REV, q.Output2.Funct);
				Assert.Equal(0.05, q.Channel1Pulses, 9);
				Assert.Equal(0.2, q.Channel2Pulses, 9);
				// PulseDuration.GetUnit(4) picks an entry whose value reads back as 250, so the
				// argument is an index and not a duration.
				Assert.Equal(250, q.Channel2PulseTime.Value);
				Assert.True(q.AutomaticFactors);
			}
		}

		[Fact]
		public void ProgramAll_ThrowsForAnotherSerialNumber_AndFreesThePort()
		{
			using (ProbeSession session = new ProbeSession())
			{
				Exception ex = Assert.Throws<Exception>(() => session.Logger.ProgramAll(null, "PP-9999"));
				Assert.Contains("PP-9999", ex.Message);
				// PDIMV still holds "100", so nothing was written before the mismatch was found;
				// the successful Connect that follows shows the port was released.
				Assert.Equal("100", session.Probe["PDIMV"]);
				Assert.True(session.Logger.Connect(null, session.ComPort));
				session.Logger.Disconnect();
			}
		}

		[Fact]
		public void Firmware_BelowThreeFourty_WritesTimeConstantAndSkipThreshold()
		{
			using (ProbeSession session = new ProbeSession("ML252", "3.20"))
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, SensorModel.PrimeProbe2));
				// Firmware 3.20 reads back a default skip threshold of 25.
				Assert.Equal(25, logger.Properties.SkipThreshold);
				logger.Properties.TimeConstant = 7;
				logger.Properties.SkipThreshold = 40;
				logger.Properties.MeasureProfile = new MeasureProfile(MeasureProfile.Characteristic.Smart);
				Assert.True(logger.ProgramAll(null, logger.SerialNumber));

				Assert.Equal("7.00", session.Probe["MFTCV"]);
				Assert.Equal("40", session.Probe["MFSKT"]);
				// Below 3.40 Smart is written as "3"; on 3.40 the same profile is written as "1".
				Assert.Equal("3", session.Probe["MPROF"]);
				// The scratch-pad value keeps the read-back velocity of 2.000 and mm units.
				Assert.Equal("1-32-2.000-mm", session.Probe["RSVDM"]);
				// Below 3.31 empty pipe detection is left alone.
				Assert.Equal("1", session.Probe["EPDEN"]);
			}
		}

		[Fact]
		public void Firmware_ThreeFourty_WritesMeasureProfileAndScratchPad()
		{
			using (ProbeSession session = new ProbeSession())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.Equal(ReadBackResult.Succeeded, logger.ReadAll(null, SensorModel.PrimeProbe2));
				logger.Properties.TimeConstant = 7;
				logger.Properties.MeasureProfile = new MeasureProfile(MeasureProfile.Characteristic.Smart);
				logger.Properties.Velocity = 4;
				logger.Properties.EmptyPipeDetection = false;
				Assert.True(logger.ProgramAll(null, logger.SerialNumber));

				Assert.Equal("1", session.Probe["MPROF"]);
				Assert.Equal("1-0-4.000-mm", session.Probe["RSVDM"]);
				Assert.Equal("5", session.Probe["MFTCV"]);
				Assert.Equal("0", session.Probe["EPDEN"]);
			}
		}

		[Fact]
		public void LiveReadings_FlowTotalisersAlarmsAndBatteries()
		{
			using (ProbeSession session = new ProbeSession())
			{
				session.Probe.Flow = 7.25;
				// Alarms are seeded as "code:text", and GetAlarmStatus returns only the text
				// parts, in order.
				session.Probe.Alarms.Add("3:Empty pipe");
				session.Probe.Alarms.Add("7:Low battery");
				PrimeProbe2Logger logger = session.Logger;
				Assert.True(logger.Connect(null, session.ComPort));
				try
				{
					FlowRateEventArgs flow = logger.GetFlowRateValueTechnicalUnits();
					Assert.Equal(7.25, flow.Value);
					Assert.Equal("m3/h", flow.Units);
					Assert.Equal(1234.5, logger.GetVolumeTotaliser().Value);
					Assert.Equal("l", logger.GetVolumeTotaliser().Units);
					Assert.Equal(234.5, logger.GetVolumePartialTotaliser().Value);
					Assert.Equal(12.5, logger.GetVolumeNegativeTotaliser().Value);
					Assert.Equal(2.5, logger.GetVolumePartialNegativeTotaliser().Value);
					Assert.Equal(new[] { "Empty pipe", "Low battery" }, logger.GetAlarmStatus().Alarms);
					Assert.Equal(new[] { 100, 85 }, logger.GetBatteryStatus().Batteries);
				}
				finally
				{
					logger.Disconnect();
				}
			}
		}

		[Fact]
		public void SingleCommands_CalibrateResetAndSet()
		{
			using (ProbeSession session = new ProbeSession())
			{
				PrimeProbe2Logger logger = session.Logger;
				Assert.True(logger.Connect(null, session.ComPort));
				try
				{
					Assert.True(logger.SetEmptyPipeCalibration().Check());
					Assert.True(logger.SetAutoZeroCalibration().Check());
					Assert.True(logger.SetAutoZeroReset().Check());
					// Each reset clears only its own totaliser: the total and the partial negative
					// drop to 0 while the partial positive keeps 234.5.
					Assert.True(logger.SetTotalPosReset().Check());
					Assert.True(logger.SetPartialNegReset().Check());
					Assert.Equal(0, logger.GetVolumeTotaliser().Value);
					Assert.Equal(0, logger.GetVolumePartialNegativeTotaliser().Value);
					Assert.Equal(234.5, logger.GetVolumePartialTotaliser().Value);

					// Each setter is checked by reading the value back through the matching
					// getter.
					Assert.True(logger.SetLanguage(new Languages(Languages.Language.EN)).Check());
					Assert.Equal(Languages.Language.EN, logger.GetLanguage().Lang);
					Assert.True(logger.SetSampleTime(30).Check());
					Assert.Equal(30, logger.GetSampleTime());
					Assert.True(logger.SetVolumeDecimalPlaces(3).Check());
					Assert.Equal(3, logger.GetVolumeTotalDP());
				}
				finally
				{
					logger.Disconnect();
				}
			}
		}

		[Fact]
		public void ErrorCodeOnAPulseRead_LandsInErrorMessages()
		{
			using (ProbeSession session = new ProbeSession())
			{
				// With OUT1F at "3" the channel 1 pulse read fails, yet ReadAll still succeeds.
				// The failure is collected in ErrorMessages as two entries instead of stopping the
				// read.
				session.Probe["OUT1F"] = "3";
				Assert.Equal(ReadBackResult.Succeeded, session.Logger.ReadAll(null, SensorModel.PrimeProbe2));
				Assert.Equal(new[] { "Channel 1 pulse value failed", "Unknown error" }, session.Logger.ErrorMessages);
			}
		}
	}
}
