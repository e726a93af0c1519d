using System;

namespace Valmebex.Logger.PrimeProbe2
{
    /// <summary>
    /// Limits and Ranges to for Values
    /// </summary>
    public class Limit
    {
        private double dblMin = double.MinValue;
        private double dblMax = double.MaxValue;
        private string strProp = "";

        /// <summary>
        /// Minimal Value
        /// </summary>
        public double Min { get { return dblMin; } }

        /// <summary>
        /// Biggest Value
        /// </summary>
        public double Max { get { return dblMax; } }

        /// <summary>
        /// UnitType e.g. mm, %
        /// </summary>
        public String Units { get { return strProp; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strproperty">Unit String</param>
        /// <param name="a_dblMin">min value</param>
        /// <param name="a_dblMax">max value</param>
        public Limit(String strproperty, double a_dblMin, double a_dblMax)
        {
            dblMin = a_dblMin;
            dblMax = a_dblMax;
            strProp = strproperty;
        }

        /// <summary>
        /// checks value limits
        /// </summary>
        /// <param name="dblValue">value to check</param>
        /// <returns>true if within limits</returns>
        private bool CheckLimit(double dblValue)
        {
            // Both bounds are inclusive, so a value equal to Min or Max passes. A NaN fails both
            // comparisons and is always reported out of range.
            return (dblValue <= dblMax && dblValue >= dblMin);
        }

        /// <summary>
        /// Get String representing setpoints
        /// </summary>
        /// <returns>Limit description</returns>
        private String GetLimitString()
        {
            // Gives the localised out-of-range text, then the range and the unit, e.g. for
            // Limit("mm", 50, 10000) the text ends "50-10000 mm". Numbers use the current
            // culture's format.
            return String.Format("{0} {1}-{2} {3}", resourceManager.GetString("srOutOfRange"), dblMin, dblMax, strProp);
        }

        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Indicates whether value is within limits 
        /// </summary>
        /// <param name="strText">value to check</param>
        /// <param name="blnSuccess">text is within Limits</param>
        /// <returns>Returns value, correct if text is with limits or limit description if not</returns>
        public String CheckLimit(String strText, ref bool blnSuccess)
        {
            // Throws if strText is null. Empty text and text that does not parse both give the "no
            // value" message and clear blnSuccess.
            if (strText.Length > 0)
            {
                double dblVal = 0.0;
                // double.TryParse uses the current culture, so "1,5" and "1.5" read differently
                // depending on the system locale.
                if (double.TryParse(strText, out dblVal))
                {
                    // A parsed value in range returns an empty string, not the text that was
                    // passed in, and blnSuccess is left as the caller set it.
                    return CheckLimit(dblVal, ref blnSuccess);
                }
                else
                {
                    blnSuccess = false;
                    return resourceManager.GetString("srNoValue");
                }
            }
            else
            {
                blnSuccess = false;
                return resourceManager.GetString("srNoValue");
            }    
        }

        /// <summary>
        /// Indicates whether value is within limits 
        /// </summary>
        /// <param name="dblValue">value to check</param>
        /// <param name="blnSuccess">no Limit Issues</param>
        /// <returns>Returns empty String if value is correct or limits description if not</returns>
        public String CheckLimit(double dblValue, ref bool blnSuccess)
        {
            // blnSuccess is only ever cleared here, never set to true. Callers can start it at
            // true and run several checks, so any one failure leaves it false.
            String strResult = "";
            if (!CheckLimit(dblValue))
            {
                strResult = GetLimitString();
                blnSuccess = false;
            }
            return strResult;
        }
    }
}
