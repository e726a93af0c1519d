/*
 * Checks PP2Properties and Limit on their own, with no probe or port involved. Each test builds
 * fresh properties, sets a few values, and reads back the limits, factors, events, clones and
 * command lists that the class derives from them. The diameter is the value most others follow: it
 * drives the full-scale limit, the insertion and profile factors, and the PipeDiameterChanged
 * event.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Measure;
using Xunit;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class PropertiesTests
	{
		public PropertiesTests()
		{
			// xUnit makes a new instance for each test, so every test runs with the invariant
			// culture and numbers such as 0.54 and the "50-10000" range text use a dot.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void CheckLimit_ReportsTheRangeOrNoValue()
		{
			Limit limit = new Limit("mm", 50, 10000);
			// The tests set ok back to true before each call, so a false result can only come from
			// that call.
			bool ok = true;
			// CheckLimit takes both text and numbers, and it returns an empty string when the
			// value is in range.
			Assert.Equal("", limit.CheckLimit("50", ref ok));
			Assert.True(ok);
			Assert.Equal("Out of range, allowed: 50-10000 mm", limit.CheckLimit(10001, ref ok));
			Assert.False(ok);

			ok = true;
			// Empty text and text that is not a number both give the same message rather than a
			// range message.
			Assert.Equal("No value entered", limit.CheckLimit("", ref ok));
			Assert.False(ok);
			ok = true;
			Assert.Equal("No value entered", limit.CheckLimit("abc", ref ok));
			Assert.False(ok);
		}

		[Fact]
		public void FullScaleLimit_FollowsDiameterInCurrentFlowUnits()
		{
			PP2Properties props = new PP2Properties();
			props.PipeDiameter = 100;
			Limit limit = props.FullScaleLimit;
			// For 100 mm the limit runs from 3.2 to 80 m3/h, so the minimum is 1/25 of the
			// maximum.
			Assert.Equal(80, limit.Max, 6);
			Assert.Equal(3.2, limit.Min, 6);
			Assert.Equal("m3/h", limit.Units);

			props.FullScale = 50;
			Assert.True(props.CheckFullScaleRange());
			props.FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.CubicMetresPerSecond);
			// Switching to m3/s divides the limit by 3600, giving about 0.0222, so the full scale
			// of 50 set earlier now fails the check.
			Assert.Equal(80 / 3600.0, props.FullScaleLimit.Max, 9);
			Assert.False(props.CheckFullScaleRange());
		}

		[Fact]
		public void CheckCh1PulseRange_ChecksInLitres()
		{
			PP2Properties props = new PP2Properties();
			props.Channel1Pulses = 100;
			bool ok = true;
			// The message only has to be non-empty; 100 is out of range in the default volume
			// units but passes once those units are litres.
			Assert.NotEqual("", props.CheckCh1PulseRange(ref ok));
			Assert.False(ok);

			props.VolumeUnits = VolumeUnit.GetUnit(VolumeUnit.Units.Litre);
			ok = true;
			Assert.Equal("", props.CheckCh1PulseRange(ref ok));
			Assert.True(ok);
		}

		[Fact]
		public void DiameterAndInsertion_RecomputeFactorsAndRaiseEvents()
		{
			PP2Properties props = new PP2Properties();
			int diameter = 0;
			SensorInsertion insertion = null;
			props.PipeDiameterChanged += d => diameter = d;
			props.SensorInsertionChanged += s => insertion = s;

			props.PipeDiameter = 100;
			Assert.Equal(100, diameter);
			// At the default centre-line position the insertion factor matches ProfilingMaths and
			// the profile factor is 0.8439; at one eighth of the diameter the profile factor
			// becomes 1.
			Assert.Equal(new ProfilingMaths(100, SensorInsertion.Position.CentreLine).GetFi(), props.InsertionFactor);
			Assert.Equal(0.8439, props.ProfileFactor, 4);

			props.InsertionPosition = new SensorInsertion(SensorInsertion.Position.OneEighthDiameter);
			Assert.Same(props.InsertionPosition, insertion);
			Assert.Equal(new ProfilingMaths(100, SensorInsertion.Position.OneEighthDiameter).GetFi(), props.InsertionFactor);
			Assert.Equal(1, props.ProfileFactor);
		}

		[Fact]
		public void SetFiFp_JudgesAutomaticFactors()
		{
			PP2Properties props = new PP2Properties();
			props.PipeDiameter = 200;
			ProfilingMaths pm = new ProfilingMaths(200, SensorInsertion.Position.CentreLine);

			// Factors equal to the computed pair count as automatic and any other pair counts as
			// manual; the third argument true forces manual even when the values match.
			props.SetFiFp(pm.GetFi(), pm.GetFp());
			Assert.True(props.AutomaticFactors);
			props.SetFiFp(1.2, 0.9);
			Assert.False(props.AutomaticFactors);
			Assert.Equal(1.2, props.InsertionFactor);

			props.SetFiFp(pm.GetFi(), pm.GetFp(), true);
			Assert.False(props.AutomaticFactors);

			// Manual factors stay when the diameter changes.
			props.PipeDiameter = 300;
			Assert.Equal(pm.GetFi(), props.InsertionFactor);
		}

		[Fact]
		public void MicroSensor_KeepsProfileFactorAtOne()
		{
			PP2Properties props = new PP2Properties();
			props.SensorModel = 22;
			props.PipeDiameter = 150;
			Assert.Equal(1, props.ProfileFactor);
			// Only the profile factor is held at 1 for model 22; the insertion factor is still
			// computed from the diameter.
			Assert.NotEqual(1, props.InsertionFactor);
		}

		[Fact]
		public void Clone_KeepsTheFactorsAndSensorModel()
		{
			PP2Properties props = new PP2Properties();
			props.SensorModel = 22;
			props.PipeDiameter = 150;
			PP2Properties copy = (PP2Properties)props.Clone();
			Assert.Equal(22, copy.SensorModel);
			Assert.Equal(1, copy.ProfileFactor);

			props.AutomaticFactors = false;
			props.InsertionFactor = 1.2;
			props.ProfileFactor = 0.9;
			copy = (PP2Properties)props.Clone();
			Assert.False(copy.AutomaticFactors);
			Assert.Equal(1.2, copy.InsertionFactor);
			Assert.Equal(0.9, copy.ProfileFactor);
		}

		[Fact]
		public void EqualTo_ListsExactlyTheChangedCommands()
		{
			PP2Properties props = new PP2Properties();
			PP2Properties copy = (PP2Properties)props.Clone();
			Assert.Empty(props.EqualTo(copy));

			copy.PipeDiameter = 250;
			copy.Output2 = new Outputs(Outputs.Function.PULSE);
			copy.CutOffThreshold = 0.54;
			copy.SkipThreshold = 30;
			copy.MeasureProfile = new MeasureProfile(MeasureProfile.Characteristic.Smart);
			copy.FullScale = 99;

			// Changes to CutOffThreshold and FullScale produce no command here. The order is
			// EqualTo's own, not the order of the edits, because MFSKT comes before OUT2F.
			Assert.Equal(new[] { PrimeProbe2Commands.Commands.PDIMV, PrimeProbe2Commands.Commands.MFSKT,
				PrimeProbe2Commands.Commands.OUT2F, PrimeProbe2Commands.Commands.MPROF },
				props.EqualTo(copy).Select(c => c.Command).ToArray());
		}
	}
}
