// Example: reads a probe, changes some settings, programs them, reads them back and shows the
// live readings. Run it against the probe stand-in as README.md shows; --usb goes over USB.
using System;
using System.Globalization;
using System.Threading;
using Valmebex.Logger;
using Valmebex.Logger.PrimeProbe2;

namespace Example
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			// Console output formats numbers with the current culture, so the invariant culture
			// makes decimals such as 0.05 print with '.' on any machine.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			// "--usb" may appear anywhere among the arguments; without it the probe is reached
			// over RS232.
			bool usb = Array.IndexOf(args, "--usb") >= 0;

			byte comPort = 0;
			// The UserProperties object is discarded; only the port it leaves in comPort through
			// the ref parameter is used, and comPort stays 0 if it sets none.
			new UserProperties(ref comPort, PrimeProbe2Logger.LOGGER_NAME);
			PrimeProbe2Logger logger = new PrimeProbe2Logger(usb ? CommsType.USB : CommsType.RS232);
			logger.SerialPort.Settings.Port = comPort;
			logger.UpdateProgress += (sender, e) => Console.WriteLine("  progress {0}: {1}", e.Type, e.Value);
			// Over USB both model flags are combined with |, while RS232 asks for PrimeProbe2
			// alone.
			SensorModel model = usb ? SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2 : SensorModel.PrimeProbe2;

			Console.WriteLine(usb ? "ReadAll over USB" : "ReadAll over RS232 on COM" + comPort);
			PrimeProbe2Logger.ReadBackResult result = logger.ReadAll(null, model, usb);
			Console.WriteLine("ReadAll: {0}", result);
			// A failed first read ends with exit code 1 before anything is programmed.
			if (result != PrimeProbe2Logger.ReadBackResult.Succeeded)
				return 1;
			Print(logger);

			PP2Properties wanted = logger.Properties;
			wanted.PipeDiameter = 250;
			wanted.InsertionPosition = new SensorInsertion(SensorInsertion.Position.OneEighthDiameter);
			wanted.Output1 = new Outputs(Outputs.Function.PULSE_FWD);
			// Output 2 gets SIGN over USB and PULSE_REV over RS232.
			wanted.Output2 = new Outputs(usb ? Outputs.Function.SIGN : Outputs.Function.PULSE_REV);
			wanted.Channel1Pulses = 0.05;
			wanted.Channel2Pulses = 0.2;
			Console.WriteLine("ProgramAll for serial number '{0}': diameter 250 mm, one eighth diameter, {1}, {2}, pulses 0.05 and 0.2 m3",
				logger.SerialNumber, wanted.Output1.Description, wanted.Output2.Description);
			// ProgramAll gets only the serial number from the first ReadAll, and its result is
			// printed but not checked.
			Console.WriteLine("ProgramAll: {0}", logger.ProgramAll(null, logger.SerialNumber));

			Console.WriteLine("ReadAll: {0}", logger.ReadAll(null, model, usb));
			Print(logger);
			PP2Properties read = logger.Properties;
			// Pulse volumes are compared within 1e-9, so 0.0500000001 still matches 0.05. Over
			// USB, "usb ||" leaves channel 2 pulses out of the check.
			bool same = read.PipeDiameter == 250 && read.InsertionPosition.Value == SensorInsertion.Position.OneEighthDiameter
				&& read.Output1.Funct == wanted.Output1.Funct && read.Output2.Funct == wanted.Output2.Funct
				&& Math.Abs(read.Channel1Pulses - 0.05) < 1e-9 && (usb || Math.Abs(read.Channel2Pulses - 0.2) < 1e-9);
			Console.WriteLine(same ? "Read back what was written" : "Read back differs from what was written");

			// Live readings need an open link: ConnectToUSBPort over USB, or Connect on the same
			// comPort over RS232. If either fails, the program returns 1 before any reading.
			if (usb ? !logger.ConnectToUSBPort() : !logger.Connect(null, comPort))
				return 1;
			FlowRateEventArgs flow = logger.GetFlowRateValueTechnicalUnits();
			Console.WriteLine("Flow: {0} {1}", flow.Value, flow.Units);
			FlowRateEventArgs total = logger.GetVolumeTotaliser();
			// Only the forward totaliser's units are printed; the other three totalisers show
			// values alone.
			Console.WriteLine("Totalisers: forward {0} {1}, forward partial {2}, reverse {3}, reverse partial {4}",
				total.Value, total.Units, logger.GetVolumePartialTotaliser().Value,
				logger.GetVolumeNegativeTotaliser().Value, logger.GetVolumePartialNegativeTotaliser().Value);
			logger.Disconnect();
			// Exit code 0 needs the read-back check to pass; live readings do not affect it.
			return same ? 0 : 1;
		}

		/// <summary>
		/// Prints the settings held in logger.Properties after a ReadAll, then every message in
		/// ErrorMessages.
		/// </summary>
		private static void Print(PrimeProbe2Logger logger)
		{
			PP2Properties p = logger.Properties;
			Console.WriteLine("  {0} firmware {1}, serial number '{2}', sensor model {3}",
				logger.Version.LoggerType, logger.Version.Version, logger.SerialNumber, p.SensorModel);
			Console.WriteLine("  pipe diameter {0} mm, insertion {1}, factors {2} (Fi {3}, Fp {4})", p.PipeDiameter,
				p.InsertionPosition.Name, p.AutomaticFactors ? "automatic" : "manual", p.InsertionFactor, p.ProfileFactor);
			Console.WriteLine("  output 1 {0}, output 2 {1}", p.Output1.Description, p.Output2.Description);
			Console.WriteLine("  pulses {0} m3 / {1} ms and {2} m3 / {3} ms, totaliser units {4}", p.Channel1Pulses,
				p.Channel1PulseTime.Value, p.Channel2Pulses, p.Channel2PulseTime.Value, p.VolumeUnits.Abreviation);
			Console.WriteLine("  empty pipe detection {0}, cut-off {1} %, measure profile {2}, energy saving {3}",
				p.EmptyPipeDetection, p.CutOffThreshold, p.MeasureProfile.Name, p.EnergySaving);
			foreach (string message in logger.ErrorMessages)
				Console.WriteLine("  error: {0}", message);
		}
	}
}
