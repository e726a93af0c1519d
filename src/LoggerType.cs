using System;

namespace Valmebex.Logger.PrimeProbe2
{
    /// <summary>
    /// Manager of all Logger Types
    /// </summary>
    public class LoggerType
    {
        /// <summary>
        /// Used both as the displayed frequency and as the LoggerInfo.Value for ISOIL, PrimeLog and
        /// XiLog.
        /// </summary>
        private const int ISOIL_MAX = 32;                       //!< ISO-IL max input frequency

        /// <summary>
        /// Used as the LoggerInfo.Value for Wmr as well as in its display text.
        /// </summary>
        private const int WMR_MAX = 10;                         //!< thermometer max input frequency

        private LoggerInfo m_LoggerInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_eType">Type</param>
        public LoggerType(LoggerInfo.eType a_eType)
        {  
            // If no entry in M_arLoggers matches, m_LoggerInfo stays null and CurrentLogger
            // returns null. PrimeLog and XiLog have no entry of their own: the ISOIL entry
            // serves both.
            foreach( LoggerInfo logger in M_arLoggers)
            {
                if( logger.CurrentType == a_eType )
                {
                    m_LoggerInfo = logger;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iValue">Integer Value</param>
        public LoggerType(int iValue)
        {
            // The lookup is by Value, the frequency number (32, 10 or 0), not by the enum number.
            // If several entries share a Value, the last match wins.
            foreach( LoggerInfo logger in M_arLoggers )
            {
                if( logger.Value == iValue )
                {
                    m_LoggerInfo = logger;
                }
            }
        }

        /// <summary>
        /// The Current Logger
        /// </summary>
        public LoggerInfo CurrentLogger { get { return m_LoggerInfo; } }

        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Converts a logger type to a string
        /// </summary>
        /// <param name="eLogger">Logger Type</param>
        /// <returns>String Value of the eType</returns>
        static public String ToString(LoggerInfo.eType eLogger)
        {
            String strResult = "";
            switch (eLogger)
            {
                case LoggerInfo.eType.PrimeLog:
                    // PrimeLog, XiLog and ISOIL all show ISOIL_MAX as the frequency, for example
                    // "32 Hz (...)". Only the logger names in brackets differ.
                    strResult = String.Format("{0} {1} ({2})", ISOIL_MAX.ToString(), resourceManager.GetString("srHz"), resourceManager.GetString("srPrimeLog"));
                    break;
                case LoggerInfo.eType.XiLog:
                    strResult = String.Format("{0} {1} ({2})", ISOIL_MAX.ToString(), resourceManager.GetString("srHz"), resourceManager.GetString("srXiLog"));
                    break;
                case LoggerInfo.eType.Wmr:
                    strResult = String.Format("{0} {1} ({2})", WMR_MAX.ToString(), resourceManager.GetString("srHz"), resourceManager.GetString("srWmr"));
                    break;
                case LoggerInfo.eType.ISOIL:
                    strResult = String.Format("{0} {1} ({2}/{3})", ISOIL_MAX.ToString(), resourceManager.GetString("srHz"), resourceManager.GetString("srPrimeLog"), resourceManager.GetString("srXiLog"));
                    break;
                case LoggerInfo.eType.None:
                    strResult = String.Format("{0}", resourceManager.GetString("srTypeNone"));
                    break;
            }
            // Any type without a case, for example an out-of-range cast, gives an empty string.
            return strResult;
        }

        /// <summary>
        /// List of All Supported Loggers (>=v2.0 PrimeProbe2)
        /// </summary>
        public static LoggerInfo[] M_arLoggers =
        {
            new LoggerInfo( ToString( LoggerInfo.eType.ISOIL )  ,	ISOIL_MAX ,     LoggerInfo.eType.ISOIL  )  
		,	new LoggerInfo( ToString( LoggerInfo.eType.Wmr )	,	WMR_MAX	,       LoggerInfo.eType.Wmr    )            
		,	new LoggerInfo( ToString( LoggerInfo.eType.None )	,	0	,           LoggerInfo.eType.None	)            
	    };
    }
}
