using System;

namespace Valmebex.Logger.PrimeProbe2
{
    /// <summary>
    /// Flow Profile Measurement
    /// </summary>
    public class MeasureProfile
    {
        /// <summary>
        /// Measurement Profiles for PrimeProbe 3.0 +
        /// </summary>
        public enum Characteristic
        {
            /// <summary>
            /// The explicit numbers are what the integer constructor accepts, 0 to 3. Keep them
            /// contiguous, or the range check in that constructor must change.
            /// </summary>
            ContinuousPower         = 0,
            Smart                   = 1,
            Average                 = 2,
            MaxLife                 = 3
        }

        /// <summary>
        /// MaxLife is the default when nothing else is given.
        /// </summary>
        private Characteristic m_eCharacteristic = Characteristic.MaxLife;

        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Current Properties Characteristic
        /// </summary>
        public Characteristic Value { get { return m_eCharacteristic; } }

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ePosition">Enumerated Value</param>
        public MeasureProfile(Characteristic ePosition)
        {
            m_eCharacteristic = ePosition;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="intPosition"> Integer value of enum Characteristic</param>
        public MeasureProfile(int intPosition)
        {
            // Any integer outside 0 to 3 falls back to MaxLife instead of holding an undefined
            // enum value.
            if (0 <= intPosition && intPosition <= 3)
            {
                m_eCharacteristic = (Characteristic)intPosition;
            }
            else
            {
                m_eCharacteristic = Characteristic.MaxLife;
            }
        }
        #endregion

        /// <summary>
        /// Creates an array of MeasureProfile
        /// </summary>
        /// <returns>Array of MeasureProfile</returns>
        static public MeasureProfile[] GetCharacteristics()
        {
            // Enum.GetValues returns the values in ascending numeric order, so the list runs
            // ContinuousPower, Smart, Average, MaxLife. Any value added to the enum appears here
            // automatically.
            Characteristic[] arrCharacteristics = (Characteristic[])Enum.GetValues(typeof(Characteristic));
            MeasureProfile[] arrreturn = new MeasureProfile[arrCharacteristics.Length];
            for (int i = 0; i < arrCharacteristics.Length; i++)
            {
                arrreturn[i] = new MeasureProfile(arrCharacteristics[i]);
            }
            return arrreturn;
        }

        /// <summary>
        /// Converts the Enumerated Object type to a String
        /// </summary>
        /// <returns>String value of Enum value</returns>
        public override string ToString()
        {
            // A value with no case, which only a cast to an undefined number can produce, gives an
            // empty name.
            String strReturn = "";
            switch (m_eCharacteristic)
            {
                case Characteristic.ContinuousPower:
                    { strReturn = resourceManager.GetString("srContinuousPower"); break; }
                case Characteristic.Smart:
                    { strReturn = resourceManager.GetString("srSmart"); break; }
                case Characteristic.Average:
                    { strReturn = resourceManager.GetString("srAverage"); break; }
                case Characteristic.MaxLife:
                    { strReturn = resourceManager.GetString("srMaxLife"); break; }
                default:
                    break;
            }
            return strReturn;
        }

        /// <summary>
        /// Returns MeasureProfile Name
        /// </summary>
        public String Name { get { return ToString(); } }
    }
}
