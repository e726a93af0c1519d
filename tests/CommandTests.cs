/*
 * Checks the exact text the command builder gives for reads, writes and a write behind an access
 * code, and which command it finds in a reply line.
 */
using System.Globalization;
using System.Threading;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Measure;
using Xunit;

namespace Valmebex.Logger.PrimeProbe2.Tests
{
	public class CommandTests
	{
		private readonly PrimeProbe2Commands m_Commands = new PrimeProbe2Logger(CommsType.RS232).Commands;

		[Fact]
		public void Reads_AskForTheValue()
		{
			// Reads end in CR LF, while the access code's Command text carries no terminator.
			Assert.Equal("PDIMV?\r\n", m_Commands.GetPipeDiameterValue());
			Assert.Equal("RSVDM?\r\n", m_Commands.GetImperialUnits());
			Assert.Equal("ACODE=40000000", m_Commands.GetAccessFour().Command);
		}

		[Fact]
		public void Writes_UseTheMetersFixedNumberFormat()
		{
			// A decimal comma in the PC's culture must not reach the meter.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			// Each write keeps a fixed number of decimals with a point: two for full scale, four
			// for the factors, so 1.13764 is rounded to 1.1376.
			Assert.Equal("FRFS1=1234.50\r\n", m_Commands.SetFlowRateFullScale1(1234.5));
			Assert.Equal("CFFKP=1.5000\r\n", m_Commands.SetProfilingFactor(1.5));
			Assert.Equal("CFFKI=1.1376\r\n", m_Commands.SetInsertionFactor(1.13764));
			Assert.Equal("SIPOS=0\r\n", m_Commands.SetSensorInsertionPosition(SensorInsertion.Position.OneEighthDiameter));
			Assert.Equal("EPDEN=1\r\n", m_Commands.SetEmptyPipeDetection(true));
			Assert.Equal("VTMUV=2\r\n", m_Commands.SetVolumeUnits(VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres)));
			Assert.Equal("CH1PT=63\r\n", m_Commands.SetChannel1PulseTime(PulseDuration.GetUnit(2)));
			Assert.Equal("OUT2F=16\r\n", m_Commands.SetOutputFunction2(new Outputs(Outputs.Function.PULSE)));
			Assert.Equal("RSVDM=1-32-5.000-mm\r\n", m_Commands.SetScratchPadString("1-32-5.000-mm"));
		}

		[Fact]
		public void SkipThreshold_IsWrittenBehindTheLevelThreeCode()
		{
			// The code and the setting go out on one line, code first, joined by a comma.
			Assert.Equal("ACODE=13482,MFSKT=5\r\n", m_Commands.SetMeasureSkipThreshold(5));
		}

		[Fact]
		public void FindResponse_TakesTheLowestCommandNamed()
		{
			Assert.Equal(PrimeProbe2Commands.Commands.PDIMV, m_Commands.FindResponse("PDIMV? 150"));
			// MFSKT is found even behind the ACODE part, and a line without a command name gives
			// NONE.
			Assert.Equal(PrimeProbe2Commands.Commands.MFSKT, m_Commands.FindResponse("ACODE=13482,MFSKT=5"));
			Assert.Equal(PrimeProbe2Commands.Commands.NONE, m_Commands.FindResponse("150"));
		}
	}
}
