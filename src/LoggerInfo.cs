using System;

namespace Valmebex.Logger.PrimeProbe2
{
    ///<summary>
    /// Logger Info Details
    ///</summary>
    public class LoggerInfo
    {
        private int m_intValue;
        private eType m_eType;
        private string m_strName = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name</param>
        /// <param name="a_intValue">Integer Value</param>
        /// <param name="a_eType">Type</param>
        public LoggerInfo(string a_strName, int a_intValue, eType a_eType)
        {
            m_strName = a_strName;
            m_intValue = a_intValue;
            m_eType = a_eType;
        }

        /// <summary>
        /// Name
        /// </summary>
        public String Name { get { return m_strName; } }

        /// <summary>
        /// Enumerator Value
        /// </summary>
        public int Value { get { return m_intValue; } }

        /// <summary>
        /// Type
        /// </summary>
        public eType CurrentType { get { return m_eType; } }

        /// <summary>
        /// Logger types
        /// </summary>
        public enum eType
        {
            /// <summary>
            /// The enum is ordered by declaration only; no explicit numbers are given, so XiLog is
            /// 0 and None is 4. Value in LoggerInfo is a separate integer and is not this enum
            /// number.
            /// </summary>
            XiLog,                //!< Xi-Log
            PrimeLog,             //!< Prime-Log
            Wmr,                  //!< Wmr/Tzid
            ISOIL,                //!< ISO-IL
            None                  //!< None selected
        }
    }
}
