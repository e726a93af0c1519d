/*
 * Checks the fixed option lists that the logger's settings choose from: output functions, measure
 * profiles, sensor positions, logger frequencies, pulse durations and return codes. The tests
 * cover their texts, lookups and fallbacks.
 */
using System;
using System.Linq;
using Valmebex.Logger.PrimeProbe2;
using Xunit;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class OptionListTests
	{
		[Fact]
		public void Outputs_ListAndDescribeTheFunctions()
		{
			Assert.Equal(17, Outputs.GetOutputs().Length);
			// The 3_40 list keeps just these five functions, in this order.
			Assert.Equal(new[] { Outputs.Function.OFF, Outputs.Function.PULSE_FWD, Outputs.Function.PULSE_REV,
				Outputs.Function.PULSE, Outputs.Function.SIGN }, Outputs.GetOutputs3_40().Select(o => o.Funct).ToArray());

			Assert.Equal("Pulse (forward)", new Outputs(Outputs.Function.PULSE_FWD).Description);
			Assert.Equal("Minimum/maximum alarm (forward/reverse)", new Outputs(Outputs.Function.MAX_MIN).Description);
			Assert.Equal("Minimum alarm (forward)", new Outputs(Outputs.Function.MIN_AL_FWD).Description);
			Assert.Equal("Sign", new Outputs(Outputs.Function.SIGN).Description);
			Assert.All(Outputs.GetOutputs(), o => Assert.NotEqual("", o.Description));

			// OFF and SIGN report no channel, while an alarm function does.
			Assert.False(new Outputs(Outputs.Function.OFF).IsChannelAvailable());
			Assert.False(new Outputs(Outputs.Function.SIGN).IsChannelAvailable());
			Assert.True(new Outputs(Outputs.Function.MAX_AL).IsChannelAvailable());
		}

		[Fact]
		public void MeasureProfile_NamesAndFallsBackToMaxLife()
		{
			Assert.Equal(new[] { "Continuous power", "Smart", "Average", "Maximum life" },
				MeasureProfile.GetCharacteristics().Select(m => m.Name).ToArray());
			// Values index the list from 0, so 2 is Average; 7 lies past the end and falls back to
			// MaxLife.
			Assert.Equal(MeasureProfile.Characteristic.Average, new MeasureProfile(2).Value);
			Assert.Equal(MeasureProfile.Characteristic.MaxLife, new MeasureProfile(7).Value);
		}

		[Fact]
		public void SensorInsertion_LeavesNoneOutButOverUsb()
		{
			Assert.Equal(new[] { "One eighth diameter", "Centre line", "Seven eighths diameter" },
				SensorInsertion.GetPositions().Select(p => p.Name).ToArray());
			// Passing true adds "User defined" as a fourth position after the three.
			SensorInsertion[] usb = SensorInsertion.GetPositions(true);
			Assert.Equal(4, usb.Length);
			Assert.Equal("User defined", usb[3].Name);
		}

		[Fact]
		public void LoggerType_FindsTheLoggersByFrequency()
		{
			Assert.Equal("32 Hz (PrimeLog/XiLog)", LoggerType.ToString(LoggerInfo.eType.ISOIL));
			Assert.Equal("10 Hz (Wmr)", LoggerType.ToString(LoggerInfo.eType.Wmr));
			Assert.Equal("None", LoggerType.ToString(LoggerInfo.eType.None));
			// A frequency of 10 finds Wmr and ISOIL gives 32; 5 matches no logger, so
			// CurrentLogger is null rather than a None entry.
			Assert.Equal(LoggerInfo.eType.Wmr, new LoggerType(10).CurrentLogger.CurrentType);
			Assert.Equal(32, new LoggerType(LoggerInfo.eType.ISOIL).CurrentLogger.Value);
			Assert.Null(new LoggerType(5).CurrentLogger);
		}

		[Fact]
		public void PulseDuration_LooksUpByTextAndIndex()
		{
			Assert.Equal(8, new PulseDuration().GetUnits().Length);
			Assert.Equal(3, new PulseDuration().GetUnits(true).Length);
			// The text lookup ignores case, so "125 MS" finds index 3, and an unlisted duration
			// gives null.
			Assert.Equal(3, PulseDuration.GetUnit("125 MS").Index);
			Assert.Null(PulseDuration.GetUnit("17 ms"));
			Assert.Equal(16, PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625).Value);
		}

		[Fact]
		public void ReturnCodes_ParseDescribeAndCheck()
		{
			Assert.Equal(ReturnCodes.Codes.PARAM_ERR, ReturnCodes.Parse("PARAM ERR").returnCode);
			// Lower-case "ok" and null both give UNKNOWN rather than an exception.
			Assert.Equal(ReturnCodes.Codes.UNKNOWN, ReturnCodes.Parse("ok").returnCode);
			Assert.Equal(ReturnCodes.Codes.UNKNOWN, ReturnCodes.Parse(null).returnCode);

			Assert.Equal("Parameter error", ReturnCodes.Parse("PARAM ERR").ToString());
			// EXEC ERR gets the general "Unknown error" text.
			Assert.Equal("Unknown error", ReturnCodes.Parse("EXEC ERR").ToString());

			Assert.True(ReturnCodes.Parse("RANGE ADJ").Check());
			Assert.False(ReturnCodes.Parse("ON").Check());
			ReturnCodes.Parse("OK").CheckReturn("diameter");
			// xUnit's Assert.Throws wants exactly Exception, not a subclass, and the message is
			// the code's text followed by the argument.
			Exception ex = Assert.Throws<Exception>(() => ReturnCodes.Parse("CMD ERR").CheckReturn("diameter"));
			Assert.Equal("Command error diameter", ex.Message);
		}
	}
}
