using PrimeWorks.CommonData;
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Valmebex.Logger.PrimeProbe2
{
    /// <summary>
    /// basic properties of a PrimeProbe2 Logger
    /// </summary>
    public class PP2Properties: ICloneable
    {
        #region Limit Classes
        /// <summary>
        /// These Limit objects are per instance and public, so callers may replace them; Clone does
        /// not copy them.
        /// </summary>
        public Limit limitPipeDiameter = new Limit("mm", 50, 10000);
        /// <summary>
        /// This is replaced each time GetFullScaleLimit runs. The range here holds only until that
        /// first call.
        /// </summary>
        private Limit limitFullScale = new Limit("m3/h", 56, 1394);
        /// <summary>
        /// The range is in litres. CheckPulseRange converts to litres before checking, whatever
        /// VolumeUnits is.
        /// </summary>
        public Limit limitPulseValue = new Limit("litres", 0.00001, 99999.9);
        public Limit limitTimeConstant = new Limit("secs", 0, 6000);
        public Limit limit331TimeConstant = new Limit("secs", 0, 15);
        public Limit limitSkipThreshold = new Limit("%", 0, 125);
        public Limit limitCutOffThreshold = new Limit("%", 0, 25);
        public Limit limitMeasureInterval = new Limit("secs", 1, 999);
        public Limit limitSampleTime = new Limit("secs", 1, 999);
        public Limit limitProfilingFactor = new Limit("factor", 0.5, 9.9999);
        public Limit limitEnergySavingSample = new Limit("number", 0, 99);
        #endregion

        private int m_intSensorModel;

        private static System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Pipe diameter changed handler
        /// </summary>
        /// <param name="newDiameter">The new Diameter</param>
        public delegate void PipeChangedHandler(int newDiameter);
        /// <summary>
        /// Sensor Insertion position changed 
        /// </summary>
        /// <param name="sensorinsertion"></param>
        public delegate void SensorInsertionChangedHandler(SensorInsertion sensorinsertion);
        /// <summary>
        /// Pipe diameter change event
        /// </summary>
        public event PipeChangedHandler PipeDiameterChanged;
        /// <summary>
        /// Sensor Insertion changed
        /// </summary>
        public event SensorInsertionChangedHandler SensorInsertionChanged;

        public PrimeWorks.CommonData.DataUnitsType PipeDiameterDisplayUnits { get; set; }
        

        /// <summary>
        /// Default velocity for Wizard Process
        /// </summary>
        public const double DEFAULT_VELOCITY = 2;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PP2Properties()
        {
        }
        #endregion

        #region Display Properties
        int m_intPipeDiameter = 50;
        /// <summary>
        /// These defaults are set directly and do not go through the setters, so no events fire and
        /// UpdateFiFp is not run during construction. The starting Fi and Fp of 0.5 are not
        /// computed values.
        /// </summary>
        SensorInsertion m_SensorInsertion = new SensorInsertion(SensorInsertion.Position.CentreLine);
        MeasureProfile m_MeasureProfile = new MeasureProfile(MeasureProfile.Characteristic.MaxLife);
        Valmebex.Measure.Unit m_Volume = Valmebex.Measure.VolumeUnit.GetUnit(Valmebex.Measure.VolumeUnit.Units.Cubic_Metres);
        Valmebex.Measure.Unit m_Flow = Valmebex.Measure.FlowUnit.GetUnit(Valmebex.Measure.FlowUnit.Units.CubicMetresPerHour);
        Valmebex.Measure.Duration m_Ch1PulseTime = PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
        Valmebex.Measure.Duration m_Ch2PulseTime = PulseDuration.GetUnit(PulseDuration.Units.mSec_0_0625);
        double m_dblCutOffThreshold = 0.5;
        int m_intSampleTime = 1;
        Outputs m_Output1 = new Outputs(Outputs.Function.OFF);
        Outputs m_Output2 = new Outputs(Outputs.Function.OFF);
        Languages m_Language = new Languages(Languages.Language.EN);

        bool m_blnEnergySaving = true;
        double m_dblInsertionFactor = 0.5;
        double m_dblProfileFactor = 0.5;
        int m_intEnergySavingSampleNumber = 2;
        bool blnAutomatic = true;
        List<int> m_batteries = new List<int>();

        /// <summary>
        /// Gets and sets the Batteries
        /// </summary>
        public List<int> Batteries
        {
            get { return m_batteries; }
            set { m_batteries = value; }
        }

        /// <summary>
        /// Voltage 1 binary string
        /// </summary>
        public string BatteryVoltage1 { get { return m_BatteryVoltage1;} set { m_BatteryVoltage1 = value; } }
        /// <summary>
        /// Voltage 2 binary string
        /// </summary>
        public string BatteryVoltage2 { get { return m_BatteryVoltage2;} set { m_BatteryVoltage2 = value; } }

        string m_BatteryVoltage1;
        string m_BatteryVoltage2;

        /// <summary>
        /// the current sensor insertion
        /// </summary>
        public SensorInsertion InsertionPosition
        {
            get
            {
                return m_SensorInsertion;
            }
            set
            {
                m_SensorInsertion = value;
                // UpdateFiFp runs before the event is raised, so handlers already see the
                // recomputed Fi and Fp when AutomaticFactors is true.
                UpdateFiFp();
                if (SensorInsertionChanged != null)
                {
                    SensorInsertionChanged(m_SensorInsertion);
                }
            }
        }
        /// <summary>
        /// the current measurement profile
        /// </summary>
        public MeasureProfile MeasureProfile
        {
            get
            {
                return m_MeasureProfile;
            }
            set
            {
                m_MeasureProfile = value;
            }
        }

        /// <summary>
        /// Sensor Model
        /// </summary>
        public int SensorModel
        {
            get { return m_intSensorModel; }
            set { m_intSensorModel = value; }
        }

        /// <summary>
        /// the current Pipe diameter
        /// </summary>
        public int PipeDiameter
        {
            get
            {
                return m_intPipeDiameter;
            }
            set
            {
                m_intPipeDiameter = value;
                // The same order as the insertion setter: the factors are recomputed first, then
                // handlers get the new diameter. The value is not checked against
                // limitPipeDiameter here.
                UpdateFiFp();
                if (PipeDiameterChanged != null)
                {
                    PipeDiameterChanged(m_intPipeDiameter);
                }
            }
        }

        double m_dblFullScale;
        /// <summary>
        /// the current full-scale
        /// </summary>
        public double FullScale
        {
            get
            {
                return m_dblFullScale;
            }
            set
            {
                m_dblFullScale = value;
            }
        }
        /// <summary>
        /// the current volume units
        /// </summary>
        public Valmebex.Measure.Unit VolumeUnits
        {
            get
            {
                return m_Volume;
            }
            set
            {
                m_Volume = value;
            }
        }
        /// <summary>
        /// the current flow units
        /// </summary>
        public Valmebex.Measure.Unit FlowUnits
        {
            get
            {
                return m_Flow;
            }
            set
            {
                m_Flow = value;
            }
        }
        int m_intVolumeTotalDP;
        /// <summary>
        /// the current volume total decimal point do
        /// </summary>
        public int VolumeTotalDP
        {
            get
            {
                return m_intVolumeTotalDP;
            }
            set
            {
                m_intVolumeTotalDP = value;
            }
        }
        double m_dblCh1PulseValue;
        /// <summary>
        /// the current channel 1 pulse value
        /// </summary>
        public double Channel1Pulses
        {
            get
            {
                return m_dblCh1PulseValue;
            }
            set
            {
                m_dblCh1PulseValue = value;
            }
        }
        double m_dblCh2PulseValue;
        /// <summary>
        /// the current channel 2 pulse value
        /// </summary>

        public double Channel2Pulses
        {
            get
            {
                return m_dblCh2PulseValue;
            }
            set
            {
                m_dblCh2PulseValue = value;
            }
        }
        /// <summary>
        /// the current channel 1 pulse time
        /// </summary>
        public Valmebex.Measure.Duration Channel1PulseTime
        {
            get
            {
                return m_Ch1PulseTime;
            }
            set
            {
                m_Ch1PulseTime = value;
            }
        }
        /// <summary>
        /// the current channel 2 pulse time
        /// </summary>
        public Valmebex.Measure.Duration Channel2PulseTime
        {
            get
            {
                return m_Ch2PulseTime;
            }
            set
            {
                m_Ch2PulseTime = value;
            }
        }
        double m_dblFilterTimeConst;
        /// <summary>
        /// the current Filter Time Constant in seconds
        /// </summary>
        public double TimeConstant
        {
            get
            {
                return m_dblFilterTimeConst;
            }
            set
            {
                m_dblFilterTimeConst = value;
            }
        }
        int m_intSkipThreshold;
        /// <summary>
        /// the current skip threshold percentage
        /// </summary>
        /// <remarks>Value is 0 - 125</remarks>
        public int SkipThreshold
        {
            get
            {
                return m_intSkipThreshold;
            }
            // The value is not clamped; the 0 to 125 range is only enforced where
            // limitSkipThreshold is checked.
            set
            {
                m_intSkipThreshold = value;
            }
        }
        /// <summary>
        /// the current Cut Off Threshold percentage
        /// </summary>
        /// <remarks>Value is 0 - 25</remarks>
        public double CutOffThreshold
        {
            get
            {
                return m_dblCutOffThreshold;
            }
            set
            {
                m_dblCutOffThreshold = value;
            }
        }
        /// <summary>
        /// the current Sample time
        /// </summary>
        /// <remarks>Value is 1 - 999</remarks>
        public int SampleTime
        {
            get
            {
                return m_intSampleTime;
            }
            set
            {
                m_intSampleTime = value;
            }
        }
        /// <summary>
        /// the current Output configuration for channel1
        /// </summary>
        public Outputs Output1
        {
            get
            {
                return m_Output1;
            }
            set
            {
                m_Output1 = value;
            }
        }
        /// <summary>
        /// the current Output configuration for channel2
        /// </summary>
        public Outputs Output2
        {
            get
            {
                return m_Output2;
            }
            set
            {
                m_Output2 = value;
            }
        }
        /// <summary>
        /// the current displayed language
        /// </summary>
        public Languages Language
        {
            get
            {
                return m_Language;
            }
            set
            {
                m_Language = value;
            }
        }
        bool m_blnEmptyPipeDetect;
        /// <summary>
        /// the current status of empty pipe detection
        /// </summary>
        public bool EmptyPipeDetection
        {
            get
            {
                return m_blnEmptyPipeDetect;
            }
            set
            {
                m_blnEmptyPipeDetect = value;
            }
        }
        bool m_blnEmptyPipeCalib;
        /// <summary>
        /// have we set the empty pipe calibration
        /// </summary>
        public bool EmptyPipeCalibration
        {
            get
            {
                return m_blnEmptyPipeCalib;
            }
            set
            {
                m_blnEmptyPipeCalib = value;
            }
        }
        bool m_blnZeroPointCalib;
        /// <summary>
        /// have we set the zero point calibration
        /// </summary>
        public bool ZeroPointCalibration
        {
            get
            {
                return m_blnZeroPointCalib;
            }
            set
            {
                m_blnZeroPointCalib = value;
            }
        }
        bool m_blnZeroPointReset;
        /// <summary>
        /// have we reset the zero point
        /// </summary>
        public bool ZeroPointReset
        {
            get
            {
                return m_blnZeroPointReset;
            }
            set
            {
                m_blnZeroPointReset = value;
            }
        }
        bool m_blnVolTotFwdReset;
        /// <summary>
        /// have we reset the forward total
        /// </summary>
        public bool TotalFwdReset
        {
            get
            {
                return m_blnVolTotFwdReset;
            }
            set
            {
                m_blnVolTotFwdReset = value;
            }
        }
        bool m_blnVolPartFwdReset;
        /// <summary>
        /// have we reset the forward partial
        /// </summary>
        public bool PartialFwdReset
        {
            get
            {
                return m_blnVolPartFwdReset;
            }
            set
            {
                m_blnVolPartFwdReset = value;
            }
        }
        bool m_blnVolTotRevReset;
        /// <summary>
        /// have we reset the reverse total
        /// </summary>
        public bool TotalRevReset
        {
            get
            {
                return m_blnVolTotRevReset;
            }
            set
            {
                m_blnVolTotRevReset = value;
            }
        }
        bool m_blnVolPartRevReset;
        /// <summary>
        /// have we reset the reverse partial
        /// </summary>
        public bool PartialRevReset
        {
            get
            {
                return m_blnVolPartRevReset;
            }
            set
            {
                m_blnVolPartRevReset = value;
            }
        }
        bool m_blnResetTotalisers;
        /// <summary>
        /// have we reset the totaliser
        /// </summary>
        public bool ResetTotalisers
        {
            get
            {
                return m_blnResetTotalisers;
            }
            set
            {
                m_blnResetTotalisers = value;
            }
        }

        #endregion

        /// <summary>
        /// fullscale limits
        /// </summary>
        public Limit FullScaleLimit
        {
            get
            {
                return GetFullScaleLimit();
            }
        }
        /// <summary>
        /// is energy saving on
        /// </summary>
        public bool EnergySaving      
        {
            get
            {
                return m_blnEnergySaving;
            }
            set
            {
                m_blnEnergySaving = value;
            }
        }
        /// <summary>
        /// the energy saving sample frequency
        /// </summary>
        public int EnergySavingSampleNumber
        {
            get
            {
                return m_intEnergySavingSampleNumber;
            }
            set
            {
                m_intEnergySavingSampleNumber = value;
            }
        }
        /// <summary>
        /// The sensor insertion factor
        /// </summary>
        public double InsertionFactor
        {
            get
            {
                return m_dblInsertionFactor;
            }
            set
            {
                m_dblInsertionFactor = value;
            }
        }
        /// <summary>
        /// The profile factor
        /// </summary>
        public double ProfileFactor
        {
            get
            {
                return m_dblProfileFactor;
            }
            set
            {
                m_dblProfileFactor = value;
            }
        }
        /// <summary>
        /// Are the profile factors automatic
        /// </summary>
        public bool AutomaticFactors
        {
            get
            {
                return blnAutomatic;
            }
            set
            {
                blnAutomatic = value;
            }
        }
        /// <summary>
        /// The velocity profile output is enabled?
        /// </summary>
        public bool VelocityEnabled { get; set; }

        /// <summary>
        /// 32 Hz, the entry of LoggerType.M_arLoggers that serves PrimeLog and XiLog.
        /// </summary>
        LoggerType m_MaximumOutputFrequency = new LoggerType(LoggerInfo.eType.ISOIL);
        /// <summary>
        /// The Maximum Outputs Frequency
        /// </summary>
        public LoggerType MaximumOutputFrequency
        {
            get
            {
                return m_MaximumOutputFrequency;
            }
            set
            {
                m_MaximumOutputFrequency = value;
            }
        }
        double m_Velocity = DEFAULT_VELOCITY;
        /// <summary>
        /// The last velocity read from the probe
        /// </summary>
        public double Velocity
        {
            get
            {
                return m_Velocity;
            }
            set
            {
                m_Velocity = value;
            }
        }

        /// <summary>
        /// Gets the fullscale limit
        /// </summary>
        /// <returns>Fullscale</returns>
        private Limit GetFullScaleLimit()
        {            
            // Max is diameter² × 0.008 in m³/h, and Min is Max / 25. For example, 100 mm gives a
            // range of 80 down to 3.2 m³/h; 50 mm gives 20 down to 0.8 m³/h. Both are then
            // converted to the current flow units.
            double dblMax = (m_intPipeDiameter * m_intPipeDiameter * DblFullScaleConst);
            double dblMin = dblMax / 25;
            Valmebex.Measure.FlowUnit fu = Valmebex.Measure.FlowUnit.GetUnit(Valmebex.Measure.FlowUnit.Units.CubicMetresPerHour);
            dblMax = fu.ConvertTo(dblMax, m_Flow);
            dblMin = fu.ConvertTo(dblMin, m_Flow);
            // This also overwrites the limitFullScale field, so the field follows the last
            // diameter and flow unit that were read.
            return limitFullScale = new Limit(m_Flow.Abreviation, dblMin, dblMax);            
        }
        /// <summary>
        /// A constant with no other meaning is required to figure out fullscale volume
        /// for the current pipe diameter
        /// </summary>
        const double DblFullScaleConst = 0.008;

        /// <summary>
        /// checks fullscale against pipediameter
        /// </summary>
        /// <returns>True if correct</returns>
        public bool CheckFullScaleRange()
        {
            Limit limit = GetFullScaleLimit();
            // FullScale is compared in the current flow units, the same units the limit was
            // converted into.
            return (m_dblFullScale <= limit.Max && m_dblFullScale >= limit.Min);
        }

        /// <summary>
        /// checks channel 1 pulse entry against localised limits
        /// </summary>
        /// <param name="blnSuccess">is within range</param>
        /// <returns>Error string</returns>
        public String CheckCh1PulseRange(ref bool blnSuccess)
        {
            return CheckPulseRange(m_dblCh1PulseValue, ref blnSuccess);
        }

        /// <summary>
        /// checks channel 2 pulse entry against localised limits
        /// </summary>
        /// <param name="blnSuccess">is within range</param>
        /// <returns>Error string</returns>
        public String CheckCh2PulseRange(ref bool blnSuccess)
        {
            return CheckPulseRange(m_dblCh2PulseValue, ref blnSuccess);
        }

        /// <summary>
        /// checks pulse entry against localised limits
        /// </summary>
        /// <param name="pulseValue">pulse value</param>
        /// <param name="blnSuccess">is within range</param>
        /// <returns>Error string</returns>
        private String CheckPulseRange(double pulseValue, ref bool blnSuccess)
        {            
            Limit limit = limitPulseValue;
            Valmebex.Measure.VolumeUnit localUnits = Valmebex.Measure.VolumeUnit.GetUnit(Valmebex.Measure.VolumeUnit.Units.Litre);
            // Pulse values are kept in VolumeUnits. Converting to litres lets one fixed litre
            // range apply to every volume unit.
            double pulseInLitres = VolumeUnits.ConvertTo(pulseValue, localUnits);
            
            return limit.CheckLimit(pulseInLitres, ref blnSuccess);
        }
        /// <summary>
        /// Sets the Sensor Insertion Factor (Fi) and Profile Factor (Fp) 
        /// </summary>
        /// <remarks>If isusingusb is false then will compare calculated and passed in values of fi and fp
        /// if they are the same then automatic will be true</remarks>
        /// <param name="Fi">Insertion Factor</param>
        /// <param name="Fp">Profiling Factor</param>
        /// <param name="isusingusb">If using USB</param>
        public void SetFiFp(double Fi, double Fp, bool isusingusb = false)
        {
            // Uses the current diameter and insertion, so call this after setting them; otherwise
            // AutomaticFactors is judged against stale values.
            ProfilingMaths pm = new ProfilingMaths(m_intPipeDiameter, m_SensorInsertion.Value);
            if (!isusingusb)
            {
                // This is an exact floating-point comparison, so factors read back after rounding
                // turn automatic mode off. When isusingusb is true, AutomaticFactors is left
                // unchanged.
                blnAutomatic = pm.GetFi() == Fi && (SensorModel == 22 ? 1 : pm.GetFp()) == Fp;
            }
            // The given factors are stored even when they differ from the computed ones.
            m_dblInsertionFactor = Fi;
            m_dblProfileFactor = Fp;
        }

        /// <summary>
        /// compare two PrimeProbe2 Properties
        /// </summary>
        /// <param name="newproperties">Properties to compare</param>
        /// <returns>list of commands with changes</returns>
        public List<ChangeInfo> EqualTo(PP2Properties newproperties)
        {
            List<ChangeInfo> changes = new List<ChangeInfo>();

            if (newproperties.PipeDiameter != m_intPipeDiameter)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.PDIMV));
            }

            if (newproperties.EmptyPipeDetection != m_blnEmptyPipeDetect)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.EPDEN));
            }

            // Compared with != on Duration. Unless that type overloads the operator, this is a
            // reference comparison, and different instances with the same time count as a change.
            if (newproperties.Channel1PulseTime != m_Ch1PulseTime)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.CH1PT));
            }

            if (newproperties.TimeConstant != m_dblFilterTimeConst)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.MFTCV));
            }

            if (newproperties.SkipThreshold != m_intSkipThreshold)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.MFSKT));
            }

            // Cut-off is compared to one decimal place, so 0.54 and 0.46 both round to 0.5 and
            // count as equal.
            if (Math.Round(newproperties.CutOffThreshold, 1) != Math.Round(m_dblCutOffThreshold, 1))
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.MFCUT));
            }

            // Outputs are compared by function only; the ISPP3 flag is ignored. The method throws
            // if Output1, Output2 or MeasureProfile is null on either side.
            if (newproperties.Output1.Funct != m_Output1.Funct)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.OUT1F));
            }

            if (newproperties.Output2.Funct != m_Output2.Funct)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.OUT2F));
            }

            if (newproperties.EnergySaving != m_blnEnergySaving)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.ENSVE));
            }

            if (newproperties.MeasureProfile.Value != this.m_MeasureProfile.Value)
            {
                changes.Add(new ChangeInfo(PrimeProbe2Commands.Commands.MPROF));
            }

            // The list follows the check order, not a priority order. Fields such as full scale,
            // units, pulse values, sample time, language and the factors are never reported.
            return changes;
        }

        /// <summary>
        /// Computes the fi and fp when PP2 Property changes and 
        /// auto flag is set to true
        /// </summary>
        public void UpdateFiFp()
        {
            // When AutomaticFactors is false, manually set Fi and Fp are kept across diameter and
            // insertion changes.
            if (blnAutomatic)
            {
                ProfilingMaths pm = new ProfilingMaths(m_intPipeDiameter, m_SensorInsertion.Value);

                m_dblInsertionFactor = pm.GetFi();

                /* ES00000116 Fp is always 1.0000 for the Micro Sensor */
                if (this.SensorModel == 22)
                {    
                    m_dblProfileFactor = 1;
                }
                else
                {
                    m_dblProfileFactor = pm.GetFp();
                }
            }
        }

        /// <summary>
        /// Resets the velocity in the properties file 
        /// to the default value
        /// </summary>
        public void ResetVelocity()
        {
            Velocity = DEFAULT_VELOCITY;
        }

        /// <summary>
        /// Create a copy of the current properties
        /// </summary>
        /// <returns>an instance of PrimeProbe2Properties</returns>
        public object Clone()
        {
            PP2Properties ppclone = new PP2Properties();
            // PipeDiameter and InsertionPosition go through setters that call UpdateFiFp, so the
            // sensor model, the factors and AutomaticFactors are copied after them, at the end.
            ppclone.PipeDiameter = m_intPipeDiameter;
            // Reference-type values such as the insertion, units, durations, outputs, language and
            // profile are shared with the original, not duplicated.
            ppclone.InsertionPosition = m_SensorInsertion;
            ppclone.EmptyPipeDetection = m_blnEmptyPipeDetect;
            ppclone.EmptyPipeCalibration = m_blnEmptyPipeCalib;
            ppclone.ZeroPointCalibration = m_blnZeroPointCalib;
            ppclone.ZeroPointReset = m_blnZeroPointReset;
            ppclone.FullScale = m_dblFullScale;
            ppclone.VolumeTotalDP = m_intVolumeTotalDP;
            ppclone.VolumeUnits = m_Volume;
            ppclone.FlowUnits = m_Flow;
            ppclone.Channel1Pulses = m_dblCh1PulseValue;
            ppclone.Channel2Pulses = m_dblCh2PulseValue;
            ppclone.Channel1PulseTime = m_Ch1PulseTime;
            ppclone.Channel2PulseTime = m_Ch2PulseTime;
            ppclone.TimeConstant = m_dblFilterTimeConst;
            ppclone.SkipThreshold = m_intSkipThreshold;
            ppclone.CutOffThreshold = m_dblCutOffThreshold;
            ppclone.SampleTime = m_intSampleTime;
            ppclone.Output1 = m_Output1;
            ppclone.Output2 = m_Output2;
            ppclone.Language = m_Language;
            ppclone.TotalFwdReset = m_blnVolTotFwdReset;
            ppclone.PartialFwdReset = m_blnVolPartFwdReset;
            ppclone.TotalRevReset = m_blnVolTotRevReset;
            ppclone.PartialRevReset = m_blnVolPartRevReset;
            ppclone.EnergySaving = m_blnEnergySaving;
            ppclone.EnergySavingSampleNumber = m_intEnergySavingSampleNumber;
            ppclone.MeasureProfile = m_MeasureProfile;
            // Batteries, voltages, VelocityEnabled, MaximumOutputFrequency, Velocity and display
            // units are not copied. Event subscribers are not copied either.
            ppclone.ResetTotalisers = m_blnResetTotalisers;
            ppclone.SensorModel = m_intSensorModel;
            ppclone.AutomaticFactors = blnAutomatic;
            ppclone.InsertionFactor = m_dblInsertionFactor;
            ppclone.ProfileFactor = m_dblProfileFactor;
            
            return ppclone;
        }



    }
}
