/*
 * Reads and programs a flow probe's settings over either a serial port run by the Logger base
 * class or a USB link held in an McpConsole, with isUsingUSBPort picking the path inside nearly
 * every getter and setter. ReadAll connects, has Read fill the shared PP2Properties and
 * disconnects in its finally block. ProgramAll reconnects on the recorded transport, checks the
 * serial number and has Program write the properties back. Serial commands go through SendCommand,
 * which records the command so GetNextLoggerResponse knows which reply to expect. USB replies are
 * cut apart at ';', ',' and ':', and the firmware version in m_version decides which settings are
 * exchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Valmebex.Logger;
using Valmebex.Measure;
using Valmebex.SerialComms;

using LibMcp;

using PrimeWorks.CommonData;
using PrimeWorks.Utilities;

using USBClassLibrary;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// The ILogger and ILoggerComms members at the end of the class supply the serial response
	/// table, the command builder, the wake-up sequence and the reply reader used by WakeUp.
	/// </summary>
	public class PrimeProbe2Logger : Logger, ILogger, ILoggerComms
	{
        /// <summary>
        /// Outcome of ReadAll. FailedToConnect means no link opened. FailedToRead means the USB
        /// version query gave nothing or an exception escaped. WrongSensorConnected comes from
        /// Read's model check, and Succeeded covers everything else.
        /// </summary>
        public enum ReadBackResult
        {
            FailedToConnect,
            Succeeded,
            WrongSensorConnected,
            FailedToRead,
            FailedToInstallModem
        }
        
        public const double MAX_PIPE_DIAMETER = 10000.0D;
		public const double MIN_PIPE_DIAMETER = 50.0D;
        public const double MAX_VELOCITY = 10.0D;
		public const double MIN_VELOCITY = 0.1D;
		/// <summary>
		/// Velocity that Program feeds to CalculateFlow, together with PipeDiameter, to derive the
		/// Full Scale 1 value written to the device.
		/// </summary>
		public const double PROGRAMMED_VELOCITY = 5.0D;

        /// <summary>
        /// Returned by both LoggerFamilyName and SiteDesc. It is static and not readonly, so a
        /// change here is seen by every instance.
        /// </summary>
        public static string LOGGER_NAME = "PrimeProbe2";
		/// <summary>
		/// Returned by LoggerDescription.
		/// </summary>
		public static string LOGGER_DESC = "Prime Probe 2 Electromagnetic flow meter";

        /// <summary>
        /// Supplies the localized progress texts and exception messages from the Language resource
        /// embedded in this assembly. ResourceManager.GetString returns null for a key it cannot
        /// find.
        /// </summary>
        private static ResourceManager resMan = new ResourceManager("Valmebex.Logger.PrimeProbe2.Language", Assembly.GetExecutingAssembly());

		/// <summary>
		/// Model codes compared against m_version.LoggerType. PP2Compact gates the Fi and Fp
		/// exchange on firmware 3.10 or later, and PP3USB lets Read fetch those factors whatever
		/// the firmware.
		/// </summary>
		const string PP2Remote = "ML250";
		const string PP2Compact = "ML252";
		const string PP3USB = "MV252";
		
		/// <summary>
		/// The single settings object shared by Read, which fills it from the device, and Program,
		/// which writes it back. It is handed out by reference through Properties, so callers edit
		/// it in place between ReadAll and ProgramAll.
		/// </summary>
		PP2Properties m_Properties = new PP2Properties();
		/// <summary>
		/// Builds the serial command strings and matches reply text to commands through
		/// FindResponse. ReadAll switches it between serial and USB mode through its IsUsingUSBPort
		/// flag.
		/// </summary>
		PrimeProbe2Commands m_Commands;
		/// <summary>
		/// Set by SendCommand, and temporarily by WakeUp. GetNextLoggerResponse passes it to
		/// FindResponse to learn which reply type to wait for, so serial commands must go out
		/// through one of those two methods.
		/// </summary>
		string m_strLastCommandSent = "";
        /// <summary>
        /// Filled only by Connect from the SRNUM reply. ProgramAll compares it with the serial
        /// number the caller expects.
        /// </summary>
        string strSerialNumber = "";

        /// <summary>
        /// Parsed MODSV reply, set by Connect on the serial path and by ReadAll on the USB path.
        /// While it is null every IsVersion check returns false, so all version-gated settings are
        /// skipped.
        /// </summary>
        MODSVEventArgs m_version;
		
        /// <summary>
        /// Gets the MODSV response object
        /// </summary>
        /// <remarks>Use GetModelAndSoftwareVersion() to ensure this is fully populated</remarks>
        public MODSVEventArgs Version
		{
			get 
			{
				return m_version;
			}
		}

        /// <summary>
        /// Cleared at the start of ReadAll and ProgramAll. The serial pulse value and pulse time
        /// getters add two entries per problem: the localized description first, then the device
        /// return code as text.
        /// </summary>
        private List<string> errorMessages = new List<string>();
   
        /// <summary>
        /// Set by Read from the sensor model number: true for models 22 and 24, false for any other
        /// number, including the 0 a failed USB query returns.
        /// </summary>
        bool m_isProbe3 = false;
        
        public bool ISProbe3
        {
            get
            {
                return m_isProbe3;
            }
            set
            {
                m_isProbe3 = value;
            }
        }
        /// <summary>
        /// Transport switch read by almost every getter and setter. ReadAll sets it from its usb
        /// argument, and ConnectToUSBPort sets it on success. ProgramAll, Program and Disconnect
        /// only read it, so they follow whatever the last ReadAll or the caller chose.
        /// </summary>
        public bool isUsingUSBPort = false;
        private McpConsole M5;
        /// <summary>
        /// Log file on the current user's desktop. ReadAll over USB recreates it empty, and the
        /// connection code and the USB getters append the commands sent and the replies received.
        /// </summary>
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\commands.txt";

		#region Construction
		/// <summary>
		/// Serial links get fixed line settings: 38400 baud, 8 data bits, no parity, one stop bit,
		/// no flow control, and replies split on CR LF. The McpConsole is created whatever the
		/// comms type, so the USB methods can be used later by the same instance.
		/// </summary>
		public PrimeProbe2Logger(CommsType eCommsType):base(eCommsType)
		{
            if (eCommsType == CommsType.RS232)
            {
                SerialPort.SendDelay = 10;
                SerialPort.ReceiveDelay = 100;
                SerialPort.IncomingStringTerminator = "\r\n";
                SerialPort.DeviceHasDuplexResponse = false;
                SerialPort.SetUpConnection(BaudRate.B_38400, Parity.NONE, 8, StopBits.one, FlowControl.NONE);
                HardwareInactivityTimeout = new System.TimeSpan(0, 0, 15);
            }

            // m_Commands has no field initializer, so this always creates it here. The builder is
            // handed this logger.
            if (m_Commands == null)
			{
				m_Commands = new PrimeProbe2Commands(this);
			}

            // Created for every instance so the USB branches always have a console to call, even
            // on a logger built for RS232.
            M5 = new McpConsole();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Exposes the builder that serial getters and setters use and that ReadAll switches
		/// between transports.
		/// </summary>
		public PrimeProbe2Commands Commands
		{
			get
			{
				return m_Commands;
			}
		}
       
        /// <summary>
        /// Returns the live settings object itself. Read overwrites its fields and Program reads
        /// them, so changes made by a caller take effect on the next ProgramAll.
        /// </summary>
        public PP2Properties Properties
		{
			get
			{
				return m_Properties;
			}
		}

        /// <summary>
        /// Live list. Read it after ReadAll or ProgramAll to see the return codes the serial pulse
        /// getters recorded during that run.
        /// </summary>
        public List<string> ErrorMessages
        {
            get
            {
                return errorMessages;
            }
        }

        /// <summary>
        /// Empty until a serial Connect has read SRNUM. USB connections do not update it.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return strSerialNumber;
            }
        }
		#endregion

		#region Local Events
		/// <summary>
		/// Passed to the ProgressUpdate helpers by ReadAll, ProgramAll, Read and Program to report
		/// text, maximum, value, footer and step changes.
		/// </summary>
		public event ProgressUpdateEvent UpdateProgress;
        #endregion

        #region USB Methods
        /// <summary>
        /// Attempts to establish a connection to the active USB port.
        /// </summary>
        /// <returns>True if succcessful, False if not.</returns>
        public bool ConnectToUSBPort()
        {
            // Every failure ends in false rather than propagating, including exceptions from the
            // log write or the console calls.
            try
            {
                // The desktop log is written before anything else, so even a failed attempt leaves
                // a line behind.
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Attempt to connect to probe");
                }

                // An already connected console is reused as is; in that case isUsingUSBPort keeps
                // its previous value.
                if (M5.IsConnected == true)
                    return true;

                // An empty entry name means no active connection entry was found, and the method
                // gives up without starting anything.
                string strEntryName = M5.GetEntrybyActiveConnection();
                if (strEntryName == "")
                {
                    return false;
                }
                M5.SetEntryName(strEntryName);
                M5.Start();

                // Spins until IsConnected turns true. Nothing else ends the loop, so control
                // returns only once the link is up or an exception is thrown and caught below.
                while (M5.IsConnected != true) { }

                // From here on every getter and setter takes its USB branch until ReadAll resets
                // the flag.
                isUsingUSBPort = true;
                return true;
            }
            catch
            {
                return false;
            } 
        }

        /// <summary>
        /// Tears down the USB link. An exception is written to the console and swallowed, and the
        /// one-second pause in finally runs on every path, so each call costs at least a second.
        /// </summary>
        public void DisconnectUSB()
        {
            try
            {
                M5.DisconnectRas();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // The pause runs after both success and failure. It delays the return of ReadAll
                // and ProgramAll on USB links, since both call this from their finally blocks.
                System.Threading.Thread.Sleep(1000);
            }
        }
         #endregion

		/// <summary>
		/// Serial connect. After the base class opens the port, the model/version and the serial
		/// number are read at once so m_version and strSerialNumber are ready for later calls. Any
		/// exception yields false, including one from those reads or from a null SRNUM reply when
		/// SerialNumber is read.
		/// </summary>
		public override bool Connect(IWin32Window owner, int iPortNo)
		{
			try
			{
				if (base.Connect(owner, iPortNo))
				{
					// Must happen before any version-gated call, because Program and Read rely on
					// m_version being filled here on serial links.
					m_version = GetModelAndSoftwareVersion();
                    strSerialNumber = GetSerialNumber().SerialNumber;
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}

		}

		public bool IsVersion3_10orGreater()
		{
			if (m_version == null)
				return false;

            // System.Version compares the major and minor parts as separate integers, not as a
            // decimal number. So 3.9 counts as lower than 3.10 (9 < 10), and 3.4 as lower than
            // 3.40.
            return m_version.Version >= new System.Version("3.10");
		}

		/// <summary>
		/// Same null rule and integer comparison as IsVersion3_10orGreater, against 3.20.
		/// </summary>
		public bool IsVersion3_20orGreater()
		{
            if (m_version == null)
                return false;

            return m_version.Version >= new System.Version("3.20");
        }

		/// <summary>
		/// Program uses this to decide whether the empty pipe detection setting is written.
		/// </summary>
		public bool IsVersion3_31orGreater()
		{
            if (m_version == null)
                return false;

            return m_version.Version >= new System.Version("3.31");
        }

        /// <summary>
        /// Gates the measure profile branch in Read and Program; USB links take that branch
        /// whatever this returns.
        /// </summary>
        public bool IsVersion3_40orGreater()
        {
            if (m_version == null)
                return false;

            return m_version.Version >= new System.Version("3.40");
        }

        /// <summary>
        /// Reconnects on the transport recorded in isUsingUSBPort, checks that the device's serial
        /// number equals strserial, then writes m_Properties through Program. A failed connection
        /// returns false. A serial number mismatch, or any exception from Program, propagates to
        /// the caller after the finally block disconnects. blnRes is never changed, so a normal
        /// completion returns true.
        /// </summary>
        public bool ProgramAll(object owner, string strserial)
		{
            bool blnRes = true;
            try
            {
                // Clearing first means ErrorMessages afterwards holds only entries from this run.
                errorMessages.Clear();
                ProgressUpdate.SetText(UpdateProgress, null, resMan.GetString("srConnecting"));
                // isUsingUSBPort is not set here; it keeps the value left by ReadAll or set by the
                // caller.
                if (isUsingUSBPort)
                {
                    if (!ConnectToUSBPort())
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Failed to connect to probe");
                        }
                        return false;
                    }
                }
                else
                {
                    // Serial Connect also refreshes m_version and strSerialNumber, which the
                    // comparison below and Program's version checks use. owner must be an
                    // IWin32Window, or the cast throws.
                    if (!Connect((IWin32Window)owner, (int)SerialPort.Settings.Port))
                        return false;
                }

                // Programming only goes ahead when the stored serial number equals strserial
                // exactly. Otherwise the localized message followed by strserial is thrown.
                if (strserial == strSerialNumber)
                {
                    Program(owner);
                }
                else
                    throw new Exception(resMan.GetString("srDifferentSerialNumber") + strserial);
            }
            finally
            {
                // Runs even when Program throws, so the link is always closed. On USB this also
                // includes the one-second pause inside DisconnectUSB.
                if (isUsingUSBPort)
                    DisconnectUSB();
                else
                    Disconnect();
            }
            return blnRes;
        }

		/// <summary>
		/// Writes m_Properties to the open link in a fixed order: pipe diameter and flow units
		/// first, because Full Scale 1 is derived from the diameter and converted into the units
		/// read back. Insertion, empty pipe, pulse, filter, output, totaliser and factor settings
		/// follow. Which of them are sent depends on isUsingUSBPort and m_version. Only the calls
		/// followed by CheckReturn pass the device's reply on; the ReturnCodes of the other setters
		/// are not inspected here.
		/// </summary>
		private void Program(object owner)
		{
			// The bar maximum is a fixed 30. The number of Step calls below varies with the
			// transport, the firmware and which channels are available.
			ProgressUpdate.SetMax(UpdateProgress, owner, 30);
			ProgressUpdate.SetValue(UpdateProgress, owner, 0);
			ProgressUpdate.Step(UpdateProgress, owner);

			///////////////////////////////////////////////////////////////////////////
			// Write settings
			///////////////////////////////////////////////////////////////////////////
			ProgressUpdate.SetText(UpdateProgress, owner, resMan.GetString("srProgramming"));

			//////////////////////////////////////////////////////////////////////////
			// First of all, set pipe diameter
			//////////////////////////////////////////////////////////////////////////
            string strReturn = resMan.GetString("srSettingPipeDiameter");
            // The localized step name is handed to CheckReturn together with the reply from the
            // pipe diameter write.
            SetPipeDiameter(m_Properties.PipeDiameter).CheckReturn(strReturn);
			ProgressUpdate.Step(UpdateProgress, owner);

			//////////////////////////////////////////////////////////////////////////
			// Second of all, set the flow units
			// so that all future calulations will go smoothly			
			//////////////////////////////////////////////////////////////////////////
			Unit volume = FlowUnit.GetUnit(FlowUnit.Units.CubicMetresPerHour);
			// Flow units are forced to cubic metres per hour. If the device accepts, the units are
			// read back; otherwise volume stays at cubic metres per hour for the Full Scale 1
			// conversion below.
			ReturnCodes rcFlow = SetFlowUnits(volume);
			
			if (rcFlow.returnCode == ReturnCodes.Codes.OK)
			{
				//////////////////////////////////////////////////////////////////////////
				// Check the units that are being currently used
				//////////////////////////////////////////////////////////////////////////
				volume = GetFlowUnits();
			}
			ProgressUpdate.Step(UpdateProgress, owner);

			//////////////////////////////////////////////////////////////////////////
			// Third of all, force the sensor model now to determine what calulations to do.
			//////////////////////////////////////////////////////////////////////////
            if (m_Properties.AutomaticFactors)
            {
                // Automatic factors: the configured insertion position is written and checked, and
                // over USB the dynamic KP flag is switched on as well.
                SetSensorInsertionPosition(m_Properties.InsertionPosition.Value).CheckReturn(resMan.GetString("srSettingSensorInsertion"));
                if (isUsingUSBPort)
                    SetSensorInsertionDynamicKP(true);
            }
            else
            {
                // Manual factors: USB writes position None, serial keeps the configured position,
                // and the dynamic KP flag is turned off. On serial, SetSensorInsertionDynamicKP
                // sends nothing and only returns OK.
                if (isUsingUSBPort)
                    SetSensorInsertionPosition(SensorInsertion.Position.None);
                else
                    SetSensorInsertionPosition(m_Properties.InsertionPosition.Value);

                SetSensorInsertionDynamicKP(false);
            }
            //////////////////////////////////////////////////////////////////////////
            // Next up set the empty pipe detection (only on firmware V3.31 or greater)
            //////////////////////////////////////////////////////////////////////////
            if (IsVersion3_31orGreater())
			{
				ProgressUpdate.Step(UpdateProgress, owner);
                SetEmptyPipeDetection(m_Properties.EmptyPipeDetection).CheckReturn(resMan.GetString("srSettingEmptyPipe"));
			}

			//////////////////////////////////////////////////////////////////////////
			// The fourth thing to do is to determine and program Full Scale 1
			// velocity is a calculated value that can be changed			
			//////////////////////////////////////////////////////////////////////////
			ProgressUpdate.Step(UpdateProgress, owner);
			// Example: PipeDiameter 100 gives a 0.05 m radius and an area of π × 0.0025 ≈ 0.007854
			// m². At 5 m/s that is about 0.03927 m³/s, which CalculateFlow returns as 39.27 L/s.
			// The division by 1000 here brings it back to 0.03927 m³/s, and with cubic metres per
			// hour read back Full Scale 1 becomes about 141.4.
			double dblFlow = CalculateFlow(m_Properties.PipeDiameter, PROGRAMMED_VELOCITY) / 1000;
			// The computed flow, in litres per second, is taken to m³/s and then converted into
			// the flow units read back above before it is written as Full Scale 1.
			SetFlowRateFullScale1(FlowUnit.GetUnit(FlowUnit.Units.CubicMetresPerSecond).ConvertTo(dblFlow, volume));

            // Volume totaliser units are set to litres only on serial; on USB SetVolumeUnits would
            // return OK without sending anything.
            if (!isUsingUSBPort)
            {
                //////////////////////////////////////////////////////////////////////////
                // Fifth now to work on the volume totaliser units
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                SetVolumeUnits(VolumeUnit.GetUnit(VolumeUnit.Units.Litre));
            }
            // Pulse values are kept in cubic metres. Over serial they are written in the litres set
            // above; over USB they travel with the cubic metres unit code.
            Unit pulseUnits = VolumeUnit.GetUnit(isUsingUSBPort ? VolumeUnit.Units.Cubic_Metres : VolumeUnit.Units.Litre);

			//////////////////////////////////////////////////////////////////////////
			// Channel 1 pulse value
			//////////////////////////////////////////////////////////////////////////
			if (m_Properties.Output1.IsChannelAvailable())
			{
				ProgressUpdate.Step(UpdateProgress, owner);
				// Channel1Pulses is held in cubic metres and converted into pulseUnits. For
				// example, 0.01 m³ is written as 10 on serial, where the target is litres, and
				// stays 0.01 over USB.
				SetChannel1PulseValue(VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres).ConvertTo(m_Properties.Channel1Pulses, pulseUnits));

				//////////////////////////////////////////////////////////////////////////
				// Channel 1 pulse duration
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				// The pulse duration is written only for channels whose output function reports
				// the channel as available, the same test that guards the pulse value.
				SetChannel1PulseTime(m_Properties.Channel1PulseTime);
			}

			//////////////////////////////////////////////////////////////////////////
			// Channel 2 pulse value
			//////////////////////////////////////////////////////////////////////////
			if (m_Properties.Output2.IsChannelAvailable())
			{
				ProgressUpdate.Step(UpdateProgress, owner);
				SetChannel2PulseValue(VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres).ConvertTo(m_Properties.Channel2Pulses, pulseUnits));

				//////////////////////////////////////////////////////////////////////////
				// Channel 2 pulse duration
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				SetChannel2PulseTime(m_Properties.Channel2PulseTime);

			}
			//////////////////////////////////////////////////////////////////////////
			// Set cut-off threshold
			//////////////////////////////////////////////////////////////////////////
			ProgressUpdate.Step(UpdateProgress, owner);
			// Written on both transports. Over USB, SetCutOffThreshold formats the value under the
			// invariant culture.
			SetCutOffThreshold(m_Properties.CutOffThreshold);

            if (!isUsingUSBPort)
            {
                //////////////////////////////////////////////////////////////////////////
                // Energy Saving
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                // Energy saving is exchanged only on serial; over USB, GetEnergySaving returns
                // false without asking the device.
                SetEnergySaving(m_Properties.EnergySaving);
            }
            //////////////////////////////////////////////////////////////////////////
            // The next step is to determine which settings should be set.
            // FirmwareV3.40 does away with time constant and skip threshold as a result
            // of a new feature called MeasureProfile.
            //////////////////////////////////////////////////////////////////////////
            if(IsVersion3_40orGreater() || isUsingUSBPort)
            {
                //////////////////////////////////////////////////////////////////////////
                // set the measure profile
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                // USB links always take this branch, even when m_version reports firmware below
                // 3.40.
                SetMeasureProfile(m_Properties.MeasureProfile);

                //////////////////////////////////////////////////////////////////////////
                // set the scratch pad
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                // Over USB, SetScratchPad() does nothing, so only serial links store the scratch
                // pad string.
                SetScratchPad();
            }
            else
            {
                //////////////////////////////////////////////////////////////////////////
                // Set time constant
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                // Serial firmware below 3.40 gets the time constant and skip threshold instead of
                // a measure profile.
                SetTimeConstant(m_Properties.TimeConstant);

                //////////////////////////////////////////////////////////////////////////
                // Set Skip threshold
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                SetSkipThreshold(m_Properties.SkipThreshold);
            }

			//////////////////////////////////////////////////////////////////////////
			// Set Output 1
			//////////////////////////////////////////////////////////////////////////
			if (isUsingUSBPort)
			{
				ProgressUpdate.Step(UpdateProgress, owner);
				// Both transports send output 1 and then output 2. Over USB, the setters send
				// Outputs.Function.SIGN as the code 13.
				SetOutputFunction1(m_Properties.Output1);

				//////////////////////////////////////////////////////////////////////////
				// Set Output 2
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				SetOutputFunction2(m_Properties.Output2);
			}
			else
			{
				ProgressUpdate.Step(UpdateProgress, owner);
				SetOutputFunction1(m_Properties.Output1);

				//////////////////////////////////////////////////////////////////////////
				// Set Output 2
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				SetOutputFunction2(m_Properties.Output2);
			}			

			//////////////////////////////////////////////////////////////////////////
			// Reset the totaliser values
			//////////////////////////////////////////////////////////////////////////
			if (m_Properties.ResetTotalisers)
			{
				ProgressUpdate.Step(UpdateProgress, owner);
				// Only when ResetTotalisers is set are the four totalisers cleared, one command
				// each: total positive, partial positive, total negative, then partial negative.
				SetTotalPosReset();

				ProgressUpdate.Step(UpdateProgress, owner);
				SetPartialPosReset();

				ProgressUpdate.Step(UpdateProgress, owner);
				SetTotalNegReset();

				ProgressUpdate.Step(UpdateProgress, owner);
				SetPartialNegReset();
			}
			
			//////////////////////////////////////////////////////////////////////////
			// Set the insertion and profile factors (firmware 3.10 or greater)
			//////////////////////////////////////////////////////////////////////////
			ProgressUpdate.Step(UpdateProgress, owner);
            // The first test returns false while m_version is null, so LoggerType is only read
            // from a filled version. Only compact probes on firmware 3.10 or later get both
            // factors written here.
            if (IsVersion3_10orGreater() && m_version.LoggerType == PP2Compact)
            {
                if (m_Properties.AutomaticFactors)
                {
                    // With automatic factors, UpdateFiFp runs on the properties before
                    // InsertionFactor and ProfileFactor are taken for writing.
                    m_Properties.UpdateFiFp();
                }
                SetInsertionFactor(m_Properties.InsertionFactor);

                ProgressUpdate.Step(UpdateProgress, owner);
                SetProfilingFactor(m_Properties.ProfileFactor);
                ProgressUpdate.Step(UpdateProgress, owner);
            }
           
            // USB links with manual factors write both factors here, whatever the firmware version
            // or logger type.
            if (isUsingUSBPort && !m_Properties.AutomaticFactors)
            {
                SetInsertionFactor(m_Properties.InsertionFactor);
                ProgressUpdate.Step(UpdateProgress, owner);
                SetProfilingFactor(m_Properties.ProfileFactor);
                ProgressUpdate.Step(UpdateProgress, owner);
            }
		}

		/// <summary>
		/// Overrides the base disconnect so that isUsingUSBPort decides how the link is closed.
		/// ReadAll and ProgramAll reach it from their finally blocks on serial links.
		/// </summary>
		public override void Disconnect()
		{
            if (isUsingUSBPort)
                DisconnectUSB();
            else
                base.Disconnect();
		}

		/// <summary>
		/// Packs display-side settings into one hyphen-separated string stored on the serial
		/// device, which ApplyScratchPad reads back later. USB links skip it entirely.
		/// </summary>
		private void SetScratchPad()
		{
            if (!isUsingUSBPort)
            {
                // The order is flow unit index, maximum output frequency value, velocity to three
                // decimals, then the pipe diameter display unit text. For example, index 3, value
                // 100 and velocity 2.5 give "3-100-2.500-" followed by the unit text. F3 uses the
                // current thread culture, so the decimal separator can be a comma.
                string str = String.Format("{0}-{1}-{2}-{3}",
                    m_Properties.FlowUnits.Index.ToString(),
                    m_Properties.MaximumOutputFrequency.CurrentLogger.Value.ToString(),
                    m_Properties.Velocity.ToString("F3"),
                    m_Properties.PipeDiameterDisplayUnits.ShortDescription);

                SetScratchPad(str);
            }
		}

        /// <summary>
        /// Runs the modem installer matching the machine's bitness from the PP3Drivers folder. It
        /// returns 0 for success and a nonzero code otherwise.
        /// </summary>
        private int InstallModem()
        {
            string strInstaller;
            // The path is built from Environment.CurrentDirectory, so it depends on the working
            // directory at the time of the call, not on the assembly's folder.
            strInstaller = Environment.CurrentDirectory + "\\PP3Drivers";

            if (Win32Wrapper.IsthisMachine64bit())
                strInstaller += "\\M5ModemInstaller64.exe";
            else
                strInstaller += "\\M5ModemInstaller32.exe";

            try
            {
                // Process.Start returns once the installer is launched. The using block disposes
                // only the Process handle.
                using (Process myProcess = Process.Start(strInstaller))
                {
                    if (myProcess.HasExited)
                    {
                        // Exit codes 0 and 2 are both reported as 0; any other exit code is
                        // returned unchanged.
                        if ((myProcess.ExitCode == 2) || (myProcess.ExitCode == 0))
                        { return 0; }
                        else
                        { return myProcess.ExitCode; }
                    }
                    else
                    {
                        // Waits at most 30 seconds. If the installer is still running then,
                        // reading ExitCode throws InvalidOperationException, which the catch below
                        // turns into 1.
                        myProcess.WaitForExit(30000);
                        if ((myProcess.ExitCode == 2) || (myProcess.ExitCode == 0))
                        { return 0; }
                        else
                        { return myProcess.ExitCode; }
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing installer or any other failure to start or wait is written to the
                // console and reported as 1.
                Console.WriteLine(ex.Message);
                return 1;
            }

        }

        /// <summary>
        /// Thin wrapper over USBClass.DoesModemExistOnPort for the given port name.
        /// </summary>
        private bool IsModemAlreadyAvailableForCOMPort(string COMPort)
        {
            return (USBClass.DoesModemExistOnPort(COMPort));
        }

        /// <summary>
        /// Opens the link chosen by usb (serial by default), reads every setting through Read, and
        /// closes the link in finally whatever happens. Exceptions are written to the console and
        /// reported as FailedToRead instead of propagating.
        /// </summary>
        public ReadBackResult ReadAll(object owner, SensorModel a_Model, bool usb = false)
		{
            try
            {
                errorMessages.Clear();
                ProgressUpdate.SetText(UpdateProgress, null, resMan.GetString("srConnecting"));
                if (usb)
                {
                    // Starting a USB read truncates the desktop log, so the file only holds the
                    // latest USB session.
                    using (StreamWriter sw = File.CreateText(path))
                    {
                        sw.WriteLine("");
                    }
                    // Set before connecting, so the finally block closes the USB link even when
                    // ConnectToUSBPort fails.
                    isUsingUSBPort = true;
                    if (!ConnectToUSBPort())
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Failed to connect to the probe");
                        }
                        return ReadBackResult.FailedToConnect;
                    }
                    // Both this logger and its command builder are switched to USB, so the strings
                    // the builder produces match the transport.
                    this.CommsType = CommsType.USB;
                    m_Commands.IsUsingUSBPort = true;
                    // The USB path never goes through Connect, so the version must be read here.
                    // Read and every version check depend on it.
                    m_version = GetModelAndSoftwareVersion();

                    if (m_version == null)
                        return ReadBackResult.FailedToRead;

                    return Read(owner, a_Model);
                }
                else
                {
                    // Resetting the flags sends a logger that was used over USB earlier back to
                    // serial commands.
                    isUsingUSBPort = false;
                    this.CommsType = CommsType.RS232;
                    // Connect also reads the version and serial number. owner must be an
                    // IWin32Window, or the cast throws and the call ends in FailedToRead.
                    if (Connect((IWin32Window)owner, (int)SerialPort.Settings.Port))
                    {
                        m_Commands.IsUsingUSBPort = false;
                        return Read(owner, a_Model);
                    }
                    else
                        return ReadBackResult.FailedToConnect;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ReadBackResult.FailedToRead;
            }
            finally
            {
                // Runs on every path, after the return value has been chosen, including early
                // returns and caught exceptions.
                if (isUsingUSBPort)
                    DisconnectUSB();
                else
                    Disconnect();
            }

		}

        /// <summary>
        /// Reads every setting from an open link into m_Properties, in roughly the order Program
        /// writes them, after checking the probe model against a_Model. On a mismatch nothing else
        /// is read and WrongSensorConnected is returned. Otherwise the result is Succeeded unless a
        /// getter throws, which ReadAll turns into FailedToRead.
        /// </summary>
        private ReadBackResult Read(object owner, SensorModel a_Model)
        {
            ReadBackResult resReturn = ReadBackResult.Succeeded;
            // The bar maximum is a fixed 20; the steps actually taken depend on the transport, the
            // firmware and the enabled channels.
            ProgressUpdate.SetMax(UpdateProgress, owner, 20);
            ProgressUpdate.SetValue(UpdateProgress, owner, 0);
            ProgressUpdate.SetText(UpdateProgress, owner, resMan.GetString("srReading"));
            ProgressUpdate.Step(UpdateProgress, owner);
                   
            using (StreamWriter sw = File.AppendText(path))
            {
                sw.WriteLine("Reading values");
            }

            // Stored before the check, so the model number is kept even when the wrong sensor is
            // reported.
            m_Properties.SensorModel = GetSensorModel();
            
            // True only when a_Model equals exactly the combination of PrimeProbe2Remote and
            // PrimeProbe2. Any other value, including PrimeProbe2Remote alone, counts as an
            // integrated request.
            bool blnRemote = a_Model == (SensorModel.PrimeProbe2Remote | SensorModel.PrimeProbe2);

            // ISProbe3 depends only on the model number, whatever the transport.
            if (m_Properties.SensorModel == 22 || m_Properties.SensorModel == 24)
                ISProbe3 = true;
            else
                ISProbe3 = false;
            //
            // If remote probe is requested and we get 4 for integrated probe
            //
            if (blnRemote && m_Properties.SensorModel == 4)
            {
                // Example: a remote request that gets model 4 ends here. Over USB a failed model
                // query returns 0, which passes a remote request but fails an integrated one
                // below.
                resReturn = ReadBackResult.WrongSensorConnected;
            }
            //
            // If integrated probe is requested and we get something other than 4 for integrated probe
            //
            else if (!blnRemote && m_Properties.SensorModel != 4)
            {
                resReturn = ReadBackResult.WrongSensorConnected;
            }
            else
            {
                // Battery status is read only on serial links.
                if (!isUsingUSBPort)
                {
                    ProgressUpdate.Step(UpdateProgress, owner);
                    m_Properties.Batteries = GetBatteryStatus().Batteries;
                }

                //////////////////////////////////////////////////////////////////////////
    			// Read the pipe diameter
	    		//////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingPipeDiameter"));
                // Over USB a failed query gives 0 instead of throwing, so PipeDiameter can end up
                // 0.
                m_Properties.PipeDiameter = GetPipeDiameter();
                									
                //////////////////////////////////////////////////////////////////////////
                // The insertion position
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingInsertionPos"));
                // A position of None means manual factors. Any other position means automatic
                // factors, and the position is queried a second time to store it.
                if (GetSensorInsertionPosition().Value == SensorInsertion.Position.None)
                {
                    m_Properties.AutomaticFactors = false;

                    m_Properties.InsertionPosition = new SensorInsertion(SensorInsertion.Position.None);
                }
                else
                {
                    m_Properties.InsertionPosition = GetSensorInsertionPosition();
                    m_Properties.AutomaticFactors = true;
                }

				//////////////////////////////////////////////////////////////////////////
				// Work out the empty pipe detection
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingEmptyPipeDetection"));
				m_Properties.EmptyPipeDetection = GetEmptyPipeDetection();

	        	//////////////////////////////////////////////////////////////////////////
	    		// Next up is the volume units
				//////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                ProgressUpdate.Step(UpdateProgress, owner);
                ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingVolUnits"));
                // Must come before the pulse values, because the serial pulse values below are
                // converted from these units into cubic metres.
                m_Properties.VolumeUnits = GetVolumeUnits();

                //////////////////////////////////////////////////////////////////////////
                // Output 1
                //////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
				ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingOutput1"));
				m_Properties.Output1 = GetOutput1();

				//////////////////////////////////////////////////////////////////////////
				// Output 2
				//////////////////////////////////////////////////////////////////////////
				ProgressUpdate.Step(UpdateProgress, owner);
				ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingOutput2"));
				m_Properties.Output2 = GetOutput2();
				
				//////////////////////////////////////////////////////////////////////////
				// What is the Channel 1 Pulse Value
				//////////////////////////////////////////////////////////////////////////
				if (m_Properties.Output1.IsChannelAvailable())
				{
					ProgressUpdate.Step(UpdateProgress, owner);
					ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingCH1Pulses"));
                    // Over USB, GetChannel1PulseValue returns its own converted value and resets
                    // VolumeUnits to cubic metres as a side effect.
                    if (isUsingUSBPort)
                    {
                        m_Properties.Channel1Pulses = GetChannel1PulseValue();
                    }
                    else
                    {
                        // Serial values arrive in the device's volume units; for example, 10 with
                        // litres becomes 0.01 m³.
                        m_Properties.Channel1Pulses = m_Properties.VolumeUnits.ConvertTo(GetChannel1PulseValue(), VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres));
                    }
					//////////////////////////////////////////////////////////////////////////
					// What is the Channel 1 Pulse Time
					//////////////////////////////////////////////////////////////////////////
					ProgressUpdate.Step(UpdateProgress, owner);
					ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingCH1PulseTime"));
					m_Properties.Channel1PulseTime = GetChannel1PulseTime();
				}

				//////////////////////////////////////////////////////////////////////////
				// What is the Channel 2 Pulse Value
				//////////////////////////////////////////////////////////////////////////
				if (m_Properties.Output2.IsChannelAvailable())
				{
					ProgressUpdate.Step(UpdateProgress, owner);
					ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingCH2Pulses"));
                    if (isUsingUSBPort)
                    {
                        m_Properties.Channel2Pulses = GetChannel2PulseValue();
                    }
                    else
                    {
                        m_Properties.Channel2Pulses = m_Properties.VolumeUnits.ConvertTo(GetChannel2PulseValue(), VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres));
                    }
					//////////////////////////////////////////////////////////////////////////
					// What is the Channel 2 Pulse Time
					//////////////////////////////////////////////////////////////////////////
					ProgressUpdate.Step(UpdateProgress, owner);
					ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingCH2PulseTime"));
					m_Properties.Channel2PulseTime = GetChannel2PulseTime();
				}
				
				//////////////////////////////////////////////////////////////////////////
				// The energy saving state
				//////////////////////////////////////////////////////////////////////////
                if (!isUsingUSBPort)
                {
                    ProgressUpdate.Step(UpdateProgress, owner);
                    m_Properties.EnergySaving = GetEnergySaving();
                }
                

                // USB links take the measure profile branch regardless of firmware, mirroring
                // Program.
                if(IsVersion3_40orGreater() || isUsingUSBPort)
                {
                    //////////////////////////////////////////////////////////////////////////
                    // what is the Measure Profile (firmware 3.40 or greater only)
                    //////////////////////////////////////////////////////////////////////////
                    ProgressUpdate.Step(UpdateProgress, owner);
                    ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingMeasureProfile"));
                    m_Properties.MeasureProfile = GetMeasureProfile();

                    //////////////////////////////////////////////////////////////////////////
                    // what is the Scratchpad
                    //////////////////////////////////////////////////////////////////////////
                    ProgressUpdate.Step(UpdateProgress, owner);
                    // ApplyScratchPad reads nothing on USB, so only serial links restore the
                    // display values kept in the scratch pad.
                    ApplyScratchPad();
                }
                else
                {
                    //////////////////////////////////////////////////////////////////////////
                    // what is the Time Constant 
                    //////////////////////////////////////////////////////////////////////////
                    ProgressUpdate.Step(UpdateProgress, owner);
                    ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingTimeConst"));
                    m_Properties.TimeConstant = GetTimeConstant();

                    //////////////////////////////////////////////////////////////////////////
                    // what is the skip threshold
                    //////////////////////////////////////////////////////////////////////////
                    ProgressUpdate.Step(UpdateProgress, owner);
                    ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingSkipThreshold"));
                    m_Properties.SkipThreshold = GetSkipThreshold();
                }
                
                //////////////////////////////////////////////////////////////////////////
    			// What is the Cut Off Threshold
	    		//////////////////////////////////////////////////////////////////////////
                ProgressUpdate.Step(UpdateProgress, owner);
                ProgressUpdate.SetFooter(UpdateProgress, owner, resMan.GetString("srRetrievingCutOffThreshold"));
                m_Properties.CutOffThreshold = GetCutOffThreshold();
                
                ProgressUpdate.Step(UpdateProgress, owner);

                // Fi and Fp are read from compact probes on firmware 3.10 or later, or from any
                // device whose logger type is PP3USB. SetFiFp receives the transport flag along
                // with them.
                if ((IsVersion3_10orGreater() && m_version.LoggerType == PP2Compact) || m_version.LoggerType == PP3USB)
                {
					//////////////////////////////////////////////////////////////////////////
					// Retrieve actual Fi and Fp numbers from the logger
					//////////////////////////////////////////////////////////////////////////
					double dblFi = GetInsertionFactor();
					double dblFp = GetProfilingFactor();
					m_Properties.SetFiFp(dblFi, dblFp, isUsingUSBPort);
                }
				// Runs last because it uses the pipe diameter, velocity or full scale, flow units,
				// maximum output frequency and channel 1 pulse value gathered above, and it may
				// reset MaximumOutputFrequency.
				CalculateFcal(m_Properties.VelocityEnabled);
				
            }            
			return resReturn;
		}

		/// <summary>
		/// Applies only the scratch pad fields that arrived. A null frequency or unit, or a
		/// velocity of exactly 0, leaves the current property untouched. USB links read nothing.
		/// </summary>
		private void ApplyScratchPad()
		{
            if (!isUsingUSBPort)
            {
                ScratchPadEventArgs args = GetScratchPad();

                // Fields are checked one by one, so a scratch pad that carries only some values
                // still updates those.
                if (args.MaximumOutputFrequency != null)
                    m_Properties.MaximumOutputFrequency = args.MaximumOutputFrequency;
                if (args.Velocity != 0)
                    m_Properties.Velocity = args.Velocity;
                if (args.PipeDiameterDisplayUnits != null)
                    m_Properties.PipeDiameterDisplayUnits = args.PipeDiameterDisplayUnits;
            }
		}

		/// <summary>
		/// Use this method to send a command to the logger only since it will store the
		/// last command that was sent to the logger.
		/// </summary>
		/// <param name="strCommand"></param>
		/// <param name="strDesc"></param>
		/// <returns></returns>
		public bool SendCommand(string strCommand, string strDesc)
		{
			// Stored before the send, because reading the reply depends on it through
			// FindResponse.
			m_strLastCommandSent = strCommand;

			return base.SendCommand(StringToArray(strCommand), strDesc, (LoggerCommandFlags)0xFFFFFFFF);
		}

        //MODSV
        public MODSVEventArgs GetModelAndSoftwareVersion()
        {
            string outputstring;

            // Over USB the query goes without the access command prefix. A failed send returns
            // null, which ReadAll reports as FailedToRead.
            if (isUsingUSBPort == true)
            {
                outputstring = "";
                if (M5.SendMcpCmd("MODSV?", ref outputstring))
                {
                    MODSVEventArgs e = new MODSVEventArgs();
                    e.ParseResponse(outputstring, true);
                    return e;
                }
                else
                {
                    return null;
                }
            }
            else
            {

                MODSVEventArgs objReturn = null;
                // On serial a failed send throws. A stored reply of another type comes back as
                // null through the as cast.
                if (SendCommand(m_Commands.GetModelAndSoftwareVersion(), "TX : Getting Model and Software Version."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MODSV).LastResponseEventArgs as MODSVEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingMODSVFailed"));
                }
                return objReturn;
            }
        }

        /// <summary>
        /// Has no USB branch; it always goes through SendCommand. A failed send throws, and a reply
        /// of another type gives null.
        /// </summary>
        public SRNUMEventArgs GetSerialNumber()
        {
            SRNUMEventArgs sn = null;
            if (SendCommand(m_Commands.GetSerialNumber(), "TX : Getting Serial Number."))
            {
                sn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SRNUM).LastResponseEventArgs as SRNUMEventArgs;
            }
            else
            {
                throw new Exception(resMan.GetString("srGettingSerialNumberFailed"));
            }
            return sn;
        }

        /// <summary>
        /// Returns the alarm texts. Over USB the reply is cut after its first comma and split on
        /// ';', and the text after the first ':' of each entry is kept. A failed send returns null.
        /// </summary>
        public AlarmEventArgs GetAlarmStatus()
        {
            string strCommand;
            string outputStr;
            if (isUsingUSBPort == true)
            {

                strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "ALARM?");
                outputStr = "";
                if (M5.SendMcpCmd("ALARM?", ref outputStr))
                {
                    // Example: the reply "h,a:High;b:Low" yields the alarms "High" and "Low". With
                    // no comma, IndexOf gives -1, so the cut starts at 0 and the whole reply is
                    // split.
                    int startofString = outputStr.IndexOf(",") + 1;
                    outputStr = outputStr.Substring(startofString, outputStr.Length - startofString);
                    AlarmEventArgs alarmArgs = new AlarmEventArgs(new LoggerResponseEventArgs());
                    string[] entries = outputStr.Split(';');
                    foreach (string entry in entries)
                    {
                        // An entry without ':' is kept whole for the same reason: -1 + 1 = 0.
                        int startofText = entry.IndexOf(':') + 1;
                        string alarm = entry.Substring(startofText, entry.Length - startofText);
                        alarmArgs.Alarms.Add(alarm);
                    }
                    return alarmArgs;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                AlarmEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetAlarmStatus(), "TX : Getting Alarm Status."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ALARM).LastResponseEventArgs as AlarmEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingAlarmStatusFailed"));
                }
                return objReturn;
            }
        }

        /// <summary>
        /// Has no USB branch. Read only calls it on serial links.
        /// </summary>
        public BatteryStatusEventArgs GetBatteryStatus()
        {
            //BATTS
            BatteryStatusEventArgs objReturn = null;
            if (SendCommand(m_Commands.GetBatteryStatus(), "TX : Getting Battery Status."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.BATTS).LastResponseEventArgs as BatteryStatusEventArgs;
            }
            else
            {
                throw new Exception(resMan.GetString("srGettingBatteryStatusFailed"));
            }
            return objReturn;
        }
        
        /// <summary>
        /// Queries SBVL1 through the console with the access prefix. It returns the text after the
        /// first ';' minus its first two characters, or an empty string when the send fails.
        /// Exceptions, such as a reply too short to drop two characters, are logged and rethrown as
        /// a plain Exception.
        /// </summary>
        public string GetBatteryVoltage1()
        {
            //SBVL1?
            string outputString = "";
            string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "SBVL1?");
            using (StreamWriter sw = File.AppendText(path))
            {
                sw.WriteLine("Get battery voltage 1...");
                sw.WriteLine(strCommand);
            }
            try
            {
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Returned: " + outputString);
                    }
                    // Example: "x;ab3.61" becomes "ab3.61" and then "3.61". Without a ';' the cut
                    // starts at 0 and only the first two characters are dropped.
                    int i = outputString.IndexOf(';');
                    i = i + 1;
                    outputString = outputString.Substring(i, outputString.Length - i);
                    outputString = outputString.Remove(0, 2);
                    return outputString;
                }
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Command returned failed from M5");
                }
                return "";
            }
            catch
            {
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Getting battery voltage 1 failed");
                }
                throw new Exception("Getting battery voltage 1 failed");
            }
        }

        /// <summary>
        /// Same steps as GetBatteryVoltage1, for the SBVL2 query.
        /// </summary>
        public string GetBatteryVoltage2()
        {
            //SBVL2?
            string outputString = "";
            string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "SBVL2?");
            using (StreamWriter sw = File.AppendText(path))
            {
                sw.WriteLine("Get battery voltage 2...");
                sw.WriteLine(strCommand);
            }
            try
            {
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Returned: " + outputString);
                    }
                    int i = outputString.IndexOf(';');
                    i = i + 1;
                    outputString = outputString.Substring(i, outputString.Length - i);
                    outputString = outputString.Remove(0, 2);
                    return outputString;
                }
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Command returned failed from M5");
                }
                return "";
            }
            catch
            {
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Getting battery voltage 2 failed");
                }
                throw new Exception("Getting battery voltage 2 failed");
            }
        }

        /// <summary>
        /// Positive volume total. Over USB the unit text sits between the first ';' and the last
        /// ',', and the value follows the last ','. A failed send returns null, and any parse
        /// failure becomes the localized exception.
        /// </summary>
        public FlowRateEventArgs GetVolumeTotaliser()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "VTTPV?");

                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        // Example: "x;m3,123.45" gives units "m3" and value 123.45. The value is
                        // parsed with the invariant culture, so the decimal point is always '.'.
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(',');
                        string units = outputString.Substring(startofString, endofString - startofString);
                        outputString = outputString.Substring(endofString + 1, outputString.Length - (endofString + 1));
                        FlowRateEventArgs e = new FlowRateEventArgs();
                        e.SetValue(Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture));
                        e.SetUnits(units);
                        return e;
                    }
                    else
                        return null;
                   
                }
                catch { throw new Exception(resMan.GetString("srGettingVolumeTotalisersFailed")); }
            }
            else
            {
                FlowRateEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetVolumeTotaliser(), "TX : Getting Volume Totaliser."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTTPV).LastResponseEventArgs as FlowRateEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingVolumeTotalisersFailed"));
                }
                return objReturn;
            }
        }

		/// <summary>
		/// Partial positive total, parsed like GetVolumeTotaliser on USB, but parse errors
		/// propagate unchanged instead of being wrapped.
		/// </summary>
		public FlowRateEventArgs GetVolumePartialTotaliser()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "VTPPV?");

                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.IndexOf(';') + 1;
                    int endofString = outputString.LastIndexOf(',');
                    string units = outputString.Substring(startofString, endofString - startofString);
                    outputString = outputString.Substring(endofString + 1, outputString.Length - (endofString + 1));
                    FlowRateEventArgs e = new FlowRateEventArgs();
                    e.SetValue(Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture));
                    e.SetUnits(units);
                    return e;
                }
                else
                    return null;
            }
            else
            {
                FlowRateEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetVolumePartialTotaliser(), "TX : Getting Volume Partial Totaliser."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTPPV).LastResponseEventArgs as FlowRateEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingVolumePartialTotaliserFailed"));
                }
                return objReturn;
            }
		}

        /// <summary>
        /// Partial negative total, parsed the same way on USB; parse errors propagate unchanged.
        /// </summary>
        public FlowRateEventArgs GetVolumePartialNegativeTotaliser()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "VTPNV?");

                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.IndexOf(';') + 1;
                    int endofString = outputString.LastIndexOf(',');
                    string units = outputString.Substring(startofString, endofString - startofString);
                    outputString = outputString.Substring(endofString + 1, outputString.Length - (endofString + 1));
                    FlowRateEventArgs e = new FlowRateEventArgs();
                    e.SetValue(Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture));
                    e.SetUnits(units);
                    return e;
                }
                else
                    return null;
            }
            else
            {
                FlowRateEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetVolumeNegativePartialTotaliser(), "TX : Getting Volume Partial Negative Totaliser."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTPNV).LastResponseEventArgs as FlowRateEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingVolPartNegTotFailed"));
                }
                return objReturn;
            }
        }

        /// <summary>
        /// Negative total, parsed the same way on USB; parse errors propagate unchanged.
        /// </summary>
        public FlowRateEventArgs GetVolumeNegativeTotaliser()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "VTTNV?");

                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.IndexOf(';') + 1;
                    int endofString = outputString.LastIndexOf(',');
                    string units = outputString.Substring(startofString, endofString - startofString);
                    outputString = outputString.Substring(endofString + 1, outputString.Length - (endofString + 1));
                    FlowRateEventArgs e = new FlowRateEventArgs();
                    e.SetValue(Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture));
                    e.SetUnits(units);
                    return e;
                }
                else
                    return null;
            
            }
            else
            {
                FlowRateEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetVolumeNegativeTotaliser(), "TX : Getting Volume Negative Totaliser."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTTNV).LastResponseEventArgs as FlowRateEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingVolNegTotFailed"));
                }
                return objReturn;
            }
        }

        /// <summary>
        /// Current flow value. Over USB the query goes without the access prefix, only the number
        /// after the first ',' is parsed, and no units are set on the result.
        /// </summary>
        public FlowRateEventArgs GetFlowRateValueTechnicalUnits()
        {
            if (isUsingUSBPort == true)
            {

                string outputStr = "";
                if (M5.SendMcpCmd("FRVTU?", ref outputStr))
                {
                    int startofString = outputStr.IndexOf(',') + 1;
                    outputStr = outputStr.Substring(startofString, outputStr.Length - startofString);
                    FlowRateEventArgs e = new FlowRateEventArgs();
                    e.SetValue(Convert.ToDouble(outputStr, System.Globalization.CultureInfo.InvariantCulture));
                    return e;
                }
                else
                    return null;

            }
            else
            {
                FlowRateEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetFlowRateValueTechnicalUnits(), "TX : Getting the current flow value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRVTU).LastResponseEventArgs as FlowRateEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srGettingCurrentFlowFailed"));
                }
                return objReturn;
            }
		}

		/// <summary>
		/// Pipe diameter as an integer. Over USB a failed send or any parse error is logged and
		/// returns 0, rather than throwing like most USB getters.
		/// </summary>
		public int GetPipeDiameter()
		{
            if (isUsingUSBPort)
            {
                string outputstr = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "PDIMV?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get pipe diamater...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputstr))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputstr);
                        }
                        // Example: "x;250.0:y" is cut to "250.0" and parsed as a decimal with the
                        // invariant culture. The int cast truncates, so 250.9 would become 250.
                        int startofString = outputstr.IndexOf(';') + 1;
                        int endofString = outputstr.LastIndexOf(':');
                        outputstr = outputstr.Substring(startofString, endofString - startofString);
                        return (int)Convert.ToDecimal(outputstr, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Command returned failed from M5");
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srPipeDiameterFailed"));
                    }
                    return 0;
                }
            }
            else
            {

                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetPipeDiameterValue(), "TX : Getting the pipe diameter value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.PDIMV).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srPipeDiameterFailed"));
                }
                // If the stored reply is not an IntEventArgs, the as cast leaves objReturn null
                // and this line throws NullReferenceException. The same holds for every serial
                // getter that reads .Value.
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Sensor model number. Over USB a failed send or parse error returns 0, which Read treats
		/// like any model other than 4, 22 and 24.
		/// </summary>
		public int GetSensorModel()
		{
			IntEventArgs objReturn = null;
            if (isUsingUSBPort)
            {
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "SMODL?");
                string outputString = "";
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get Sensor value...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        outputString = outputString.Substring(startofString, outputString.Length - startofString);
                       
                        // The text after the first ';' is parsed as an integer with the current
                        // culture.
                        return Convert.ToInt32(outputString);
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Command returned failed from M5");
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Failed to get Sensor value...");
                    }
                    return 0;
                }
            }
            else
            {
                if (SendCommand(m_Commands.GetSensorModel(), "TX : Getting the sensor model value"))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SMODL).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srSensorModelFailed"));
                }
                return objReturn.Value;
            }
		}

        /// <summary>
        /// Over USB, ENSSN? is sent without the access prefix and the whole reply is parsed as an
        /// integer. A failed send returns 0.
        /// </summary>
        public int GetEnergySavingSampleNumber()
        {
            if (isUsingUSBPort)
            {
                string outputStr = "";
                if (M5.SendMcpCmd("ENSSN?", ref outputStr))
                {
                    return Convert.ToInt32(outputStr);
                }
                else
                    return 0;
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetEnergySavingSampleNumber(), "TX : Getting Energy Saving Sample Number"))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSSN).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srEnergySavingFailed"));
                }
                return objReturn.Value;
            }
        }

     	/// <summary>
     	/// Over USB the number between the first ';' and the last ':' is read as an Int16 and
     	/// converted to bool, so "0" is false and any other number true. A failed send returns
     	/// false, and a parse error throws the localized exception.
     	/// </summary>
     	public bool GetEmptyPipeDetection()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "EPDEN?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get empty pipe detection...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        outputString = outputString.Substring(startofString, endofString - startofString);
                        return Convert.ToBoolean(Convert.ToInt16(outputString));
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Command returned failed from M5");
                    }
                    return false;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srEmptyPipeDetectFailed"));
                    }
                    throw new Exception(resMan.GetString("srEmptyPipeDetectFailed"));
                }
            }
            else
            {
                BoolEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetEmptyPipeDetection(), "TX : Getting empty pipe detection."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.EPDEN).LastResponseEventArgs as BoolEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srEmptyPipeDetectFailed"));
                }
                return objReturn.Value;
            }
        }

		/// <summary>
		/// Over USB the integer after the first ';' is cast to SensorInsertion.Position. C# accepts
		/// any integer in that cast, so an unknown number passes through as is.
		/// </summary>
		public SensorInsertion GetSensorInsertionPosition()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "SIPOS?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get sensor insertion position...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int i = outputString.IndexOf(';');
                        i = i + 1;
                        outputString = outputString.Substring(i, outputString.Length - i);
                        return new SensorInsertion((SensorInsertion.Position)Convert.ToInt32(outputString));
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Command returned failed from M5");
                    }
                    // A failed send falls back to CentreLine rather than None, so Read then marks
                    // the factors as automatic.
                    return new SensorInsertion(SensorInsertion.Position.CentreLine);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srSIPOSFailed"));
                    }
                    throw new Exception(resMan.GetString("srSIPOSFailed"));
                }
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetSensorInsertionPosition(), "TX : Getting the Sensor Insertion Position."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SIPOS).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srSIPOSFailed"));
                }
                return new SensorInsertion((SensorInsertion.Position)objReturn.Value);
            }
		}

        /// <summary>
        /// Volume units. Over USB they come from the OP1PV reply: the single character after the
        /// first ';' is the VolumeUnit index, so only indices 0 to 9 can be read. A failed send
        /// gives cubic metres.
        /// </summary>
        public Unit GetVolumeUnits()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OP1PV?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get volume units...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        outputString = outputString.Substring(startofString, 1);

                        return VolumeUnit.GetUnit((VolumeUnit.Units)Convert.ToInt32(outputString));
                    }
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("Command returned failed from M5");
                    }
                    return VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres);

                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srVolumeUnitsFailed"));
                    }
                    throw new Exception(resMan.GetString("srVolumeUnitsFailed"));
                }
            }
            else
            {
                VolumeUnitsEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetVolumeUnits(), "TX : Getting the Volume Totaliser Units."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTMUV).LastResponseEventArgs as VolumeUnitsEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srVolumeUnitsFailed"));
                }
                return objReturn.Value;
            }
        }
       
        /// <summary>
        /// Flow units. Over USB the unit text from the FRVTU reply is rewritten into a name and
        /// matched against each FlowUnit's GetIndexString.
        /// </summary>
        public Unit GetFlowUnits()
        {
            if (isUsingUSBPort)
            {
                string outputStr = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "FRVTU?");
                if (M5.SendMcpCmd(strCommand, ref outputStr))
                {
                    int i = outputStr.IndexOf(';') + 1;
                    int j = outputStr.LastIndexOf(',');
                    // Example: "x;m3/h,12.5" is cut to "m3/h", becomes "m3perh", and the switch
                    // below turns it into "m3perhour". Every '/' is replaced, and an empty unit
                    // text makes Substring(-1) throw.
                    outputStr = outputStr.Substring(i, j - i);
                    outputStr = outputStr.Replace("/", "per");
                    int lastChar = (outputStr.Length) - 1;
                    string lastString = outputStr.Substring(lastChar);
                    // Only a trailing s, m or h is expanded; any other last character leaves the
                    // text unchanged for matching.
                    switch (lastString)
                    {
                        case ("s"):
                            outputStr = outputStr.Remove(lastChar);
                            outputStr = outputStr.Insert(lastChar, "second");
                            break;
                        case ("m"):
                            outputStr = outputStr.Remove(lastChar);
                            outputStr = outputStr.Insert(lastChar, "minute");
                            break;
                        case ("h"):
                            outputStr = outputStr.Remove(lastChar);
                            outputStr = outputStr.Insert(lastChar, "hour");
                            break;
                    }

                    foreach (FlowUnit item in FlowUnit.GetUnits())
                    {
                        if (item.GetIndexString() == outputStr)
                        {
                            return item;
                        }
                    }
                    // No matching unit, like a failed send below, gives
                    // StandardCubicMetresPerHour.
                    return FlowUnit.GetUnit(FlowUnit.Units.StandardCubicMetresPerHour);
                }
                return FlowUnit.GetUnit(FlowUnit.Units.StandardCubicMetresPerHour);
            }
            else
            {
                FlowUnitsEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetFlowRateUnitValue(), "TX : Getting the Flow Units."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRMUV).LastResponseEventArgs as FlowUnitsEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srFlowUnitsFailed"));
                }
                return objReturn.Value;
            }
		}

        /// <summary>
        /// Has no USB branch.
        /// </summary>
        public int GetVolumeTotalDP()
        {
            IntEventArgs objReturn = null;
            if (SendCommand(m_Commands.GetVolumeTotaliserDecimalPoint(), "TX : Gettting the Volume Total Decimal Places."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTDPP).LastResponseEventArgs as IntEventArgs;
            }
            else
            {
                throw new Exception(resMan.GetString("srVolumeUnitsdpFailed"));
            }
            return objReturn.Value;
        }

		/// <summary>
		/// Over USB the number after the last ',' is parsed with the invariant culture. A failed
		/// send gives 0.
		/// </summary>
		public double GetFlowRateFullScale1()
		{
            if (isUsingUSBPort)
            {
                string outputStr = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "FRFS1?");
                if (M5.SendMcpCmd(strCommand, ref outputStr))
                {
                    int i = outputStr.LastIndexOf(',') + 1;
                    outputStr = outputStr.Substring(i, outputStr.Length - i);          
                    return Convert.ToDouble(outputStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                    return 0;
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetFlowRateFullScale1(), "TX : Getting the Flow Rate Full Scale 1."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRFS1).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srFullScaleFailed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Channel 1 pulse value. Over USB the reply carries a one-character unit index after the
		/// first ';' and the value after the last ','.
		/// </summary>
		public double GetChannel1PulseValue()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OP1PV?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get channel 1 pulse value...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofUnits = outputString.IndexOf(';');
                        int startofString = outputString.LastIndexOf(',') + 1;
                        double result = Convert.ToDouble(outputString.Substring(startofString, outputString.Length - startofString), System.Globalization.CultureInfo.InvariantCulture);

                        int unitIndex = Convert.ToInt16(outputString.Substring(startofUnits + 1, 1));

                        // Overwrites VolumeUnits with cubic metres. In Read this replaces the
                        // units GetVolumeUnits stored just before.
                        m_Properties.VolumeUnits = VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres);
                        // ConvertTo is called on the cubic metre unit with the reply's unit as
                        // target, so the parsed number is treated as cubic metres and converted
                        // into that unit.
                        return m_Properties.VolumeUnits.ConvertTo(result, VolumeUnit.GetUnit((VolumeUnit.Units)unitIndex));
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srCh1PulseFailed"));
                    }
                    throw new Exception(resMan.GetString("srCh1PulseFailed"));
                }
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetChannel1PulseValue(), "TX : Getting Channel 1 pulse value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH1PV).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srCh1PulseFailed"));
                }

                // A non-null return code does not stop the read. It is recorded in ErrorMessages
                // as two entries, and the value is still returned.
                if (objReturn.ReturnCode != null)
                {
                    errorMessages.Add(resMan.GetString("srCh1PulseFailed"));
                    errorMessages.Add(objReturn.ReturnCode.ToString());
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Channel 1 pulse duration. Over USB the number between the first ';' and the last ':' and
		/// the unit text inside the first brackets are joined with a space and looked up in
		/// PulseDuration.
		/// </summary>
		public Duration GetChannel1PulseTime()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OP1PT?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get channel 1 pulse time...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        string pulseTime = outputString.Substring(startofString, endofString - startofString);
                        // Splitting on '(' and ')' puts the bracketed text at index 1. A reply
                        // with neither bracket has no index 1; that throws and is rethrown as the
                        // localized failure.
                        string pulseUnit = outputString.Split('(', ')')[1];
                        Duration duration = PulseDuration.GetUnit(pulseTime + " " + pulseUnit);
                        // An unknown combination falls back to mSec_0_0625, the same value
                        // returned when the send fails.
                        if (duration == null)
                        {
                            duration = PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
                        }
                        return duration;
                    }
                    return PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srCh1TimeFailed"));
                    }
                    throw new Exception(resMan.GetString("srCh1TimeFailed"));
                }
            }
            else
            {
                PulseTimeEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetChannel1PulseTime(), "TX : Gettting Channel 1 Pulse Time."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH1PT).LastResponseEventArgs as PulseTimeEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srCh1TimeFailed"));
                }
                // IsReturnCode flags a reply that carried a return code. It is logged to
                // ErrorMessages, but the value is still returned.
                if (objReturn.IsReturnCode)
                {
                    errorMessages.Add(resMan.GetString("srCh1TimeFailed"));
                    errorMessages.Add(objReturn.ReturnCode.ToString());
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Channel 2 counterpart of GetChannel1PulseValue, with the same cubic metre side effect on
		/// VolumeUnits.
		/// </summary>
		public double GetChannel2PulseValue()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OP2PV?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get channe 2 pulse value..");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.LastIndexOf(',') + 1;
                        int startofUnitsNumber = outputString.IndexOf(';');

                        double result = Convert.ToDouble(outputString.Substring(startofString, outputString.Length - startofString), System.Globalization.CultureInfo.InvariantCulture);
                        int unitIndex = Convert.ToInt16(outputString.Substring(startofUnitsNumber + 1, 1));
                        m_Properties.VolumeUnits = VolumeUnit.GetUnit(VolumeUnit.Units.Cubic_Metres);
                        return m_Properties.VolumeUnits.ConvertTo(result, VolumeUnit.GetUnit((VolumeUnit.Units)unitIndex));
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srCh2PulseFailed"));
                    }
                    throw new Exception(resMan.GetString("srCh2PulseFailed"));
                }
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetChannel2PulseValue(), "TX : Getting Channel 2 pulse value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH2PV).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srCh2PulseFailed"));
                }
                if (objReturn.ReturnCode != null)
                {
                    errorMessages.Add(resMan.GetString("srCh2PulseFailed"));
                    errorMessages.Add(objReturn.ReturnCode.ToString());
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Channel 2 counterpart of GetChannel1PulseTime, with the same parsing and fallbacks.
		/// </summary>
		public Duration GetChannel2PulseTime()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OP2PT?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get pipe diamater...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        string pulseTime = outputString.Substring(startofString, endofString - startofString);
                        string pulseUnit = outputString.Split('(', ')')[1];
                        Duration duration = PulseDuration.GetUnit(pulseTime + " " + pulseUnit);
                        if (duration == null)
                        {
                            duration = PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
                        }
                        return duration;
                    }
                    return PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srCh2TimeFailed"));
                    }
                    throw new Exception(resMan.GetString("srCh2TimeFailed"));
                }
            }
            else
            {

                PulseTimeEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetChannel2PulseTime(), "TX : Gettting Channel 1 Pulse Time."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH2PT).LastResponseEventArgs as PulseTimeEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srCh2TimeFailed"));
                }
                if (objReturn.IsReturnCode)
                {
                    errorMessages.Add(resMan.GetString("srCh2TimeFailed"));
                    errorMessages.Add(objReturn.ReturnCode.ToString());
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Has no USB branch. Read calls it only for serial firmware below 3.40.
		/// </summary>
		public double GetTimeConstant()
		{
			DoubleEventArgs objReturn = null;
			if (SendCommand(m_Commands.GetMeasureFilterTimeConstant(),"TX : Getting the Measure Filter Time Constant."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MFTCV).LastResponseEventArgs as DoubleEventArgs;
			}
			else
			{
				throw new Exception(resMan.GetString("srTimeConstantFailed"));
			}
            return objReturn.Value;
        }

		/// <summary>
		/// Over USB the ACODE? query goes without the access prefix and the whole reply is parsed
		/// as an Int16. The serial path reads the MFSKT reply instead.
		/// </summary>
		public int GetSkipThreshold()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                if (M5.SendMcpCmd("ACODE?", ref outputString))
                {
                    return Convert.ToInt16(outputString);
                }
                else
                    return 0;
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetMeasureSkipThreshold(), "TX : Gettting Skip Threshold."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MFSKT).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srSkipthresholdFailed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Over USB the number between the first ';' and the last ':' is parsed with the invariant
		/// culture. A failed send gives 0.
		/// </summary>
		public double GetCutOffThreshold()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "MFCUT?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get cut off threshold...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        outputString = outputString.Substring(startofString, endofString - startofString);
                        return Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srCutOffThresholdFailed"));
                    }
                    throw new Exception(resMan.GetString("srCutOffThresholdFailed"));
                }
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetMeasureFilterCutOff(), "TX : Gettting Cut-Off Threshold."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MFCUT).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srCutOffThresholdFailed"));
                }
                return objReturn.Value;
            }
		}

		public bool GetEnergySaving()
		{
            if (isUsingUSBPort)
            {
                // USB links never report energy saving; false is returned without sending
                // anything.
                return false;
            }
            else
            {
                BoolEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetEnergySaving(), "TX : Gettting Energy Saving State."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSVE).LastResponseEventArgs as BoolEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srEnergySavingFailed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Has no USB branch.
		/// </summary>
		public int GetSampleTime()
		{
			IntEventArgs objReturn = null;
			if (SendCommand(m_Commands.GetEnergySavingSampleTime(), "TX : Gettting Sample Time."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSST).LastResponseEventArgs as IntEventArgs;
			}
			else
			{
				throw new Exception(resMan.GetString("srSampleTimeFailed"));
			}
			return objReturn.Value;
		}

		/// <summary>
		/// Output 1 function. Over USB, code 13 maps to Outputs.Function.SIGN, and any other number
		/// is cast to Outputs.Function. A failed send gives OFF.
		/// </summary>
		public Outputs GetOutput1()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OUT1F?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get output 1...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        outputString = outputString.Substring(startofString, endofString - startofString);
                        // The reverse of the mapping SetOutputFunction1 applies when it sends
                        // SIGN.
                        if (outputString == "13")
                        {
                            return new Outputs(Outputs.Function.SIGN);
                        }

                        return new Outputs((Outputs.Function)Convert.ToInt32(outputString));
                    }
                    return new Outputs(Outputs.Function.OFF);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srOutput1Failed"));
                    }
                    throw new Exception(resMan.GetString("srOutput1Failed"));
                }
            }
            else
            {
                OutputEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetOutputFunction1(), "TX : Gettting Output Function 1."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.OUT1F).LastResponseEventArgs as OutputEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srOutput1Failed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Output 2 counterpart of GetOutput1, with the same mapping of 13 to SIGN.
		/// </summary>
		public Outputs GetOutput2()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "OUT2F?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get output2...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        outputString = outputString.Substring(startofString, endofString - startofString);
                        if (outputString == "13")
                        {
                            return new Outputs(Outputs.Function.SIGN);
                        }

                        return new Outputs((Outputs.Function)Convert.ToInt32(outputString));
                    }
                    return new Outputs(Outputs.Function.OFF);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srOutput2Failed"));
                    }
                    throw new Exception(resMan.GetString("srOutput2Failed"));
                }
            }
            else
            {
                OutputEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetOutputFunction2(), "TX : Gettting Output Function 2."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.OUT2F).LastResponseEventArgs as OutputEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srOutput2Failed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Has no USB branch.
		/// </summary>
		public Languages GetLanguage()
		{
			LanguageEventArgs objReturn = null;
			if (SendCommand(m_Commands.GetLanguageSetup(), "TX : Gettting Language."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.LLANG).LastResponseEventArgs as LanguageEventArgs;
			}
			else
			{
				throw new Exception(resMan.GetString("srLanguageFailed"));
			}
            return objReturn.Value;
        }

		/// <summary>
		/// Insertion factor. Over USB everything after the first ';' is parsed as an
		/// invariant-culture double. A failed send gives 0.
		/// </summary>
		public double GetInsertionFactor()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "CFFKI?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get insertion factor...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        outputString = outputString.Substring(startofString, outputString.Length - startofString);
                        return Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srInsertionFactorFailed"));
                    }
                    throw new Exception(resMan.GetString("srInsertionFactorFailed"));
                }
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetInsertionFactor(), "TX : Gettting Insertion Factor."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CFFKI).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srInsertionFactorFailed"));
                }
                return objReturn.Value;
            }
		}

		/// <summary>
		/// Profiling factor, parsed the same way as GetInsertionFactor.
		/// </summary>
		public double GetProfilingFactor()
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "CFFKP?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get profiling factor...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        outputString = outputString.Substring(startofString, outputString.Length - startofString);
                        return Convert.ToDouble(outputString, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return 0;
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srProfilingFactorFailed"));
                    }
                    throw new Exception(resMan.GetString("srProfilingFactorFailed"));
                }
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetProfilingFactor(), "TX : Gettting Profiling Factor."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CFFKP).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srProfilingFactorFailed"));
                }
                return objReturn.Value;
            }
		}

        /// <summary>
        /// Has no USB branch. It sends the command built by GetImperialUnits and returns the RSVDM
        /// reply, which ApplyScratchPad unpacks.
        /// </summary>
        public ScratchPadEventArgs GetScratchPad()
        {
            ScratchPadEventArgs objReturn = null;
            if (SendCommand(m_Commands.GetImperialUnits(), "TX : Getting the Imperial Units."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.RSVDM).LastResponseEventArgs as ScratchPadEventArgs;
            }
            else
            {
                throw new Exception(resMan.GetString("srImperialUnitsFailed"));
            }
            return objReturn;
        }

        /// <summary>
        /// Over USB the integer between the first ';' and the last ':' is cast to
        /// MeasureProfile.Characteristic. A failed send gives Smart.
        /// </summary>
        public MeasureProfile GetMeasureProfile()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = string.Format("{0};{1}", m_Commands.GetAccessFour().Command, "MPROF?");
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine("Get measure profile...");
                    sw.WriteLine(strCommand);
                }
                try
                {
                    if (M5.SendMcpCmd(strCommand, ref outputString))
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine("Returned: " + outputString);
                        }
                        int startofString = outputString.IndexOf(';') + 1;
                        int endofString = outputString.LastIndexOf(':');
                        outputString = outputString.Substring(startofString, endofString - startofString);
                        return new MeasureProfile((MeasureProfile.Characteristic)Convert.ToInt32(outputString));
                    }
                    return new MeasureProfile(MeasureProfile.Characteristic.Smart);
                }
                catch
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(resMan.GetString("srMeasureProfileFailed"));
                    }
                    throw new Exception(resMan.GetString("srMeasureProfileFailed"));
                }
            }
            else
            {
                MeasureProfileEventArgs objReturn = null;
                if (SendCommand(m_Commands.GetMeasureProfile(), "TX : Getting the Measure Profile."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MPROF).LastResponseEventArgs as MeasureProfileEventArgs;
                }
                else
                {
                    throw new Exception(resMan.GetString("srMeasureProfileFailed"));
                }
                return objReturn.Value;
            }
        }

		/// <summary>
		/// The USB setters here share one pattern: send the prefixed assignment, take the text
		/// after the last ':', and return OK only if it equals "OK" exactly. Anything else,
		/// including a failed send, gives CMD_ERR. Serial setters return UNKNOWN when the send
		/// fails, and otherwise the return code of the parsed reply.
		/// </summary>
		public ReturnCodes SetPipeDiameter(int intValue)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";PDIMV=" + intValue.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    // Trim removes trailing spaces or a line break, so a reply ending in OK still
                    // compares equal.
                    outputString = outputString.Trim();
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    // Example: a reply "x:OK" gives "OK" and so OK, while "x:ERR" gives CMD_ERR.
                    // The comparison is case-sensitive.
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetPipeDiameterValue(intValue), "RX : Setting the Pipe Diameter Value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.PDIMV).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                // As with the getters, a stored reply of another type leaves objReturn null and
                // this line throws.
                return objReturn.ReturnCode;
            }
		}

        /// <summary>
        /// Over USB the dynamic KP flag is sent as 1 or 0. Serial links send nothing and always get
        /// OK.
        /// </summary>
        public ReturnCodes SetSensorInsertionDynamicKP(bool on)
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                int i = on ? 1 : 0;
                string strCommand = m_Commands.GetAccessFour().Command + ";SIDKP=" + i.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Trim();
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.OK);
            }
        }
		/// <summary>
		/// Over USB the enum's integer value is sent; serial builds the command through m_Commands.
		/// </summary>
		public ReturnCodes SetSensorInsertionPosition(SensorInsertion.Position ePosition)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                int num = (int)ePosition;
                string strCommand = m_Commands.GetAccessFour().Command + ";SIPOS=" + num.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Trim();
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetSensorInsertionPosition(ePosition), "RX : Setting the Sensor Insertion Position."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SIPOS).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		public ReturnCodes SetEmptyPipeDetection(bool blnEnable)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                // Convert.ToInt16 turns the flag into 1 or 0 for the USB command.
                int num = Convert.ToInt16(blnEnable);
                string strCommand = m_Commands.GetAccessFour().Command + ";EPDEN=" + num.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Trim();
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                BoolEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetEmptyPipeDetection(blnEnable), "RX : Setting Empty Pipe Detection."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.EPDEN).LastResponseEventArgs as BoolEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Has no USB branch; returns the return code of the EPDCC reply.
		/// </summary>
		public ReturnCodes SetEmptyPipeCalibration()
		{
			BoolEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetEmptyPipeCalibration(), "RX : Setting Empty Pipe Detection Calibration."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.EPDCC).LastResponseEventArgs as BoolEventArgs;
			}
			else
			{
				return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
			return objReturn.ReturnCode;
		}

        /// <summary>
        /// Has no USB branch; returns the return code of the SZPCC reply.
        /// </summary>
        public ReturnCodes SetAutoZeroCalibration()
        {
            BoolEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetAutoZeroCalibration(), "RX : Setting AutoZero Calibration."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SZPCC).LastResponseEventArgs as BoolEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

        /// <summary>
        /// Has no USB branch; returns the return code of the SZPCR reply.
        /// </summary>
        public ReturnCodes SetAutoZeroReset()
        {
            BoolEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetAutoZeroReset(), "RX : Setting Empty Pipe Detection Calibration."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.SZPCR).LastResponseEventArgs as BoolEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

        /// <summary>
        /// Has no USB branch and takes no argument; the builder supplies the whole command.
        /// </summary>
        public ReturnCodes SetFlowUnitType()
        {
            IntEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetFlowUnitsType(), "RX : Setting the Flow Units Type."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRMUT).LastResponseEventArgs as IntEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

        /// <summary>
        /// Has no USB branch and takes no argument; the builder supplies the whole command.
        /// </summary>
        public ReturnCodes SetVolumeUnitType()
        {
            IntEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetVolumeUnitsType(), "RX : Setting the Volume Units Type."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTMUT).LastResponseEventArgs as IntEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

		/// <summary>
		/// Writes Full Scale 1. Over USB the thread culture is switched to invariant while the
		/// command is formatted, so the value uses '.', for example 141.37 rather than 141,37. The
		/// original culture is put back on both return paths.
		/// </summary>
		public ReturnCodes SetFlowRateFullScale1(double dblValue)
		{

            if (isUsingUSBPort)
            {
			    System.Globalization.CultureInfo original = System.Globalization.CultureInfo.CurrentCulture;
			    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			    // String.Format reads the thread culture set just above.
			    string strCommand = String.Format(m_Commands.GetAccessFour().Command + ";FRFS1={0}", dblValue);
			    string outputString = "";
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = original;
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = original;
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetFlowRateFullScale1(dblValue), "RX : Setting the Flow Rate Full Scale 1."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRFS1).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Over USB nothing is sent and OK is returned.
		/// </summary>
		public ReturnCodes SetVolumeUnits(Unit volume)
		{
            if (isUsingUSBPort)
            {
                return new ReturnCodes(ReturnCodes.Codes.OK);
            }
            else
            {
                VolumeUnitsEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetVolumeUnits(volume), "RX : Setting the Volume Units."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTMUV).LastResponseEventArgs as VolumeUnitsEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Over USB the unit's Index is sent as the FRMUT value; serial sends the unit through the
		/// builder and reads the FRMUV reply.
		/// </summary>
		public ReturnCodes SetFlowUnits(Unit flow)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";FRMUT=" + flow.Index;
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                FlowUnitsEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetFlowUnits(flow), "RX : Setting the Flow Units."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.FRMUV).LastResponseEventArgs as FlowUnitsEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

        /// <summary>
        /// Has no USB branch.
        /// </summary>
        public ReturnCodes SetVolumeDecimalPlaces(int intDP)
        {
            IntEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetVolumeUnitsDP(intDP), "RX : Setting the Volume Units Decimal Places."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTDPP).LastResponseEventArgs as IntEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

		/// <summary>
		/// Over USB, duration.Value is appended with its default string conversion.
		/// </summary>
		public ReturnCodes SetChannel1PulseTime(Duration duration)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";OP1PT=" + duration.Value;
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                PulseTimeEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetChannel1PulseTime(duration), "RX : Setting Channel 1 pulse duration."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH1PT).LastResponseEventArgs as PulseTimeEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Channel 2 counterpart of SetChannel1PulseTime.
		/// </summary>
		public ReturnCodes SetChannel2PulseTime(Duration duration)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";OP2PT=" + duration.Value;
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                PulseTimeEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetChannel2PulseTime(duration), "RX : Setting Channel 2 pulse duration."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH2PT).LastResponseEventArgs as PulseTimeEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Over USB the value follows a fixed leading "2," field and is formatted under the
		/// invariant culture, as in SetFlowRateFullScale1.
		/// </summary>
		public ReturnCodes SetChannel1PulseValue(double dblValue)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                System.Globalization.CultureInfo original = System.Globalization.CultureInfo.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                // Placed after the culture switch so the decimal separator is '.'.
                string strCommand = String.Format(m_Commands.GetAccessFour().Command + ";OP1PV=2,{0}", dblValue);
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = original;
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = original;
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetChannel1PulseValue(dblValue), "RX : Setting the Channel 1 pulse value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH1PV).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Channel 2 counterpart of SetChannel1PulseValue.
		/// </summary>
		public ReturnCodes SetChannel2PulseValue(double dblValue)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                System.Globalization.CultureInfo original = System.Globalization.CultureInfo.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                string strCommand = String.Format(m_Commands.GetAccessFour().Command + ";OP2PV=2,{0}", dblValue);
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = original;
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = original;
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetChannel2PulseValue(dblValue), "RX : Setting the Channel 2 pulse value."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CH2PV).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Has no USB branch. It stores the text built by SetScratchPad() and returns the RSVDM
		/// reply code.
		/// </summary>
		public ReturnCodes SetScratchPad(string sScratchPad)
		{
         	ScratchPadEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetScratchPadString(sScratchPad), "RX : Setting the Imperial Units."))
			{
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.RSVDM).LastResponseEventArgs as ScratchPadEventArgs;
			}
			else
			{
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
		    return objReturn.ReturnCode;
		}

		/// <summary>
		/// Has no USB branch; Program uses it only for serial firmware below 3.40.
		/// </summary>
		public ReturnCodes SetTimeConstant(double dblValue)
		{
			DoubleEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetMeasureFilterTimeConstant(dblValue), "RX : Setting Time Constant."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MFTCV).LastResponseEventArgs as DoubleEventArgs;
			}
			else
			{
				return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
		    return objReturn.ReturnCode;
		}

		/// <summary>
		/// Over USB the value is formatted under the invariant culture, and the thread culture is
		/// restored on both return paths.
		/// </summary>
		public ReturnCodes SetCutOffThreshold(double dblValue)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                System.Globalization.CultureInfo original = System.Globalization.CultureInfo.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                string strCommand = String.Format(m_Commands.GetAccessFour().Command + ";MFCUT={0}", dblValue);
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = original;
                    int startofString = outputString.LastIndexOf(':') + 1;

                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = original;
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetMeasureFilterCutOff(dblValue), "RX : Setting Cut-off threshold."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MFCUT).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Over USB, ACODE= is sent without the access prefix, and the text after the first ':' is
		/// compared rather than the last. Serial sends the skip threshold command and reads the
		/// ACODE reply slot.
		/// </summary>
		public ReturnCodes SetSkipThreshold(int intValue)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = "ACODE=" + intValue.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.IndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetMeasureSkipThreshold(intValue), "RX : Setting Skip threshold."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ACODE).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Has no USB branch; Program calls it only on serial links.
		/// </summary>
		public ReturnCodes SetEnergySaving(bool blnEnable)
		{
			BoolEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetEnergySaving(blnEnable), "RX : Setting Energy Saving State."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSVE).LastResponseEventArgs as BoolEventArgs;
			}
			else
			{
				return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
		    return objReturn.ReturnCode;
		}

		/// <summary>
		/// Has no USB branch.
		/// </summary>
		public ReturnCodes SetSampleTime(int intValue)
		{
			IntEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetEnergySavingSampleTime(intValue), "RX : Setting Sample Time."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSST).LastResponseEventArgs as IntEventArgs;
			}
			else
			{
				return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
		    return objReturn.ReturnCode;
		}

        /// <summary>
        /// Has no USB branch.
        /// </summary>
        public ReturnCodes SetEnergySavingSampleNumber(int intValue)
        {
            IntEventArgs objReturn = null;
            if (SendCommand(m_Commands.SetEnergySavingSampleNumber(intValue), "RX : Setting Sample Number."))
            {
                objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.ENSSN).LastResponseEventArgs as IntEventArgs;
            }
            else
            {
                return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
            }
            return objReturn.ReturnCode;
        }

        /// <summary>
        /// Over USB the profile's Characteristic is sent as its integer value.
        /// </summary>
        public ReturnCodes SetMeasureProfile(MeasureProfile measureProfile)
        {
            if (isUsingUSBPort)
            {
                int num = (int)measureProfile.Value;
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";MPROF=" + num.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                MeasureProfileEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetMeasureProfile(measureProfile), "RX : Setting Measure Profile."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.MPROF).LastResponseEventArgs as MeasureProfileEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }

		/// <summary>
		/// Over USB, SIGN is sent as 13, the inverse of the mapping in GetOutput1; other functions
		/// go as their enum integer.
		/// </summary>
		public ReturnCodes SetOutputFunction1(Outputs output)
		{
            if (isUsingUSBPort)
            {
                int num = (int)output.Funct;
                if (output.Funct == Outputs.Function.SIGN)
                {
                    num = 13;
                }
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";OUT1F=" + num.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                OutputEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetOutputFunction1(output), "RX : Setting Output function 1."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.OUT1F).LastResponseEventArgs as OutputEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Output 2 counterpart of SetOutputFunction1, with the same SIGN mapping.
		/// </summary>
		public ReturnCodes SetOutputFunction2(Outputs output)
		{
            if (isUsingUSBPort)
            {
                int num = (int)output.Funct;
                if (output.Funct == Outputs.Function.SIGN)
                {
                    num = 13;
                }
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";OUT2F=" + num.ToString();
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                OutputEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetOutputFunction2(output), "RX : Setting Output function 2."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.OUT2F).LastResponseEventArgs as OutputEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

        /// <summary>
        /// Has no USB branch.
        /// </summary>
        public ReturnCodes SetLanguage(Languages language)
		{
			LanguageEventArgs objReturn = null;
			if (SendCommand(m_Commands.SetLanguage(language), "RX : Setting Language."))
			{
				objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.LLANG).LastResponseEventArgs as LanguageEventArgs;
			}
			else
			{
				return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
			}
		    return objReturn.ReturnCode;
		}

        /// <summary>
        /// Resets the total positive totaliser; the USB command carries no value, only the command
        /// name after the access prefix.
        /// </summary>
        public ReturnCodes SetTotalPosReset()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";VTTPR";
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetTotalPosFlowReset(), "RX : Setting Total Pos Reset."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTTPR).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }
        /// <summary>
        /// Resets the partial positive totaliser in the same way.
        /// </summary>
        public ReturnCodes SetPartialPosReset()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";VTPPR";
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetPartialPosFlowReset(), "RX : Setting Partial Pos Reset."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTPPR).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }

        /// <summary>
        /// Resets the total negative totaliser in the same way.
        /// </summary>
        public ReturnCodes SetTotalNegReset()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";VTTNR";
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetTotalNegFlowReset(), "RX : Setting Total Neg Reset."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTTNR).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }

        /// <summary>
        /// Resets the partial negative totaliser in the same way.
        /// </summary>
        public ReturnCodes SetPartialNegReset()
        {
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";VTPNR";
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                IntEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetPartialNegFlowReset(), "RX : Setting Parial Neg Reset."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.VTPNR).LastResponseEventArgs as IntEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }

		/// <summary>
		/// The factor is formatted with the invariant culture directly, without switching the
		/// thread culture.
		/// </summary>
		public ReturnCodes SetInsertionFactor(double dblFactor)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";CFFKI=" + dblFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetInsertionFactor(dblFactor), "RX : Setting Insertion Factor."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CFFKI).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
		}

		/// <summary>
		/// Profiling factor counterpart of SetInsertionFactor.
		/// </summary>
		public ReturnCodes SetProfilingFactor(double dblFactor)
		{
            if (isUsingUSBPort)
            {
                string outputString = "";
                string strCommand = m_Commands.GetAccessFour().Command + ";CFFKP=" + dblFactor.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (M5.SendMcpCmd(strCommand, ref outputString))
                {
                    int startofString = outputString.LastIndexOf(':') + 1;
                    outputString = outputString.Substring(startofString, outputString.Length - startofString);
                    if (outputString == "OK")
                    {
                        return new ReturnCodes(ReturnCodes.Codes.OK);
                    }
                    return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
                }
                return new ReturnCodes(ReturnCodes.Codes.CMD_ERR);
            }
            else
            {
                DoubleEventArgs objReturn = null;
                if (SendCommand(m_Commands.SetProfilingFactor(dblFactor), "RX : Setting Profiling Factor."))
                {
                    objReturn = GetPrimeProbe2Response(PrimeProbe2Commands.Commands.CFFKP).LastResponseEventArgs as DoubleEventArgs;
                }
                else
                {
                    return new ReturnCodes(ReturnCodes.Codes.UNKNOWN);
                }
                return objReturn.ReturnCode;
            }
        }

		/// <summary>
		/// Flow in litres per second through a full circular pipe, with the diameter divided by
		/// 1000 to get metres and the velocity taken in metres per second.
		/// </summary>
		public double CalculateFlow(double a_dblPipeDiameter, double a_dblVelocity)
		{
			// Radius squared in square metres: a diameter of 100 becomes 0.1 m, a radius of 0.05
			// m, and 0.0025 m².
			double square_metres = System.Math.Pow(a_dblPipeDiameter / 1000 / 2.0, 2.0);

            // π r² v: with 0.0025 m² and 5 m/s this is about 0.03927 m³/s.
            double cubic_metres_second = System.Math.PI * square_metres * a_dblVelocity;

			// Multiplying by 1000 gives litres, about 39.27 L/s. Callers that want m³/s, such as
			// Program and CalculateFcal, divide by 1000 again.
			double litres_second = cubic_metres_second * 1000;

			return litres_second;
		}

		/// <summary>
		/// Inverse of CalculateFlow: flow in litres per second over the pipe area gives velocity in
		/// metres per second. For example, 39.27 L/s in a pipe of 100 gives about 5 m/s.
		/// </summary>
		public double CalculateVelocity(double a_dblPipeDiameter, double a_dblFlow)
		{
			double square_metres = System.Math.Pow(a_dblPipeDiameter / 1000.0 / 2.0, 2.0);

			return (a_dblFlow/ (System.Math.PI * square_metres * 1000));
		}

		/// <summary>
		/// Picks a decade factor by comparing the flow with the logger value V. Below V gives 1,
		/// below 10V gives 10, below 100V gives 100, and up to and including 1000V gives 1000. For
		/// example, V = 2 and a flow of 15 give 10.
		/// </summary>
		public double CalculateFcal(double a_dblMaxFlow, LoggerInfo a_Logger)
		{
			long Fcal = 1;

			if (a_dblMaxFlow < a_Logger.Value)
			{
			    return Fcal;
			}
			else if (a_dblMaxFlow < a_Logger.Value * 10)
			{
			    return Fcal * 10;
			}
			else if (a_dblMaxFlow < a_Logger.Value * 100)
			{
			    return Fcal * 100;
			}
			else if (a_dblMaxFlow <= a_Logger.Value * 1000)
			{
			    return Fcal * 1000;
			}
		    // Flows above 1000V fall through to 1, and so does a NaN flow, since every comparison
		    // with NaN is false.
		    return Fcal;
		}

        /// <summary>
        /// Converts a velocity in feet per second to metres per second and expresses it as a
        /// percentage of 5 m/s. For example, 1 ft/s is 0.3048 m/s, giving 6.096.
        /// </summary>
        public double CalculateCutOffThreshold(double dValue)
        {
            dValue = DataUnitsType.ConvertUnits(dValue, DataUnitsEnum.FeetPerSecond, DataUnitsEnum.MetresPerSecond);
            return (dValue / 5.0) * 100;
        }

        /// <summary>
        /// Inverse of CalculateCutOffThreshold: 6.096 percent of 5 m/s is 0.3048 m/s, returned as 1
        /// ft/s.
        /// </summary>
        public double UnCalculateCutOffThreshold(double dValue)
        {
            dValue = (5.0 * dValue) / 100;
            return DataUnitsType.ConvertUnits(dValue, DataUnitsEnum.MetresPerSecond, DataUnitsEnum.FeetPerSecond);
        }

		/// <summary>
		/// Works out the maximum flow in m³/s either from pipe diameter and velocity or from the
		/// full-scale value. If the decade scale for that flow differs from the channel 1
		/// pulse value, MaximumOutputFrequency is reset to logger type 0.
		/// </summary>
		public void CalculateFcal(bool VelocityChecked)
		{
			double dblMaxFlow = 0;

			// With velocity enabled, the maximum flow comes from pipe diameter and velocity.
			// Otherwise the full scale value is converted from the configured flow units into
			// m³/s.
			if (VelocityChecked)
			{
				dblMaxFlow = CalculateFlow(Properties.PipeDiameter, Properties.Velocity) / 1000;
			}
			else
			{
                dblMaxFlow = Properties.FlowUnits.ConvertTo(Properties.FullScale, FlowUnit.GetUnit(FlowUnit.Units.CubicMetresPerSecond));
			}

            // Example: a flow of 0.0393 m³/s with a logger value of 0.01 gives factor 10, since it
            // is not below 0.01 but is below 0.1. The comparison is exact double equality, so a
            // Channel1Pulses of 10.0000001 also counts as a mismatch.
            if (CalculateFcal(dblMaxFlow, Properties.MaximumOutputFrequency.CurrentLogger) != Properties.Channel1Pulses)
                Properties.MaximumOutputFrequency = new LoggerType(0);
       	}

        /// <summary>
        /// Reads the reply to the last serial command. The first reading whose type matches the
        /// command's expected reply is cached, and the next non-empty reading is appended after a
        /// space and returned. On any comms type other than RS232 nothing is read and the empty
        /// text is returned.
        /// </summary>
        private byte[] GetNextLoggerResponse(TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize)
        {
            // FindResponse maps the remembered command text to the reply type that belongs to it.
            PrimeProbe2Commands.Commands eExpectedResponse = m_Commands.FindResponse(m_strLastCommandSent);
            string strResponse = "";
            string strCachedResponse = "";
            bool blnCachedResponse = false;

            if (CommsType == CommsType.RS232)
            {
                do
                {
                    if (a_blnKnownResponseSize)
                    {
                        strResponse = SerialPort.ReadString();
                    }
                    else
                    {
                        strResponse = SerialPort.ReadString(800, false);
                    }

                    if (!blnCachedResponse)
                    {
                        //
                        // Check to see if we got the response we expected
                        //
                        blnCachedResponse = (eExpectedResponse == m_Commands.FindResponse(strResponse));

                        if (blnCachedResponse)
                        {
                            //
                            // Response received but not handled --> cache now
                            //
                            strCachedResponse = strResponse;
                            // Clearing strResponse keeps the loop going, since an empty reading
                            // never ends it.
                            strResponse = "";
                        }
                    }
                    else if (strResponse != "")
                    {
                        //
                        // Response cached and more data received so append
                        //
                        strResponse = strCachedResponse + " " + strResponse;
                        // Leaves the loop at once. Otherwise the loop ends only when a non-empty
                        // reading is held after the timeout flag is reached; empty readings keep
                        // it running whatever the timeout.
                        break;
                    }
                } while ((strResponse == "") || !objTimeoutFlag.TimeoutReached);
            }

            // WakeUp checks the length of what comes back here to decide whether the device
            // answered.
            return StringToArray(strResponse);
        }

        /// <summary>
        /// Looks up the reply slot for the command in the m_objResponses table. Callers read
        /// LastResponseEventArgs from it after a successful send.
        /// </summary>
        protected LoggerResponse GetPrimeProbe2Response(PrimeProbe2Commands.Commands eFlag)
        {
            return m_objResponses[eFlag];
        }

		#region ILogger Members
		/// <summary>
		/// Description and family name come from the static strings declared at the top of the
		/// class.
		/// </summary>
		public string LoggerDescription
		{
			get
			{
				return LOGGER_DESC;
			}
		}

		public string LoggerFamilyName
		{
			get
			{
				return LOGGER_NAME;
			}
		}

		/// <summary>
		/// Returns the family name, not a text tied to any particular site.
		/// </summary>
		public string SiteDesc
		{
			get
			{
				return LOGGER_NAME;
			}
		}

		/// <summary>
		/// Table of the serial replies this logger parses. Each entry holds the command name as
		/// bytes, a command flag, a description and the event args type for the parsed reply. Every
		/// Commands value this class passes to GetPrimeProbe2Response appears in this list.
		/// </summary>
		public LoggerResponse[] LoggerResponses
		{
			get
			{
                // A new array is built on every access of the property.
                return new LoggerResponse[] 
				{
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.MODSV.ToString()), LoggerCommandFlags.CommandFlag04, "Model and Version Number", typeof(MODSVEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.PDIMV.ToString()), LoggerCommandFlags.CommandFlag08, "Pipe Diameter Value", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.SIPOS.ToString()), LoggerCommandFlags.CommandFlag16, "Sensor Insertion Position", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.EPDEN.ToString()), LoggerCommandFlags.CommandFlag1024, "Empty Pipe Detection", typeof(BoolEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.EPDCC.ToString()), LoggerCommandFlags.CommandFlag2048, "Empty Pipe Calibration", typeof(BoolEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.SZPCC.ToString()), LoggerCommandFlags.CommandFlag4096, "AutoZero Calibration", typeof(BoolEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.SZPCR.ToString()), LoggerCommandFlags.CommandFlag8192, "AutoZero Reset", typeof(BoolEventArgs)),
          new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.FRFS1.ToString()), LoggerCommandFlags.CommandFlag32, "Flow Rate Full Scale 1", typeof(DoubleEventArgs)),
          new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CH1PV.ToString()), LoggerCommandFlags.CommandFlag64, "Channel 1 Pulse Value", typeof(DoubleEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CH2PV.ToString()), LoggerCommandFlags.CommandFlag128, "Channel 2 Pulse Value", typeof(DoubleEventArgs)),
          new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTDPP.ToString()), LoggerCommandFlags.CommandFlag67108864, "Volume Total Decimal Places", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTMUV.ToString()), LoggerCommandFlags.CommandFlag134217728, "Volume Total Units", typeof(VolumeUnitsEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CH1PT.ToString()), LoggerCommandFlags.CommandFlag16384, "Channel 1 pulse time", typeof(PulseTimeEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CH2PT.ToString()), LoggerCommandFlags.CommandFlag32768, "Channel 2 pulse time", typeof(PulseTimeEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.MFTCV.ToString()), LoggerCommandFlags.CommandFlag65536, "Measure Filter Time Constant", typeof(DoubleEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.MFSKT.ToString()), LoggerCommandFlags.CommandFlag536870912, "Measure Filter SKip Threshold", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.ACODE.ToString()), LoggerCommandFlags.CommandFlag137438953472, "Access Code", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.MFCUT.ToString()), LoggerCommandFlags.CommandFlag131072, "Measure Filter Cut-off Threshold", typeof(DoubleEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.ENSST.ToString()), LoggerCommandFlags.CommandFlag262144, "Energy Saving Sample Time", typeof(IntEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.OUT1F.ToString()), LoggerCommandFlags.CommandFlag524288, "Output Function 1", typeof(OutputEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.OUT2F.ToString()), LoggerCommandFlags.CommandFlag1048576, "Output Function 2", typeof(OutputEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.LLANG.ToString()), LoggerCommandFlags.CommandFlag2097152, "Language Setup", typeof(LanguageEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTTPR.ToString()), LoggerCommandFlags.CommandFlag4194304, "Total Pos Reset", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTPPR.ToString()), LoggerCommandFlags.CommandFlag8388608, "Partial Pos Reset", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTTNR.ToString()), LoggerCommandFlags.CommandFlag16777216, "Total Neg Reset", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTPNR.ToString()), LoggerCommandFlags.CommandFlag33554432, "Partial Neg Reset", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.FRMUV.ToString()), LoggerCommandFlags.CommandFlag512, "Flow rate measurement units", typeof(FlowUnitsEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.FRMUT.ToString()), LoggerCommandFlags.CommandFlag256, "Flow rate measurement units type", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTMUT.ToString()), LoggerCommandFlags.CommandFlag268435456, "Volume measurement units type", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.FRVTU.ToString()), LoggerCommandFlags.CommandFlag1073741824,"Flow Rate Value Technical units", typeof(FlowRateEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.ENSVE.ToString()), LoggerCommandFlags.CommandFlag2147483648, "Energy Saving Enable", typeof(BoolEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTTPV.ToString()), LoggerCommandFlags.CommandFlag4294967296, "Volume Totaliser", typeof(FlowRateEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTPPV.ToString()), LoggerCommandFlags.CommandFlag8589934592, "Partial Volume Totaliser", typeof(FlowRateEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTTNV.ToString()), LoggerCommandFlags.CommandFlag17179869184, "Negative Volume Totaliser", typeof(FlowRateEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.VTPNV.ToString()), LoggerCommandFlags.CommandFlag34359738368, "Partial Negative Volume Totaliser", typeof(FlowRateEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.ALARM.ToString()), LoggerCommandFlags.CommandFlag68719476736, "Alarm Status", typeof(AlarmEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.SRNUM.ToString()), LoggerCommandFlags.CommandFlag274877906944, "Serial Number", typeof(SRNUMEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CFFKP.ToString()), LoggerCommandFlags.CommandFlag549755813888, "Profiling Factor", typeof(DoubleEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.CFFKI.ToString()), LoggerCommandFlags.CommandFlag1099511627776, "Insertion Factor", typeof(DoubleEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.SMODL.ToString()), LoggerCommandFlags.CommandFlag2199023255552, "Sensor Model", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.ENSSN.ToString()), LoggerCommandFlags.CommandFlag4398046511104, "Energy Saving Sample Number", typeof(IntEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.BATTS.ToString()), LoggerCommandFlags.CommandFlag8796093022208, "Battery Status", typeof(BatteryStatusEventArgs)),
                    new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.RSVDM.ToString()), LoggerCommandFlags.CommandFlag35184372088832, "ScratchPad", typeof(ScratchPadEventArgs)),
					new LoggerResponse(StringToArray(PrimeProbe2Commands.Commands.MPROF.ToString()), LoggerCommandFlags.CommandFlag17592186044416, "Measure Profile", typeof(MeasureProfileEventArgs))
				};
			}
		}

		/// <summary>
		/// Returns the builder the constructor created; the guard creates one only if m_Commands is
		/// null at this point.
		/// </summary>
		public LoggerCommandBuilder CreateCommandBuilder()
		{
			if (m_Commands == null)
			{
				m_Commands = new PrimeProbe2Commands(this);
			}
			return m_Commands;
		}

		/// <summary>
		/// Tries the MODSV query as the wake-up text first. The || means the fixed fallback string
		/// is sent only if that gets no answer.
		/// </summary>
		public bool SendLoggerWakeUp()
		{
            string strWakeUp = m_Commands.GetModelAndSoftwareVersion();

            return (WakeUp(strWakeUp) || WakeUp("aaaaaaaaaaaaaaaaaaa\r\n"));
		}

        /// <summary>
        /// Makes up to three attempts, stopping at the first one that draws any reply.
        /// m_strLastCommandSent is swapped to the wake-up text so GetNextLoggerResponse looks for
        /// the matching reply.
        /// </summary>
        private bool WakeUp(string strWakeUp)
        {
            bool blnReturn = false;

            String strLastCommandSent = m_strLastCommandSent;

            // iRetries-- > 0 runs the body three times, for the values 3, 2 and 1.
            int iRetries = 3;

            while (iRetries-- > 0)
            {
                try
                {
                    // A fresh timeout flag for each attempt, scaled from the serial port's
                    // TimeoutPeriod.
                    TimeoutFlag objTimeoutFlag = new TimeoutFlag(SerialPort.TimeoutPeriod * 100);
                   
                    // A lone CR LF goes first. After 100 ms the port is flushed, so any reply to
                    // it is dropped before the real wake-up text is sent.
                    blnReturn = SerialPort.SendString("\r\n");

                    System.Threading.Thread.Sleep(100);

                    SerialPort.FlushPort();

                    blnReturn = SerialPort.SendString(strWakeUp);

                    m_strLastCommandSent = strWakeUp;

                    if (blnReturn)
                    {
                        // Gives the device 500 ms before the reply is read.
                        System.Threading.Thread.Sleep(500);

                        // Any bytes at all count as an answer. The port is flushed before leaving,
                        // so leftovers do not reach the next command.
                        if (((ILoggerComms)this).GetNextResponse(objTimeoutFlag).Length > 0)
                        {
                            blnReturn = true;

                            SerialPort.FlushPort();

                            break;
                        }
                        else
                        {
                            blnReturn = false;

                            SerialPort.FlushPort();
                        }
                    }
                }
                catch (SCTimeoutException)
                {
                    // A timeout counts as a failed attempt, and the loop moves on to the next one.
                    blnReturn = false;
                }
            }

            // Restored after the loop, so later replies are matched against the command sent
            // before the wake-up.
            m_strLastCommandSent = strLastCommandSent;

            return blnReturn;
        }

		/// <summary>
		/// Never classes a reply as a command response.
		/// </summary>
		public bool IsCommandResponse(byte[] arResponse)
		{
			return false;
		}

		/// <summary>
		/// Leaves the buffer untouched and reports that nothing was removed.
		/// </summary>
		public bool RemoveSendCommand(ref byte[] arResponse)
		{
			return false;
		}

        /// <summary>
        /// Reads with a known reply size; WakeUp reaches this through its ILoggerComms cast.
        /// </summary>
        public byte[] GetNextResponse(TimeoutFlag objTimeoutFlag)
        {
            return GetNextLoggerResponse(objTimeoutFlag, true);
        }

        /// <summary>
        /// Explicit ILoggerComms form that lets the caller choose whether the reply size is known.
        /// The ref timeout flag is passed on and never replaced.
        /// </summary>
        byte[] ILoggerComms.GetNextResponse(ref TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize)
        {
            return GetNextLoggerResponse(objTimeoutFlag, a_blnKnownResponseSize);
        }

		#endregion
	}
}
