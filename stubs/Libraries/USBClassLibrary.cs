// Stand-in for USBClassLibrary (USB device look-up), which no registry serves: a modem counts as
// present on a port when the machine has a serial port of that name.
using System;

namespace USBClassLibrary
{
	/// <summary>USB device look-up</summary>
	public static class USBClass
	{
		/// <summary>True when the machine has the port, e.g. COM3 or /dev/ttyACM0</summary>
		public static bool DoesModemExistOnPort(string strPort)
		{
			return Array.IndexOf(System.IO.Ports.SerialPort.GetPortNames(), strPort) >= 0;
		}
	}
}
