using System;
using System.Collections.Generic;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;
using System.Globalization;
using System.Threading;


namespace Agilent.Etms.MeasurementDrivers.MBO
{
    // Spectrum analyzer driver implementing the IObtSpectrumAnalyzer interface
    // on top of an IObt host connection.
public class ExtXsa : IObtSpectrumAnalyzer {

    #region Private Data Members


    private double mFrequency_MHz = Double.NaN;           // Cached frequency
    private double mSpan_MHz = Double.NaN;                // Cached span
    private double mReferenceLevel_dBm = Double.NaN;   // Cached reference level
    private double mReferenceLevel_mV = Double.NaN;    // Cached reference level
    private double mResolutionBandwidth_MHz = Double.NaN; // Cached resolution bandwidth
    private int mSweepNumPoints = -1;        // Cached number of sweep points
    private bool mContinuousSweepState = false;  // Cached continuous sweep state
    private bool mInternalPreampOn = false;  // Cached internal preamp state
    private int mNumAverage = 0;             // Cached number of averages
    private int mAttenuation_dB = 0;         // Cached attenuation level
    private SpecAnalyzerModelType mModelType = SpecAnalyzerModelType.UNKNOWN;  // Cached model type
    private bool mInternalReferenceState = false;         // Cached internal reference state
    private bool mInternalReferenceOutState = false;      // Cached internal reference out state
    private string mMarkerType;                                        // Cached marker type
    private string mMarkerFunction = "Off";                            // Cached marker function
    private List<string> mValidRFPaths;                                // List of legal RF Paths
    private string mTraceDetector;                                     // Cached Trace Dectector
    private string mVerticalScaleType="LOG";                           // Cached vertical scale
    private double mYscale_dB = 10;                             // Cached Yscale
    IObt mHost;

    #endregion

    public ExtXsa(IObt host)
    {
        mHost = host;
        // Forces single sweep at construction so reads do not race a free-running sweep.
        Host.WriteDevice("INIT:CONT OFF");
    }


    #region Public Frequency controls 

    /// <summary>
    /// Get/Set the intrument's center frequency (facceptable MHz values)
    /// </summary>
    public virtual double Frequency_MHz
    {
        get
        {
            if (Double.IsNaN(this.mFrequency_MHz))
            {
                double rd;
                Host.QueryDevice("FREQ:CENT?", out rd);
                this.mFrequency_MHz = rd / 1e6;
            }

            return this.mFrequency_MHz;
        }
        set
        {
            // Formatting uses the invariant culture, so the decimal separator is always '.'.
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "FREQ:CENT {0} MHz", value));
            this.mFrequency_MHz = value;
        }
    }

    /// <summary>
    /// Get/Set the intrument's frequency span (acceptable MHz values)
    /// </summary>
    public virtual double FrequencySpan_MHz
    {
        get {
            // Same caching as Frequency_MHz. The Hz reply is stored as MHz.
            if (Double.IsNaN(this.mSpan_MHz))
            {
                double rd;
                Host.QueryDevice("FREQ:SPAN?", out rd);
                this.mSpan_MHz = rd / 1e6;
            }
            return this.mSpan_MHz;
        }
        set {
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "FREQ:SPAN {0} MHz", value));
            this.mSpan_MHz = value;
        }
    }



    #endregion       


    #region Public  Vertical Controls
    /// <summary>
    /// Get/Set the Top of scale in dBm
    /// </summary>       
    public virtual double ReferenceLevel_dBm
    {
        get
        {
            // Never queried; it returns NaN until the setter has run once. Setting the dBm and mV
            // levels updates separate caches, so each can be stale relative to the other.
            return this.mReferenceLevel_dBm;
        }
        set
        {
            //following a tech from agilent. setting RVAL directly then read RLEV will not report back setting instantly.
            //therefore, we should use RLEVel command only and caching setting.
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "DISP:WIND:TRACE:Y:RLEV {0} dBm", value));
            this.mReferenceLevel_dBm = value;
        }
    }

    /// <summary>
    /// Get/Set the Top of scale in dBmV
    /// </summary>       
    public virtual double ReferenceLevel_mV
    {
        get
        {
            return this.mReferenceLevel_mV;
        }
        set
        {
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "DISP:WIND:TRACE:Y:RLEV {0} mV", value));
            this.mReferenceLevel_mV = value;
        }
    }


    #endregion      


    #region Public Bandwidth Controls

    /// <summary>
    /// get/set resolution bandwith. Passing value which less than 1 Hz to enable auto-coupling
    /// </summary>
    public virtual double ResolutionBandwidth_MHz
    {
        get
        {
            // The private field receives the raw Hz reply, and the getter divides by 1e6 when
            // returning it. The setter stores MHz in the same field, so its meaning depends on
            // which was called last.
            Host.QueryDevice("BAND:RES?", out this.mResolutionBandwidth_MHz);
            return this.mResolutionBandwidth_MHz / 1e6;
        }
        set
        {
            this.mResolutionBandwidth_MHz = value;
            // Zero or a negative value switches on auto-coupling instead of sending a bandwidth.
            if (value <= 0)
                Host.WriteDevice("BAND:RES:AUTO ON");
            else
                Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "BAND:RES {0} MHZ", value));
        }

    }
    #endregion

    #region Public Sweep Controls

    /// <summary>
    /// Configure the sweep time being used be the instrument. Passing value less than 1 micro sec to enable auto-coupling. Also, asking for sweep time during auto will return 0 sec.
    /// </summary>
    public virtual double SweepTime_s
    {
        get
        {
            // Not cached; every read is a round trip. In auto mode the reply can be 0, which
            // MarkerFunction then uses as the zero-span band edge.
            string retStr = Host.QueryDevice("SWEEP:TIME?").Trim();
            return Convert.ToDouble(retStr,CultureInfo.InvariantCulture);
        }
        set
        {
            // Values below 1 µs, including zero and negatives, select auto sweep time.
            if (value < 1.0e-6)
                Host.WriteDevice("SWEEP:TIME:AUTO ON");
            else
                Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "SWEEP:TIME {0} S", value));
            // No cached value... this is the default behavior for
            // operations that likely cause a change in attenuation.
        }
    }

    /// <summary>
    /// Configure whether the spectrum analyzer is using single or continuous sweep.  False is single.
    /// </summary>
    public virtual bool SweepContinuousState
    {
        get
        {
            return mContinuousSweepState;
        }
        set
        {
            // Only the cache tracks this state. The constructor forces single sweep but leaves the
            // cache at its false default, which matches.
            if (value)
                Host.WriteDevice("INIT:CONT ON");
            else
                Host.WriteDevice("INIT:CONT OFF");
            mContinuousSweepState = value;
        }
    }



    #endregion

    #region Public Amplifier Controls

    /// <summary>
    /// Configure internal Preamplifier state.  True is on. False is off.
    /// Always a nice idea to turn the preamp off when you're done with something because
    /// the Agilent remote control manual says so.  *sigh*  engineers.
    /// </summary>
    public virtual bool PreampOnState
    {
        get
        {
            return this.mInternalPreampOn;
        }
        set
        {
            this.mInternalPreampOn = value;
            if (value)
            {
                Host.WriteDevice("POWER:GAIN:STATE ON");
                // N90 models also need the full preamp band selected. The cast assumes the host
                // also implements IInstrument.
                if( ((IInstrument)Host).ModelNumber.Contains("N90") )
                    Host.WriteDevice("POWER:GAIN:BAND FULL");
            }
            else
                Host.WriteDevice("POWER:GAIN:STATE OFF");

        }
    }



    #endregion

    #region Public Miscellaneous Sweep Controls

    /// <summary>
    /// Get/Set configuration of (Number of Sweep Points).  
    /// </summary>
    public virtual int SweepNumPoints
    {
        get
        {
            // Queried only while negative. A negative set value also forces a re-query on the next
            // read.
            if (this.mSweepNumPoints < 0)
                Host.QueryDevice("SWEEP:POINTS?", out this.mSweepNumPoints);
            return this.mSweepNumPoints;
        }
        set
        {
            this.mSweepNumPoints = value;
            Host.WriteDevice(String.Format("SWEEP:POINTS {0}", value))    ;
        }
    }

    /// <summary>
    /// get/set peak search threshold. According to programming guide, when setting the value, it will enable peak threshold feature.
    /// Also, note that valid setting value should be positive which ranges from 0 dB to 100 dB and when querying this value, it's opposite in sign
    /// </summary>

    public virtual double PeakSearchThreshold
    {
        get {
            string retStr = Host.QueryDevice("CALC:MARK:PEAK:THRE?").Trim();
            return Convert.ToDouble(retStr,CultureInfo.InvariantCulture);
        }
        set {
            Host.WriteDevice("CALC:MARK:PEAK:THR:STATE 1");
            // The value is formatted with the invariant culture, so the decimal separator is a point.
            Host.WriteDevice("CALC:MARK:PEAK:THR " + value.ToString(CultureInfo.InvariantCulture));
        }
    }



    #endregion

    #region Public Averaging Controls

    /// <summary>
    /// Get/Set the number of averages for measurement.  
    /// </summary>
    public virtual int NumAverages
    {
        get
        {
            return mNumAverage;
        }
        set
        {
            mNumAverage = value;
            // Counts below 2 turn averaging off, but the raw value is still cached. When on, the
            // count is sent before the state is enabled.
            if (value < 2)
                Host.WriteDevice("AVERAGE:STATE OFF");
            else
            {
                Host.WriteDevice(String.Format("AVERAGE:COUNT {0}", value));
                Host.WriteDevice("AVERAGE:STATE ON");
            }
        }
    }

    #endregion

    #region Public Miscellaneous Controls

    /// <summary>
    /// The attenuation should be in dB and is usually an integer.  For automatic 
    /// attenuation pass in a negative value.
    /// </summary>
    public virtual int Attenuation_dB
    {
        get { return mAttenuation_dB; }
        set {
            mAttenuation_dB = value;
            // A negative value selects auto attenuation and is cached as given.
            if (value < 0)
                Host.WriteDevice("POWER:ATTENUATION:AUTO ON");
            else
                Host.WriteDevice(String.Format("POWER:ATTENUATION {0} DB", value));
        }
    }


    /// <summary>
    /// Get/Set whether the internal frequency reference is used (false selects external)
    /// </summary>
    public virtual bool InternalReferenceState
    {
        get
        {
            string rd = Host.QueryDevice("ROSC:SOUR?");
            // An exact match is required. Any reply other than "INT", including "INT" with a
            // trailing newline or whitespace, reads as external.
            if (rd == "INT") mInternalReferenceState = true;
            else mInternalReferenceState = false;
            return this.mInternalReferenceState;
        }
        set
        {
            this.mInternalReferenceState = value;
            if (value)
                Host.WriteDevice("ROSC:SOUR INT");
            else
                Host.WriteDevice("ROSC:SOUR EXT");
        }
   }

    public virtual bool InternalReferenceOutState
    {
        get
        {
            return this.mInternalReferenceOutState;
        }
        set
        {
            // N90xx series: the 10 MHz reference output is not switched,
            // the cached state is reported as on
            if (((IInstrument)Host).ModelNumber.Contains("N90"))
            {
                mInternalReferenceOutState = true;
            }
            else
            {
                mInternalReferenceOutState = value;
                if (value)
                    Host.WriteDevice("ROSC:OUTP:STATE ON");
                else
                    Host.WriteDevice("ROSC:OUTP:STATE OFF");
            }
        }
    }

    /// <summary>
    /// This property retrieves the type of spectrum analyzer in question.
    /// </summary>
    public virtual SpecAnalyzerModelType ModelType
    {
        get
        {
            // The *IDN? reply is parsed once and then cached. An unmatched reply becomes
            // UNSUPPORTED and is never re-queried.
            if (this.mModelType == SpecAnalyzerModelType.UNKNOWN)
            {
                string rd = Host.QueryDevice("*IDN?");

                if (rd.Contains("E4440A") ||
                    rd.Contains("E4443A") ||
                    rd.Contains("E4445A") ||
                    rd.Contains("E4446A") ||
                    rd.Contains("E4447A") ||
                    rd.Contains("E4448A"))
                {
                    mModelType = ExtXsa.SpecAnalyzerModelType.PSA;
                }
                else if (rd.Contains("N9020A"))
                {
                    mModelType = ExtXsa.SpecAnalyzerModelType.MXA;
                }
                else if (rd.Contains("N9030"))
                {
                    mModelType = ExtXsa.SpecAnalyzerModelType.PXA;
                }
                else
                {
                    mModelType = ExtXsa.SpecAnalyzerModelType.UNSUPPORTED;
                }

            }
            return this.mModelType;
        }
    }

    

    #region Marker Controls

    /// <summary>
    /// Get/Set the method in which the marker calculates its reading.  
    /// Valid values are "Band", "Off" and "Noise".
    /// </summary>
    public virtual string MarkerFunction
    {
        get { return this.mMarkerFunction; }
        set
        {
            switch (value)
            {
                case "Band":
                    this.mMarkerFunction = value;
                    Host.WriteDevice("CALC:MARK:FUNC BPOW");
                    // In zero span, the band defaults to 5 % to 95 % of the sweep time. For
                    // example, a 2 s sweep gives 0.1 s to 1.9 s. Only "Band" falls through to this
                    // point; "Off" and "Noise" return right after writing.
                    if (FrequencySpan_MHz == 0)
                        MarkerSetBand(SweepTime_s / 20.0, 0.95 * SweepTime_s);

                    break;
                case "Off":
                    this.mMarkerFunction = value;
                    Host.WriteDevice("CALC:MARK:FUNC OFF");
                    return;
                case "Noise":
                    this.mMarkerFunction = value;
                    Host.WriteDevice("CALC:MARK:FUNC NOIS");
                    return;
                default:
                    throw new Exception("INVALID MARKER TYPE in Marker Function");
               }
        }

    }

    /// <summary>
    /// Get/Set the method in which the marker calculates its reading.  
    /// For the valid strings that can be caputured in this property, see the SpecAnalyzerSelection class.
    /// Here's a quick example:
    ///      sa.Frequency_MHz = 2000.00;
    ///      double p_dbm = sa.MarkerRead();
    /// </summary>
    public virtual string MarkerType
    {
        get { return this.mMarkerType;}
        set
        {
            switch (value)
            {
                case "Normal":
                    Host.WriteDevice("CALC:MARK:STATE ON");
                    break;
                case "FrequencyCount":
                    Host.WriteDevice("CALC:MARK:FCO:STATE ON");
                    break;
                case "Off":
                    Host.WriteDevice("CALC:MARK:STATE OFF");
                    break;
                default:
                    throw new Exception("INVALID Marker Type in SADriver");
            }
            // Cached only after a successful write. An invalid value throws before the cache
            // changes.
            this.mMarkerType = value;

        }

    }
    #endregion

    #region RF Path
    public virtual string RFPath
    {
        set
        {
            // Paths are checked against the option-dependent list. Anything unknown throws, and
            // nothing is cached.
            if (ValidRFPaths.Contains(value))
            {
                string tmpPath = null;
                switch (value)
                {
                    case XsaRFPath.PreselectorBypass:
                        tmpPath = "MPB";
                        break;
                    case XsaRFPath.LowNoise:
                        tmpPath = "LNP";
                        break;
                    default://Standard
                        tmpPath = "STD";
                        break;
                }

                Host.WriteDevice(string.Format("POW:MW:PATH {0}", tmpPath));
            }
            else
            {
                throw new Exception(string.Format("{0} is an INVALID RFPath", value));
            }
        }
    }

    /// <summary>
    /// Get a list of all the possible paths defined by measurement
    /// </summary>
    protected virtual List<string> ValidRFPaths
    {
        get
        {
            // The list is built once per instance. PSA uses option 123; other models use the MPB
            // and LNP options.
            if (mValidRFPaths == null)
            {
                this.mValidRFPaths = new List<string>();
                this.mValidRFPaths.Add("Standard");

                if (this.ModelType == SpecAnalyzerModelType.PSA)
                {
                    if (Host.OptionPresent("123"))  // PSA mmWave Preselector Bypass
                        this.mValidRFPaths.Add(XsaRFPath.PreselectorBypass);
                }
                else
                {
                    if (Host.OptionPresent("MPB"))  // MXA and PXA Preselector Bypass
                        this.mValidRFPaths.Add(XsaRFPath.PreselectorBypass);
                    if (Host.OptionPresent("LNP"))  // MXA and PXA Low Noise Path
                        this.mValidRFPaths.Add(XsaRFPath.LowNoise);
                }
            }
            return this.mValidRFPaths;
        }

    }
    #endregion


    #region    Vertical Scale Type
    /// <summary>
    /// get/set the vertical scale type
    /// </summary>
    public virtual string VerticalScaleType
    {
        get { return Host.QueryDevice("DISP:WIND:TRAC:Y:SPAC?"); }

        set
        {
            switch (value)
            {
                case "LIN":
                    Host.WriteDevice("DISP:WIND:TRAC:Y:SPAC LIN");
                    break;
                case "LOG":
                    Host.WriteDevice("DISP:WIND:TRAC:Y:SPAC LOG");
                    break;
                default:
                    throw new Exception("INVALID Vertical Scale Type in SADriver");
            }
            this.mVerticalScaleType = value;
        }
    }
    #endregion

    /// <summary>
    /// turn on/off the ADC dither. Should be duplicated from xsa fw.
    /// </summary>
    public virtual bool AdcDitherState
    {
        set
        {
            if (value)
                Host.WriteDevice("ADC:DITH ON");
            else
                Host.WriteDevice("ADC:DITH OFF");
        }
            
    }

    /// <summary>
    /// turn on/off DC coupled trigger before FFT. Should be duplicated from xsa fw.
    /// </summary>
    public virtual bool InputCouplingDCState
    {
        set
        {
            if (value)
                Host.WriteDevice(":INP:COUP DC");
            else
                Host.WriteDevice(":INP:COUP AC");
        }
    }

    #endregion

    #region Public Trace Controls



    /// <summary>
    /// Sets the trace detector type
    /// </summary>
    public virtual string TraceDetector
    {
        get
        {
            // Written and then read as two steps, so a pending unread reply would be returned
            // instead.
            Host.WriteDevice("DET?");
            mTraceDetector = Host.ReadDevice();
            return this.mTraceDetector;
        }

        set
        {
            Host.WriteDevice("DET " + value);
        }
    }

    public virtual string SweepType
    {
        get
        {
            Host.WriteDevice("SWE:TYPE?");
            return Host.ReadDevice();
        }
        set
        {
            Host.WriteDevice("SWE:TYPE " + value);
        }
    }

    #endregion
    /// <summary>
    /// min frequency for the option 1DS or 110
    /// </summary>
    public virtual double PreampMinFreq_MHz
    {
        get {
            double retval;
            // 99000 MHz with a max of 0 marks "no preamp". This gives an empty range above any
            // real frequency.
            if (ModelType == SpecAnalyzerModelType.PSA)
            {
                if (Host.OptionPresent("1DS"))
                    retval = 0.1;
                else if (Host.OptionPresent("110"))
                    retval = 10.0;
                else
                    retval = 99000;
            }
            else
            {
                if (Host.OptionPresent("P03") || Host.OptionPresent("P08") || Host.OptionPresent("P13") || Host.OptionPresent("P26") || Host.OptionPresent("P43") || Host.OptionPresent("P44") || Host.OptionPresent("P50"))
                    retval = 0.1;
                else
                    retval = 99000;
            }   
            return retval; }
    }
    /// <summary>
    /// max frequency for the option 1DS or 110
    /// </summary>
    public virtual double PreampMaxFreq_Mhz
    {
        get {
            double retval;
            if (ModelType == SpecAnalyzerModelType.PSA)
            {
                if (Host.OptionPresent("1DS"))
                    retval = 3000.0;
                else if (Host.OptionPresent("110"))
                    retval = this.MaxFreq_MHz;  
                else
                    retval = 0;
            }
            else
            {
                if (Host.OptionPresent("P03") || Host.OptionPresent("P08") || Host.OptionPresent("P13") || Host.OptionPresent("P26") || Host.OptionPresent("P43") || Host.OptionPresent("P44") || Host.OptionPresent("P50"))
                    retval = this.MaxFreq_MHz;
                else
                    retval = 0;
            }
   
            return retval;
        }
    }

    private double MaxFreq_MHz
    {
        get
        {
            double retval;
            // PSA limits come from the exact model number, and others from frequency options
            // checked highest first. An unknown model gives 0.
            if (ModelType == SpecAnalyzerModelType.PSA)
            {
                if (((IInstrument)Host).ModelNumber == "E4448A") retval = 50000;
                else if (((IInstrument)Host).ModelNumber == "E4447A") retval = 42980;
                else if (((IInstrument)Host).ModelNumber == "E4446A") retval = 44000;
                else if (((IInstrument)Host).ModelNumber == "E4445A") retval = 13200;
                else if (((IInstrument)Host).ModelNumber == "E4443A") retval = 6700;
                else if (((IInstrument)Host).ModelNumber == "E4440A") retval = 26500;
                else retval = 0.0;
            }
            else
            {
                if (Host.OptionPresent("550")) retval = 50000.0;
                else if (Host.OptionPresent("544")) retval = 44000.0;
                else if (Host.OptionPresent("543")) retval = 43000.0;
                else if (Host.OptionPresent("526")) retval = 26500.0;
                else if (Host.OptionPresent("513")) retval = 13600.0;
                else if (Host.OptionPresent("508")) retval = 8400.0;
                else if (Host.OptionPresent("503")) retval = 3600.0;
                else retval = 0.0;
            }
            return retval;
        }
    }

    /// <summary>
    /// Get Reference Frequency Lock Status
    /// </summary>
    public virtual bool ReferenceFrequencyLocked
    {
        get
        {
            Host.WriteDevice(":STAT:QUES:FREQ?");
            // Bit 1 (0x02) of the questionable-frequency status means the reference is unlocked. A
            // reply that is not a number makes Convert throw.
            uint StatusBitRead = Convert.ToUInt32(Host.ReadDevice());
            if ((StatusBitRead & 0x02) != 0)
                return false;
            else
                return true;
        }

    }
    #region Public Controls

    /// <summary>
    /// Instructs the spectrum analyzer instrument to take a sweep.
    /// </summary>
    public virtual void TakeSweep()
    {
        TakeSweep(true);
    }


    /// <summary>
    /// Instructs the spectrum analyzer instrument to take a sweep.  Additional argument of
    /// whether you'd like to wait for Operation Complete (maintains backwards compatibility
    /// with old TakeSweep() which waits for this operation to complete.
    /// </summary>
    public virtual void TakeSweep(bool waitForOPC)
    {
        // Start sweep if inProgress, or next if continuous is on,
        // shows up as UCAL operation in the status register.
        //OPC behaviors are different between PXA, MXA, and PSA
        //MXA and PXA: *OPC? treated as BLOCKING command; *OPC is not consistent
        //PSA: *OPC? is non-BLOCKING if it was following INIT
        //We have decided to do the following for INIT OPC behavior (if waitForOPC = true):
        //PSA: INIT then OPC
        //PXA/MNGO: INIT then *OPC? 
        Host.WriteDevice("INIT");
        if (waitForOPC)
            ((IInstrument)Host).OperationComplete();
    }

    public virtual void RestartMeasurement()
    {
        // Start sweep if inProgress... Expects a new trigger event before measuring
        // For exampling like burst trigger, it will stay at IDLE.
        Host.WriteDevice("INIT:REST");
    }

    public virtual void PreselectorCenter()
    {
        // Preselector Center instrument front/back panel view of RF Input
        Host.WriteDevice(":POW:RF:PCEN");
        // Wait for preselector open-loop centering to complete
        ((IInstrument)Host).OperationComplete();
    }


    /// <summary>
    /// Moves the center of the screen to the current marker
    /// </summary>
    public virtual void MarkerToCenter()
    {
        Host.WriteDevice("CALC:MARK:CENT");
    }
    /// <summary>
    /// Moves the center of the marker to the indicated position, defaults to units of Hz
    /// Does nothing for PXA
    /// </summary>
    public virtual void MarkerToXPosition(double position)
    {
        Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "CALC:MARK:X {0}",position));
    }
    public virtual void MarkerToPeak()
    {
        Host.WriteDevice("CALC:MARK:PEAK:SEAR:MODE MAX");
        Host.WriteDevice("CALC:MARK:MAX");
    }


    public virtual void MarkerToParameterPeak()
    {
        // added the following mode switch to setup parameter range maximum search
        Host.WriteDevice("CALC:MARK:PEAK:SEAR:MODE PAR");
        Host.WriteDevice("CALC:MARK:MAX");
    }

    public virtual void MarkerToNextPeakLeft()
    {
        Host.WriteDevice("CALC:MARK:MAX:LEFT");
    }

    /// <summary>
    /// parameter search should not be affected for this function for searching in mode of max/min or peak.
    /// </summary>
    public virtual void MarkerToNextPeak()
    {
        Host.WriteDevice("CALC:MARK:MAX:NEXT");
    }

    // [Runtime error -240, "Data corrupt or stale"] was returned when issuing ":CALC:MARK:MAX:NEXT 51; Y?;" by OBT. left/right works fine.
    public virtual void MarkerToNextPeakRight()
    {
        Host.WriteDevice("CALC:MARK:MAX:RIGHT");
    }
    /// <summary>
    /// Reads the value at the marker according to the defined marker mode
    /// </summary>
    public virtual double MarkerRead()
    {
        // Frequency-count mode reads the counted X value instead of Y. A null or unset type falls
        // to the Y read.
        switch (mMarkerType)
        {
            case "FrequencyCount":
                return Convert.ToDouble(Host.QueryDevice("CALC:MARK:FCO:X?"), CultureInfo.InvariantCulture);
            default:
                return Convert.ToDouble(Host.QueryDevice("CALC:MARK:Y?"), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Reads the X-axis value at the marker according to the defined marker mode
    /// </summary>
    public virtual double MarkerReadXAxis()
    {
       switch (mMarkerType)
        {
            case "FrequencyCount":
                return Convert.ToDouble(Host.QueryDevice("CALC:MARK:FCO:X?"), CultureInfo.InvariantCulture);
            default:
                return Convert.ToDouble(Host.QueryDevice("CALC:MARK:X?"), CultureInfo.InvariantCulture);
        }

    }

    /// <summary>
    /// Sets the band-power marker span. On PSA, start and stop become trace point indices clamped
    /// to [0, SweepNumPoints]. Other models are sent start and stop directly as band edges.
    /// </summary>
    public virtual void MarkerSetBand(double start, double stop)
    {
        if (ModelType == SpecAnalyzerModelType.PSA)
        {
            double startPt, stopPt;
            if (FrequencySpan_MHz == 0) //zero span version
            {
                // Zero span maps time to points. For example, with a 1 s sweep and 1001 points,
                // start = 0.05 s gives point 50.05 and stop = 0.95 s gives point 950.95. Auto sweep
                // time reads 0 and gives no time axis, so the band then covers the whole trace.
                double sweepTime_s = SweepTime_s;
                if (sweepTime_s == 0)
                {
                    startPt = 0.0;
                    stopPt = SweepNumPoints;
                }
                else
                {
                    startPt = Math.Max(0.0, (start / sweepTime_s) * SweepNumPoints);
                    stopPt = Math.Min(SweepNumPoints, (stop / sweepTime_s) * SweepNumPoints);
                }
            }
            else
            {
                // This is the left edge of the sweep in Hz. For example, centre 1000 MHz and span
                // 10 MHz gives 995e6 Hz, so start = 996e6 lands at point 0.1 × SweepNumPoints.
                double startFreqHz = (Frequency_MHz - (FrequencySpan_MHz / 2.0)) * 1e6;
                startPt = Math.Max(0.0, ((start - startFreqHz) / (FrequencySpan_MHz * 1e6)) * SweepNumPoints);
                stopPt = Math.Min(SweepNumPoints, ((stop - startFreqHz) / (FrequencySpan_MHz * 1e6)) * SweepNumPoints);
            }
            //PXA and MXA does infinite points ahead of time we can set the marker X position
            //PSA has a specified number of points; 
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "CALC:MARK:X:POS:STOP {0}", stopPt));
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "CALC:MARK:X:POS:START {0}", startPt));

        }
        else
        {
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "CALC:MARK:FUNC:BAND:RIGH {0}", stop));
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "CALC:MARK:FUNC:BAND:LEFT {0}", start));
        }

    }

    /// <summary>
    /// Preset (send *RST) the instrument to its default state.  This does a number of things.
    /// Here's an important list:
    ///     1. Sets the internal reference output to on (10 MHz output on the rear panel)
    ///         
    /// </summary>
    public virtual void Preset()
    {
        // The interface is cleared first so a stale partial reply cannot be mixed into the preset
        // sequence.
        Host.InstrumentDirectIO.Clear();
        //Just in case... engineering wanted to set the instrument to the spectrum analyzer
        //app before sending the *RST.  Probably a good idea... although it't not a firm 
        //requirement for anything we need to set on it.
        Host.WriteDevice("INST:SEL SA");
        //PXA and PSA require instrument selection and operation complete before RST, because you can't send commands
        //to the instrument on mode change.
        Host.WriteDevice(":SYSTem:PRESet");
        //For the instrument preset, we want the internal 10 (MHz) port to be on since most devices
        //are using it.
        InternalReferenceOutState = true;
        ((IInstrument)Host).OperationComplete();
    }
    /// <summary>
    /// The presets the instrument to factory defaults, this was added for 2 reasons.  1 was the nagging feeling
    /// the our preset is different from the "engineering" preset.  Second was to make sure the instrument
    /// would appraoch the "360"/"260" specifications.
    /// </summary>
    public virtual void InstrumentPreset()
    {
        Host.InstrumentDirectIO.Clear();
        Host.WriteDevice("INST:SEL SA"); //send this so factory preset return to SA Mode
        Host.WriteDevice("SYST:PRES:TYPE FACTORY"); //just send this command and skip the *RST stuff.
        // There is a fixed 5 s pause after the factory preset before waiting for completion.
        MiscUtils.sleep(5000);
        ((IInstrument)Host).OperationComplete();

        //Easy to forget, that after you wipe a recall register and you are wiping this instrument state state it'll
        //be off on the next time.
        InternalReferenceOutState = true;

    }

    /// <summary>
    /// Initiate an alignment type of operation on the instrument. Most commonly used as
    /// align type of "RF", running a RF alignments only. By default it runs all.
    /// </summary>
    /// <param name="type"></param>
    /// <returns>Get if alignment is successful</returns>
    public virtual bool Align(String type)
    {
        // Single alignments wait a fixed 30 s and then read the query reply. "ALL" waits inside
        // RunAllAlignments and skips both. "ON" and "OFF" are not queries, so there is nothing to
        // read.
        int alignDelay = 30000;
        switch (type)
        {
            case "ALL":
                RunAllAlignments();
                alignDelay = 0;
                break;
            case "RF":
                Host.WriteDevice("CAL:RF?"); // Run RF Alignment only
                break;
            case "IF":
                Host.WriteDevice("CAL:IF?"); // Run IF Alignment only
                break;
            case "ADC":
                Host.WriteDevice("CAL:ADC?"); // Run ADC Alignment only
                break;
            case "IF_FLATNESS":
                Host.WriteDevice("CAL:FLAT:IF?"); // Run IF Flataness Alignment only
                break;
            case "SYS_GAIN":
                Host.WriteDevice("CAL:GAIN:CSYS?"); // Run System Gain Alignment only
                break;
            case "OFF":
                Host.WriteDevice("CAL:AUTO OFF");
                alignDelay = 0;
                break;
            case "ON":
                Host.WriteDevice("CAL:AUTO ON");
                alignDelay = 0;
                break;
            default:
            Host.WriteDevice("CAL:ALL?"); // Run Full/Wizard Alignment
                break;
        }

        // allow time for alignment... might take longer
        // when we have only 1 alignment to do
        // Some instruments have a calibration routine that takes more than 30 seconds on slower instrumentation (MXA)
        // This would create a timeout error.   Eng suggestion to let it run on for a bit longer.
        if (type != "ALL")
        {
            Thread.Sleep(alignDelay);

            //read back results
            if (type != "OFF" && type !="ON")
            { Host.ReadDevice();}
        }

        //Don't use a modal command bit since the LCI is about to go and check the error queue anyway
        return true;
    }

    /// <summary>
    /// Runs the full alignment on the instrument.  This is truer on PXA and MXA than on PSA because of the "NEW" alignment process
    /// being different for PSA.
    /// </summary>
    /// <returns>True if the alignment was successful</returns>
    private bool RunAllAlignments()
    {
        // N9030 models wait 150 s and all other models wait 60 s, both blocking the thread. The
        // reply is read afterwards so it does not pollute later reads.
        int alignDelay = 30000;
        if (((IInstrument)Host).ModelNumber.Contains("N9030"))
        {
            alignDelay = 150000;  // need at least 2 and a half minutes and we'll wait for 5
        }
        else
        {
            alignDelay = 60000;
        }
        Host.WriteDevice("CAL:ALL?");
        Thread.Sleep(alignDelay);
              
        //read back results
        Host.ReadDevice();

        // next check for failures.  Un-cached because we might have just done the alignment anyway.
        // old calibration failures
        int calQueryInt;
        // Any nonzero questionable-calibration status is treated as failure. Align discards this
        // result.
        Host.QueryDevice("STAT:QUES:CAL?", out calQueryInt);
        if (calQueryInt > 0)
        {
            return false;
        }
        return true;
    }

    
    /// <summary>
    /// Reads trace 1 as comma-separated ASCII values. The point count is queried fresh, not taken
    /// from the SweepNumPoints cache, so the array always matches the instrument's current setting.
    /// If fewer values arrive than points were reported, indexing the split array throws; the
    /// timeout is restored before that.
    /// </summary>
    public virtual double[] ReadTrace()
    {

        //Store the current timeout, because we have to read back a lot of data and we don't want
        //the interface provider time-out after 5 seconds.  It causes pain later on...
        //Update: the default timeout is the same for all instruments, if this becomes inefficient
        //it should be changed.  Callers then would have control over the timeout value.
        int oldTimeout = ((IInstrument)Host).TimeOut_ms;

        //wait for the current state to be operation complete
        ((IInstrument)Host).OperationComplete();

        int numPoints = 0;
        Host.QueryDevice("SWEEP:POINTS?", out numPoints);

        //create a data structure for the return
        double[] retValue = new double[numPoints];
        Host.WriteDevice("TRACE? TRACE1");
        //read the 1st and make a string.  It isn't guaranteed to actually be the first, though.
        string traceData = Host.ReadDevice();
        ((IInstrument)Host).TimeOut_ms = 500;
        // After the first read the timeout drops to 500 ms, and reads keep appending until one
        // throws. That exception is the only way out of the loop, so every trace read ends with at
        // least a 500 ms wait.
        while (true)
        {
            try
            {
                traceData += Host.ReadDevice();
            }
            catch
            {
                // yes... this happens.  It's what ultimately terminates the loop
                break;
            }
        }
        //reset the old time-out
        ((IInstrument)Host).TimeOut_ms = oldTimeout;

        // Chunks are joined with no separator, so a value split across two reads is glued back
        // together before splitting. For example "1.5,-2" + "0.3,4" gives 1.5, -20.3, 4.
        string[] retValueStrings = traceData.Split(",".ToCharArray());
        for (int i = 0; i < numPoints; i++)
            retValue[i] = Convert.ToDouble(retValueStrings[i], CultureInfo.InvariantCulture);

        return retValue;

    }

    /// <summary>
    /// Re-uses VerticalDivs GPIB command on ANA to set
    /// </summary>
    public virtual double YScale_dB
    {
        get
        {
            return mYscale_dB;
        }
        set 
        {
            // Per-division scale is sent only in LOG mode, checked by a live query. In LIN mode it
            // is cached without being sent.
            if (VerticalScaleType == "LOG")
                Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "DISP:WIND:TRACE:Y:PDIV {0} dB", value));
            mYscale_dB = value;
        }
    }


    /// <summary>
    /// Setup triggering for measurement
    /// </summary>
    /// <param name="triggerType">The type of trigger</param>
    /// <param name="level">Voltage / Power level at which the instrument will trigger on.
    /// Units depend on the trigger source</param>
    /// <param name="positiveSlope">Trigger on positive slope when true, trigger on negative slope when false.</param>
    /// <param name="delay_us">Delay after the trigger event before measurement in micro-seconds</param>
    public virtual void TriggerSetup(string triggerType, double? level, bool? positiveSlope, double? delay_us)
    {
        string triggerSource = "";

        switch (triggerType)
        {
            case "FreeRun":
                triggerSource = "IMM";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                break;
            case "Line":
                triggerSource = "LINE";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                break;
            case "Video":
                triggerSource = "VID"; // leaving this here just in case something, but mostly keeping it backward compatible with XsaSpectrumAnalyzer
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                // Nullable values are formatted with the invariant culture.
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV {1}", triggerSource, level));
                break;
            case "External":
                triggerSource = "EXT"; // leaving this here just in case something, but mostly keeping it backward compatible with XsaSpectrumAnalyzer
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV {1}", triggerSource, level));
                break;
            case "External1":
                triggerSource = "EXT1";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV {1}", triggerSource, level));
                break;
            case "External2":
                triggerSource = "EXT2";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV {1}", triggerSource, level));
                break;
            case "RFBurst":
            case "AbsRFBurst":
                triggerSource = "RFB";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                Host.WriteDevice(String.Format("TRIG:{0}:LEV:TYPE ABS", triggerSource));
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV:ABS {1}", triggerSource, level));
                break;
            case "RelRFBurst":
                triggerSource = "RFB";
                Host.WriteDevice("TRIG:SOUR " + triggerSource);
                Host.WriteDevice(String.Format("TRIG:{0}:LEV:TYPE REL", triggerSource));
                if (level != null)
                    Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:LEV:REL {1}", triggerSource, level));
                break;
            default:
                throw new Exception("Unknown burst type specified for XsaSpectrumAnalyzer");
        }
        if (positiveSlope != null)
        {
            if (positiveSlope.Value)
                Host.WriteDevice(String.Format("TRIG:{0}:SLOP POS", triggerSource));
            else
                Host.WriteDevice(String.Format("TRIG:{0}:SLOP NEG", triggerSource));
        }
        if (delay_us != null)
        {
            Host.WriteDevice(String.Format("TRIG:{0}:DEL:STAT 1", triggerSource));
            Host.WriteDevice(String.Format(CultureInfo.InvariantCulture, "TRIG:{0}:DEL {1} us", triggerSource, delay_us));
        }
        else
        {
            // When no delay is given, delay is disabled for every source except free run, which
            // takes no delay setting.
            if (triggerType != "FreeRun")
                Host.WriteDevice(String.Format("TRIG:{0}:DEL:STAT 0", triggerSource));
        }
 
    }


    /// <summary>
    /// Enumeration of known types of instruments
    /// </summary>
    public enum SpecAnalyzerModelType
    {
        /// <summary>PSA family</summary>
        PSA,
        /// <summary>MXA family</summary>
        MXA,
        /// <summary>PXA family</summary>
        PXA,
        /// <summary>Unknown family</summary>
        UNSUPPORTED,
        /// <summary>Unknown family</summary>
        UNKNOWN
    };

    public abstract class XsaTriggerType : SpectrumAnalyzerTriggerType
    {
        public const string External1 = "External1";
        public const string External2 = "External2";
        public const string AbsRFBurst = "AbsRFBurst";
        public const string RelRFBurst = "RelRFBurst";
    }
    public abstract class XsaRFPath : SpectrumAnalyzerRFPath
    {        
        /// <summary>
        /// Preselector Bypass. (P / M)PB
        /// </summary>
        public const string PreselectorBypass = "PreselectorBypass";
        /// <summary>
        /// Low-noise path. (M)NP
        /// </summary>
        public const string LowNoise = "LowNoise";
    }
    #endregion


    #region Host

    public IObt Host
    {
        get { return mHost; }
    }

    #endregion
}
}
