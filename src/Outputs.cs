using System;

namespace Valmebex.Logger.PrimeProbe2
{
    /// <summary>
    /// Outputs class for outputs1,2
    /// </summary>
    public class Outputs
    {
        /// <summary>
        /// Outputs Possibilities
        /// </summary>
        public enum Function
        {
            /// <summary>
            /// The numbers are kept explicit and set on purpose. They are the function codes the
            /// outputs use, and EqualTo compares these values.
            /// </summary>
            OFF			    = 0,
            SIGN		    = 1,
            RANGE		    = 2,
            MAX_AL_FWD		= 3,    //!< forward only
            MAX_AL_REV		= 4,    //!< reverse only
            MAX_AL		    = 5,    //!< bidirectional
            MIN_AL_FWD		= 6,    //!< forward only
            MIN_AL_REV		= 7,    //!< reverse only
            MIN_AL		    = 8,    //!< bidirectional
            MAX_MIN		    = 9,
            EMPTY_PIPE		= 10,
            OVERFLOW		= 11,
            HW_ALARM		= 12,
            EXT_COMM        = 13,
            PULSE_FWD		= 14,   //!< forward only
            PULSE_REV		= 15,   //!< reverse only
            PULSE		    = 16    //!< bidirectional
        }

        private Function m_eFunction;
        /// <summary>
        /// Gets the function associated with this output
        /// </summary>
        public Function Funct { get { return m_eFunction; } }

        /// <summary>
        /// Gets the description associated with this output
        /// </summary>
        public String Description { get { return ToString(); } }

        private static System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Gets or sets the isPP3 flag - if this output came from PrimeProbe V3.40+ Hardware.
        /// </summary>
        public bool ISPP3 { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eFunction"> Function</param>
        public Outputs(Function eFunction)
        {
            m_eFunction = eFunction;
        }

        /// <summary>
        /// Converts the enumerated Function to a string
        /// </summary>
        /// <returns> Function as string</returns>
        override public String ToString()
        {
            String strResult = "";

            switch (m_eFunction)
            {
                case Function.OFF:
                    strResult = resources.GetString("srOFF");               //!< no output
                    break;
                case Function.EXT_COMM:
                    strResult = resources.GetString("srExtComm");           //!< External Comms
                    break;
                case Function.HW_ALARM:
                    strResult = resources.GetString("srHWAlarm");           //!< Hardware Alarm
                    break;
                case Function.PULSE:
                    // The srPulse, srMaxAlarm, srMinAlarm and srMinMaxAlarm resources are format
                    // strings with a {0} slot for the direction text (srFwd, srRev or srFwdRev).
                    strResult = String.Format(resources.GetString("srPulse"), resources.GetString("srFwdRev"));
                    break;
                case Function.PULSE_REV:
                    strResult = String.Format(resources.GetString("srPulse"), resources.GetString("srRev"));
                    break;
                case Function.PULSE_FWD:
                    strResult = String.Format(resources.GetString("srPulse"), resources.GetString("srFwd"));
                    break;
                case Function.MAX_AL:
                    strResult = String.Format(resources.GetString("srMaxAlarm"), resources.GetString("srFwdRev"));
                    break;
                case Function.MAX_AL_REV:
                    strResult = String.Format(resources.GetString("srMaxAlarm"), resources.GetString("srRev"));
                    break;
                case Function.MAX_AL_FWD:
                    strResult = String.Format(resources.GetString("srMaxAlarm"), resources.GetString("srFwd"));
                    break;
                // MAX_MIN has no one-way forms, so it always shows the bidirectional text.
                case Function.MAX_MIN:
                    strResult = String.Format(resources.GetString("srMinMaxAlarm"), resources.GetString("srFwdRev"));
                    break;
                case Function.MIN_AL:
                    strResult = String.Format(resources.GetString("srMinAlarm"), resources.GetString("srFwdRev"));
                    break;
                case Function.MIN_AL_REV:
                    strResult = String.Format(resources.GetString("srMinAlarm"), resources.GetString("srRev"));
                    break;
                case Function.MIN_AL_FWD:
                    //ES100000227 Minimum alarm appears as 'IN' on PrimeProbe3
                    strResult = String.Format(resources.GetString("srMinAlarm"), resources.GetString("srFwd"));
                    break;
                case Function.OVERFLOW:
                    strResult = resources.GetString("srOverflow");          //!< Signal Alarm
                    break;
                case Function.EMPTY_PIPE:
                    strResult = resources.GetString("srEmptyPipe");         //!< Empty Pipe
                    break;
                case Function.RANGE:
                    strResult = resources.GetString("srRange");             //!< bi-directional signal pulsing on threshold
                    break;
                case Function.SIGN:
                    strResult = resources.GetString("srSign");              //!< toggles states with direction   
                    break;
            }

            // A function with no case returns an empty description.
            return strResult;
        }

        /// <summary>
        /// Converts the enum Function to an array of objects
        /// </summary>
        /// <returns>Array of Outputs</returns>
        public static Outputs[] GetOutputs()
        {
            // This gives all 17 functions in numeric order. GetOutputs3_40 gives the smaller set
            // for newer hardware; the ISPP3 flag is not set by either method.
            Function[] arrFunctions = (Function[])Enum.GetValues(typeof(Function));
            Outputs[] arrreturn = new Outputs[arrFunctions.Length];
            for (int i = 0; i < arrFunctions.Length; i++)
            {
                arrreturn[i] = new Outputs(arrFunctions[i]);
            }
            return arrreturn;
        }

        /// <summary>
        /// Converts the enum Function to an array of Outputs
        /// Specific to >=v3.40 hardware
        /// </summary>
        /// <returns>Array of Outputs</returns>
        public static Outputs[] GetOutputs3_40()
        {
            // A fixed subset of five functions, listed in this order rather than numeric order.
            return new Outputs[] { 
                new Outputs(Function.OFF), 
                new Outputs(Function.PULSE_FWD),
                new Outputs(Function.PULSE_REV),
                new Outputs(Function.PULSE),
                new Outputs(Function.SIGN) };
        }

        /// <summary>
        /// Is this Output Available?
        /// </summary>
        /// <returns>True if available</returns>
        public bool IsChannelAvailable()
        {
            // OFF and SIGN count as unavailable, meaning no pulse or alarm channel. Every other
            // function, including the alarms, counts as available.
            switch (Funct)
            {
                case Function.OFF:          //!< no output
                case Function.SIGN:         //!< toggles states with direction
                    return false;
            }

            return true;
        }
    }
}
