/*
 * Two instrument drivers turn property reads and writes into command strings sent through a host
 * object. ExtSlug drives an external RF source using service commands and, for attenuation,
 * hardware latches. Its getters either query the instrument each time or return the value last
 * written. M9430xIqAnalyzer drives an IQ waveform analyzer, and many of its getters cache the
 * first instrument reply behind a sentinel value. Setters keep that cache in step, so changes made
 * to the instrument by other code are not seen. A typical measurement configures the analyzer,
 * calls InitiateMeasurement (which auto-ranges front-end gain when AutoRange is set), then reads
 * MeanPower_dBm, PkToMeanPower_dB or ReadTrace.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Diagnostics;

using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.MBO
{
    /// <summary>
    /// Driver Class For External RF Source.
    /// </summary>
    public class ExtSlug : ICrfSource
    {

        //--------------------------------------------------------------------
        #region ICrfSource Members

        private double mFrequency_MHz;
        /// <summary>
        /// The instrument works in Hz and callers work in MHz, so both the getter and the setter
        /// scale by one million.
        /// </summary>
        public double Frequency_MHz
        {
            get
            {
                // The getter always queries the instrument, so the result reflects the source
                // itself rather than the last value written.
                string data = Host.QueryDevice("SERVice:CALibrate:SOURce:FREQuency?");
                // For example, a reply of "1.5E9" parses with the invariant culture to 1.5e9 and
                // returns 1500 MHz.
                return (Convert.ToDouble(data, CultureInfo.InvariantCulture) / 1000000);
            }
            set
            {
                // For example, 1500 MHz becomes 1.5e9, which is written as a plain number of Hz.
                double freq = value * 1E+06;
                // Formatted with the invariant culture, so the decimal separator is a point
                // whatever the station's regional settings.
                Host.WriteDevice(string.Format(CultureInfo.InvariantCulture, "SERVice:CALibrate:SOURce:FREQuency {0}", freq)); // in Hz
                mFrequency_MHz = value;
            }
        }

        private double mAmplitude_dBm;
        /// <summary>
        /// The getter never queries the instrument; it returns the last value written, or 0 before
        /// any write. The setter sends the value unscaled, in dBm.
        /// </summary>
        public double Amplitude_dBm
        {
            get
            {
                return mAmplitude_dBm;
            }
            set
            {
                Host.WriteDevice(string.Format(CultureInfo.InvariantCulture, "SERVice:CALibrate:SOURce:AMPLitude {0}", value)); // real dBm
                mAmplitude_dBm = value;
            }
        }

        private bool mRFState;
        /// <summary>
        /// The flag is sent as 1 or 0. The getter only returns the last value written, or false
        /// before any write.
        /// </summary>
        public bool RFState
        {
            get
            {
                return mRFState;
            }
            set
            {
                Host.WriteDevice(string.Format("SERVice:CALibrate:SOURce:RF:STATe {0}", value ? 1 : 0));
                mRFState = value;
            }
        }




        private bool mInternalFrequencyReference;
        /// <summary>
        /// The getter queries the instrument on every read and refreshes the cached field from the
        /// reply. The setter writes the field first and then sends the command.
        /// </summary>
        public bool InternalFrequencyReference
        {
            get
            {
                // read from instrument first
                string extsrc = Host.QueryDevice("ROSC:SOUR?");

                // This is an exact string comparison, so any reply other than exactly "INT", such
                // as "EXT" or a differently cased answer, reads as external.
                if (extsrc == "INT")
                    mInternalFrequencyReference = true;
                else
                    mInternalFrequencyReference = false;
                return mInternalFrequencyReference;
            }
            set
            {
                mInternalFrequencyReference = value;
                if (value == true)
                {
                    Host.WriteDevice("ROSC:SOUR INT");
                }
                else
                {
                    Host.WriteDevice("ROSC:SOUR EXT");
                }
            }
        }

        // Hardware limit
        private double m_MaxFreqMHz;
        /// <summary>
        /// The limit is recomputed on every read from the host's option checks and is never cached
        /// between calls.
        /// </summary>
        public double MaxFrequency_MHz
        {
            get
            {
                // The options are checked in order, and H28 overrides the earlier choice. With
                // options 503 and H28 both present the result is 2800. With neither 503 nor 504
                // and no H28 it is 6000.
                if (Host.OptionPresent("503"))
                    m_MaxFreqMHz = 3600;
                else if (Host.OptionPresent("504"))
                    m_MaxFreqMHz = 3900.1;
                else
                    m_MaxFreqMHz = 6000;

                //MaxFreq now should be set to 2800MHz if Option 28 is available
                if (Host.OptionPresent("H28"))
                    m_MaxFreqMHz = 2800;

                return m_MaxFreqMHz;
            }
        }

        /// <summary>
        /// The lower limit depends only on option H28: 350 MHz when it is present, otherwise 10
        /// MHz.
        /// </summary>
        public double MinFrequency_MHz
        {
            get
            {
                if (Host.OptionPresent("H28") == true)
                    return 350;
                else
                    return 10;
            }
        }
        public bool IsDigital
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        private bool mAlcOpen;
        public bool AlcOpen
        {
            get
            {
                // The query is sent with WriteDevice and its reply is collected by the following
                // ReadDevice. These two calls must stay together and in this order.
                Host.WriteDevice("SERVice:CALibrate:SOURce:ALC:STATe?");

                // A reply of "0" (ALC off) means the loop is open. Any other reply, including an
                // unexpected one, reads as closed.
                mAlcOpen = Host.ReadDevice() == "0";

                return mAlcOpen;
            }
            set
            {
                // The mapping is inverted: AlcOpen = true sends "off" and false sends "on".
                Host.WriteDevice("SERVice:CALibrate:SOURce:ALC:STATe " + (value ? "off":"on"));
                mAlcOpen = value;
            }
        }

        /// <summary>
        /// Each read samples the ALC loop voltage and compares its magnitude with the threshold, so
        /// large readings of either sign count as unleveled.
        /// </summary>
        public bool Unleveled
        {
            get
            {
                double unleveledThreshold = 10;
                double voltage = Host.ReadAbus("ABUS_ALC_LOOP_INT", 1, 0.0, 3.0); // unit: V
                // For example, -12 V and 12 V both return true, while 9.9 V returns false.
                return (Math.Abs(voltage) > unleveledThreshold);
            }
        }

        public bool AlcHold
        {
            get { throw new Exception("feature not implemented"); }
            set { throw new Exception("feature not implemented"); }
        }

        public string AlcPowerSearchRef
        {
            get { throw new Exception("feature not implemented"); }
            set { throw new Exception("feature not implemented"); }
        }

        public double BBFreqOffset
        {
            get { throw new Exception("feature not implemented"); }
            set {
                // The value is appended with the invariant culture's number format and no unit, so
                // the instrument's default unit applies.
                Host.WriteDevice("SERVice:PRODuction:CALibrate:SOURce:FREQuency:OFFSet "+value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The getter returns only the last value written, 0 before any write.
        /// </summary>
        private double mSynthFrequency_MHz;
        //the synthesizer frequency
        public double SynthFrequency_MHz
        {
            get
            {
                return mSynthFrequency_MHz;
            }
            // Unlike Frequency_MHz, the value is formatted and sent without scaling to Hz.
            set
            {
                // set RF system in SMM mode
                Host.WriteDevice(string.Format(CultureInfo.InvariantCulture, "SERVice:CALibrate:SOURce:SFREQuency {0}", value));
                mSynthFrequency_MHz = value;
            }
        }

        /// <summary>
        /// To control digital modulation of N5182B. Used with AwgPlayer and for interference
        /// </summary>
        private bool mDigModState;
        public bool DigModState
        {
            get
            {
                // Same write-then-read pattern as AlcOpen: the query is written, then the reply is
                // collected with ReadDevice.
                Host.WriteDevice(":SOURce:RADio:ARB:STATe?");

                // Only a reply of exactly "1" counts as on. The setter sends the words on and off
                // rather than 1 and 0.
                mDigModState = Host.ReadDevice() == "1";

                return mDigModState;
            }
            set
            {
                Host.WriteDevice(":SOURce:RADio:ARB:STATe " + (value ? "on" : "off"));
                mDigModState = value;
            }
        }

        private bool mAttenHoldState;
        /// <summary>
        /// Not supported on AWG external slug, but should be called anyway. No effect.
        /// </summary>
        public bool AttenHoldState
        {
            get
            {
                return mAttenHoldState;
            }
            set
            {
                // The flag is sent as 1 or 0. The getter returns the cached value without
                // querying.
                Host.WriteDevice(string.Format("SERVice:CALibrate:SOURce:AHOLd:STATe {0}", value ? 1 : 0));
                mAttenHoldState = value;
            }
        }

        /// <summary>
        /// Not supported on AWG external slug, but should be called anyway. No effect.
        /// </summary>
        public int AttenStep
        {
            set 
            {
                // Both latches are unlocked before either is written and relocked at the end,
                // whichever branch runs, so the writes below happen only inside this unlock/lock
                // window.
                Host.UnlockLatch("CRFS OUTPUT_ATTEN_0");
                Host.UnlockLatch("CRFS OUTPUT_ATTEN_ROUTING_0");
                // The value -1 selects routing value 7 and leaves the attenuation latch unwritten.
                // Every other value selects routing 9 and then writes a table entry.
                if (value == -1)
                {
                    Host.WriteLatch("CRFS OUTPUT_ATTEN_ROUTING_0", 7);
                }
                else
                { 
                    Host.WriteLatch("CRFS OUTPUT_ATTEN_ROUTING_0", 9);
                    // Integer division maps the value onto table indices 0 to 60, so accepted
                    // values run from 0 to 121. For example, 10 gives index 5, the entry commented
                    // 10.0. An odd 11 also gives 5, and 120 gives 60, the last entry.
                    int stepIdx = value / 2;
                    int[] attenValues = new int[61] {1023,	//0.0
                                                    1022,	//2.0
                                                    990,	//4.0
                                                    1020,	//6.0
                                                    988,	//8.0
                                                    956,	//10.0
                                                    924,	//12.0
                                                    1016,	//14.0
                                                    984,	//16.0
                                                    952,	//18.0
                                                    920,	//20.0
                                                    888,	//22.0
                                                    856,	//24.0
                                                    824,	//26.0
                                                    792,	//28.0
                                                    1008,	//30.0
                                                    976,	//32.0
                                                    944,	//34.0
                                                    912,	//36.0
                                                    880,	//38.0
                                                    848,	//40.0
                                                    816,	//42.0
                                                    504,	//44.0
                                                    472,	//46.0
                                                    440,	//48.0
                                                    408,	//50.0
                                                    376,	//52.0
                                                    344,	//54.0
                                                    312,	//56.0
                                                    280,	//58.0
                                                    496,	//60.0
                                                    464,	//62.0
                                                    432,	//64.0
                                                    400,	//66.0
                                                    368,	//68.0
                                                    336,	//70.0
                                                    304,	//72.0
                                                    272,	//74.0
                                                    240,	//76.0
                                                    208,	//78.0
                                                    176,	//80.0
                                                    144,	//82.0
                                                    112,	//84.0
                                                    80,	    //86.0
                                                    48,	    //88.0
                                                    480,	//90.0
                                                    448,	//92.0
                                                    416,	//94.0
                                                    384,	//96.0
                                                    352,	//98.0
                                                    320,	//100.0
                                                    288,	//102.0
                                                    256,	//104.0
                                                    224,	//106.0
                                                    192,	//108.0
                                                    160,	//110.0
                                                    128,	//112.0
                                                    96,	    //114.0
                                                    64,	    //116.0
                                                    32,	    //118.0
                                                    0	    //120.0
                                                    };
                    // The entry is written as a raw latch value. The table order follows the dB
                    // values in its comments, not the numeric size of the entries.
                    Host.WriteLatch("CRFS OUTPUT_ATTEN_0", attenValues[stepIdx]);
                }
                Host.LockLatch("CRFS OUTPUT_ATTEN_0");
                Host.LockLatch("CRFS OUTPUT_ATTEN_ROUTING_0");
            }
        }

        public void SetVernier(VernierLevelEnum vernier)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public double GetVernier(VernierLevelEnum vernier)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DoPowerSearch()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        /// <summary>
        /// Only the host is stored. No command is sent until a property or method is used.
        /// </summary>
        public ExtSlug(IObt host)
        {
            mHost = host;
        }

        private IObt mHost;
        public IObt Host
        {
            get { return mHost; }
        }

    }
    //===========================================================================
    /// <summary>
    /// Driver class for M9430xA IQ_analyzer.
    /// </summary>
    public class M9430xIqAnalyzer : IIqWaveformAnalyzer
    {
        /// <summary>
        /// Every analyzer command and latch access goes through this host. The Host property
        /// exposes the same object.
        /// </summary>
        private IM9430xDutDriver mHost;

        /// <summary>
        /// A value of 0 means the frequency has not been read yet. The getter queries once, caches
        /// the result and then returns the cache, so a real center frequency of 0 would be
        /// re-queried on each read.
        /// </summary>
        private double mFrequency_MHz = 0;
        public double Frequency_MHz
        {
            get
            {
                if (mFrequency_MHz == 0)
                {
                    // Parsed with the invariant culture, as in the source driver, and converted
                    // from Hz to MHz.
                    mFrequency_MHz = Double.Parse(mHost.QueryDevice(":SENS:FREQ:CENT?"), CultureInfo.InvariantCulture) / 1000000;
                }
                return mFrequency_MHz;
            }
            set
            {
                // The unit is appended, so no scaling is needed. For example, 1500 becomes
                // ":SENS:FREQ:CENT 1500 MHz".
                mHost.WriteDevice(":SENS:FREQ:CENT " + value.ToString(CultureInfo.InvariantCulture) + " MHz");
                mFrequency_MHz = value;
            }
        }

        private int mTimeout_ms = 0;
        public int Timeout_ms
        {
            get
            {
                // The timeout comes from the host's TimeOut_ms property, not from an instrument
                // query. It is cached on first read while the value is 0.
                if (mTimeout_ms == 0)
                {
                    mTimeout_ms = mHost.TimeOut_ms;
                }
                return mTimeout_ms;
            }
            set
            {
                // The host is updated before the cache, so the two agree after a successful set.
                mHost.TimeOut_ms = value;
                mTimeout_ms = value;
            }

        }

        /// <summary>
        /// Null means the state is unknown. The getter fills it from every query, and the setter
        /// compares against it.
        /// </summary>
        private bool? mSweepContinuous = null;
        public bool SweepContinuous
        {
            get
            {
                // The getter always queries and overwrites the cache. Only a reply of exactly "1"
                // counts as continuous.
                string continuous = mHost.QueryDevice("init:cont?");
                if (continuous == "1")
                {
                    mSweepContinuous = true;
                }
                else
                {
                    mSweepContinuous = false;
                }
                return mSweepContinuous.Value;
            }
            set
            {
                // The write is skipped when the value matches the cache, which starts unknown, so
                // the first set is always sent.
                if (value != mSweepContinuous)
                {
                    if (value == true)
                    {
                        mHost.WriteDevice("init:cont on");

                    }
                    else
                    {
                        mHost.WriteDevice("init:cont off");
                    }
                }
                // The cache is updated even when the write was skipped because the values matched.
                mSweepContinuous = value;
            }
        }

        /// <summary>
        /// -999 marks the level as not yet read. The getter queries once, and the setter sends the
        /// value with a dBm suffix and caches it.
        /// </summary>
        private double mVideoTriggerLevel = -999;
        public double VideoTriggerLevel
        {
            get
            {
                if (mVideoTriggerLevel == -999)    // -999 out of display range
                    mVideoTriggerLevel = Double.Parse(mHost.QueryDevice("TRIG:VID:LEV?"), CultureInfo.InvariantCulture);
                return mVideoTriggerLevel;
            }
            set
            {
                mHost.WriteDevice("TRIG:VID:LEV " + value.ToString(CultureInfo.InvariantCulture) + " dBm");
                mVideoTriggerLevel = value;
            }
        }

        /// <summary>
        /// This uses the same -999 caching scheme as VideoTriggerLevel, applied to the absolute RF
        /// burst trigger level.
        /// </summary>
        private double mBurstAbsTriggerLevel = -999;
        public double BurstAbsTriggerLevel
        {
            get
            {
                if (mBurstAbsTriggerLevel == -999)    // -999 out of display range
                    mBurstAbsTriggerLevel = Double.Parse(mHost.QueryDevice("TRIG:RFB:LEV:ABS?"), CultureInfo.InvariantCulture);
                return mBurstAbsTriggerLevel;
            }
            set
            {
                mHost.WriteDevice("TRIG:RFB:LEV:ABS " + value.ToString(CultureInfo.InvariantCulture) + " dBm");
                mBurstAbsTriggerLevel = value;
            }
        }

        /// <summary>
        /// Property for trigger type on the analyzer. Can be IMM (free run) or IF (IF power =video trigger)
        /// </summary>
        private string mTriggerType = "IMM";
        public string TriggerType
        {
            get
            {
                // The trigger source is queried on every read, so the initial "IMM" in the field
                // is replaced by the first reply.
                mTriggerType = mHost.QueryDevice("Trig:WAV:Sour?");
                return mTriggerType;
            }
            set
            {
                // The value is sent verbatim, with no validation, after a single space.
                mHost.WriteDevice("Trig:WAV:Sour " + value);
                mTriggerType = value;
            }
        }

        private double mReferenceLevel_dBm = -999;
        public double ReferenceLevel_dBm
        {
            get
            {
                if (mReferenceLevel_dBm == -999)    // -999 out of display range
                    mReferenceLevel_dBm = Double.Parse(mHost.QueryDevice(":DISP:WAV:VIEW:WIND:TRAC:Y:RLEV?"), CultureInfo.InvariantCulture);
                return mReferenceLevel_dBm;
            }
            set
            {
                // The value is sent with a dBm suffix. The getter then serves the cached value
                // without querying.
                mHost.WriteDevice(":DISP:WAV:VIEW:WIND:TRAC:Y:RLEV " + value.ToString(CultureInfo.InvariantCulture) + " dBm");
                mReferenceLevel_dBm = value;
            }
        }

        private double mDigIfBw_kHz = 0;
        public double DigIfBw_kHz
        {
            get
            {
                // A value of 0 means not yet read. The instrument reports Hz, so a reply of "1E6"
                // becomes 1000 kHz.
                if (mDigIfBw_kHz == 0)
                    mDigIfBw_kHz = Double.Parse(mHost.QueryDevice(":SENS:WAV:DIF:BAND?"), CultureInfo.InvariantCulture) /1000;
                return mDigIfBw_kHz;
            }
            set
            {
                // The value goes out in kHz by suffix, so it is not scaled back to Hz.
                mHost.WriteDevice(":SENS:WAV:DIF:BAND " + value.ToString(CultureInfo.InvariantCulture) + " kHz");
                mDigIfBw_kHz = value;
            }
        }

        private double mMeasTime_ms = 0;
        public double MeasTime_ms
        {
            get
            {
                // A value of 0 means not yet read. The reply is in seconds and is scaled to ms, so
                // "0.01" becomes 10 ms. BandMarkerOn can also fill this cache.
                if (mMeasTime_ms == 0)
                    mMeasTime_ms = Double.Parse(mHost.QueryDevice(":SENS:WAV:SWE:TIME?"), CultureInfo.InvariantCulture) * 1000;
                return mMeasTime_ms;
            }
            set
            {
                // The value is sent with an ms suffix and cached, so a later BandMarkerOn set uses
                // it directly.
                mHost.WriteDevice(":SENS:WAV:SWE:TIME " + value.ToString(CultureInfo.InvariantCulture) + " ms");
                mMeasTime_ms = value;
            }
        }

        /// <summary>
        /// On/off for avaraging
        /// </summary>
        public bool AveragingOn
        {
            get
            {
                // The reply is converted to an integer, so any non-zero value means averaging is
                // on. A non-numeric reply makes Convert throw a FormatException.
                int avOn = Convert.ToInt32(mHost.QueryDevice("SENS:WAV:AVER?"));
                if (avOn == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value == true)
                    mHost.WriteDevice("SENS:WAV:AVER ON");
                else
                    mHost.WriteDevice("SENS:WAV:AVER OFF");
            }
        }

        public bool OverloadCond
        {
            get
            {
                Int16 cond = System.Convert.ToInt16(mHost.QueryDevice("STAT:QUES:INT:COND?"));
                // Only bit 4 (0x0010) of the condition register is tested. For example, 19 (0x13)
                // gives true and 15 (0x0F) gives false.
                return ((cond & 0x0010) == 0x0010);
            }
        }

        /// <summary>Returns analyzer condition
        /// <para>Returns true if analyzer is idle</para></summary>
        private int mCond = 0;
        public bool statusOperCond
        {
            get
            {
                // The raw condition value is kept in mCond. Only a value of 0, meaning no
                // operation bit set, is reported as idle.
                mCond = System.Convert.ToInt16(mHost.QueryDevice(" status:Operation:Condition?"));
                return (mCond == 0);
            }
        }

        private int mNumAverages = 0;
        public int NumAverages
        {
            get
            {
                // A value of 0 means not yet read, so a count of 0 is re-queried on every read.
                if (mNumAverages == 0) mNumAverages = Int32.Parse(mHost.QueryDevice(":SENS:WAV:AVER:COUN?"));
                return mNumAverages;
            }
            set
            {
                // The integer count is sent with no unit and then cached.
                mHost.WriteDevice(":SENS:WAV:AVER:COUN " + value.ToString());
                mNumAverages = value;
            }
        }

        public bool AttenAuto
        {
            get
            {
                // Only an exact "AUTO" reply reads as automatic. Anything else, such as "MAN",
                // reads as manual.
                if (mHost.QueryDevice("SERV:PROD:POW:RF:FEND:GAIN:MODE?") == "AUTO")
                    return true;
                else
                    return false;

            }
            set
            {
                if (value == true)
                    mHost.WriteDevice("SERV:PROD:POW:RF:FEND:GAIN:MODE AUTO");
                else
                    mHost.WriteDevice("SERV:PROD:POW:RF:FEND:GAIN:MODE MAN");
            }
        }

        /// <summary>
        /// -2 marks the gain as not yet read. The getter queries once and then serves the cache.
        /// </summary>
        private int mAttenuation = -2;
        public int Attenuation
        {
            get
            {
                if (mAttenuation == -2)
                {
                    string atten = mHost.QueryDevice("SERV:PROD:POW:RF:FEND:GAIN?");
                    mAttenuation = Int32.Parse(atten);
                }
                return mAttenuation;
            }
            set
            {
                // -1 is accepted but not sent to the instrument. It is still cached, so a later
                // read returns -1 without querying.
                if (value != -1)
                    mHost.WriteDevice("SERV:PROD:POW:RF:FEND:GAIN " + value.ToString());
                mAttenuation = value;
            }
        }

        private string mFrequencyReference = "";
        public string FrequencyReference
        {
            get
            {
                // The reference source is queried only until a value has been cached. After that,
                // reads return the cached value.
                if (mFrequencyReference == "")
                    mFrequencyReference = mHost.QueryDevice(":SENS:ROSC:SOUR?");
                return mFrequencyReference;
            }
            set
            {
                // The value is sent verbatim and cached. A value of "INT" or "EXT" uses the same
                // words the source driver uses.
                mHost.WriteDevice(":SENS:ROSC:SOUR " + value);
                mFrequencyReference = value;
            }
        }

        #region timing analyzer
        // analyzer marker on/off
        private bool mBandMarkerOn = false;
        public bool BandMarkerOn
        {
            get
            {
                // read from instrument first
                string markerOn = Host.QueryDevice("CALC:WAV:MARK:FUNC?");
                // The marker function is queried on every read. Any reply other than exactly
                // "OFF", such as "BPOW", reads as on.
                if (markerOn == "OFF")
                    mBandMarkerOn = false;
                else
                    mBandMarkerOn = true;

                return mBandMarkerOn;
            }
            set
            {
                // The cached flag is set before the commands are sent.
                mBandMarkerOn = value;
                if (value == true)
                {
                    Host.WriteDevice("CALC:WAV:MARK:FUNC BPOW");
                    // The band span is based on the measurement time. If MeasTime_ms has never
                    // been set or read, that time is derived from the display's x scale and stored
                    // in the shared cache.
                    if (mMeasTime_ms == 0)
                    {
                        // the x scale per division is 1/10th of the total range
                        double measTime_s = Convert.ToDouble(Host.QueryDevice("disp:wav:view:wind:trac:x:pdiv?"), CultureInfo.InvariantCulture) * 10;
                        // For example, a per-division reply of 0.001 s gives 0.01 s, which is
                        // stored as 10 ms.
                        mMeasTime_ms = measTime_s*1000;
                    }
                    // set band marker to mbo
                    // use less amount of ms (95%) as band power marker range; otherwise it always got a warning from instrument firmware
                    Host.WriteDevice("CALC:WAV:MARK:FUNC:BAND:SPAN " + (mMeasTime_ms * 0.95 / 1000).ToString(CultureInfo.InvariantCulture));

                }
                else
                    Host.WriteDevice("CALC:WAV:MARK:FUNC OFF");
            }
        }

        //analyzer adc dither on/off
        public bool AdcDitherAuto
        {
            get
            {
                // Any non-zero integer reply means automatic dither is on.
                int ditherAutoOn = Convert.ToInt32(mHost.QueryDevice(":SENS:WAV:ADC:DITH:AUTO?"));
                if (ditherAutoOn == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value == true)
                    mHost.WriteDevice(":SENS:WAV:ADC:DITH:AUTO ON");
                else
                    mHost.WriteDevice(":SENS:WAV:ADC:DITH:AUTO OFF");
            }
        }

        public bool AdcDitherState
        {
            get
            {
                // This reads the dither state itself, separate from its automatic mode above. Any
                // non-zero reply means on.
                int ditherOn = Convert.ToInt32(mHost.QueryDevice(":SENS:WAV:ADC:DITH?"));
                if (ditherOn == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value == true)
                    mHost.WriteDevice(":SENS:WAV:ADC:DITH ON");
                else
                    mHost.WriteDevice(":SENS:WAV:ADC:DITH OFF");
            }
        }
        /// <summary>
        /// This is only a local flag that is never sent to the instrument. InitiateMeasurement
        /// checks it to decide whether to auto-range gain first.
        /// </summary>
        private bool mAutoRange = false;
        public bool AutoRange
        {
            get
            {
                return mAutoRange;
            }
            set
            {
                mAutoRange = value;
            }
        }
        #endregion

        public double YScale_dB
        {
            get
            {
                // The y scale per division is queried on every read and is not cached.
                return Double.Parse(mHost.QueryDevice(":DISP:WAV:VIEW:WIND:TRAC:Y:PDIV?"), CultureInfo.InvariantCulture);
            }
            set
            {
                mHost.WriteDevice(":DISP:WAV:VIEW:WIND:TRAC:Y:PDIV " + value.ToString(CultureInfo.InvariantCulture) + " dB");
            }
        }

        public double MeanPower_dBm
        {
            get
            {
                // Each read triggers its own fetch of the comma-separated waveform results. The
                // mean power is the third field (index 2), so a reply with fewer than three fields
                // throws.
                string values = mHost.QueryDevice("FETC:WAV1?");
                string[] valArr = values.Split(',');
                return Double.Parse(valArr[2], CultureInfo.InvariantCulture);
            }
        }

        public double PkToMeanPower_dB
        {
            get
            {
                string values = mHost.QueryDevice("FETC:WAV1?");
                string[] valArr = values.Split(',');
                // The peak-to-mean ratio is the fifth field (index 4) of a fresh fetch, separate
                // from the fetch MeanPower_dBm makes.
                return Double.Parse(valArr[4], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Waits for the current operation to complete
        /// </summary>
        /// <returns></returns> 
        public void OperationComplete()
        {
            // The *OPC? query returns only once pending operations finish, so the call blocks
            // until then. The reply is discarded.
            mHost.QueryDevice("*OPC?");
        }

        /// <summary>
        /// This performs a two-pass front-end gain search. With RF correction off, it measures at
        /// gain -44, aims the result at -10 dBm, and writes a gain rounded to an even step. If the
        /// needed change is too large, it re-measures at gain 2 and computes the final gain from
        /// that pass. Correction is turned back on once the final gain is written.
        /// </summary>
        private void AutoRangeFeGain()
        {
            mHost.WriteLatch("Receiver UseRfCorrection", 0);
            // This goes through the Attenuation setter, so the cache also holds -44 and later
            // reads return it without querying.
            this.Attenuation = -44;

            mHost.WriteDevice("INIT:IMM");      // Trigger a measurement

            double power = this.MeanPower_dBm;

            // This is the correction needed to bring the measured mean power to -10 dBm. A
            // measured -25.4 dBm gives 15.4.
            double deltaPower = -10 - power;
            int calcGain;
            if (deltaPower < (44 + 2))  // choosing nearest atten setting i.e deltapower = -0.7dBm, then choose atten = -44+0
            {
                // Continuing the example, (15.4 - 1) / 2 = 7.2, which rounds to 7 and doubles to
                // 14, giving a gain of -44 + 14 = -30. Math.Round rounds exact halves to even, so
                // 4.5 becomes 4.
                deltaPower = 2 * Math.Round((deltaPower - 1) / 2);  //move it down by 0.5dB so we round up instead of down
                calcGain = -44 + (int)deltaPower;
                // The result of this branch is capped at -8. Any larger computed gain is written
                // as -8.
                if (calcGain > -8) calcGain = -8;

                this.Attenuation = calcGain;

                mHost.WriteLatch("Receiver UseRfCorrection", 1);
            }
            else    // Measured power is greater than 2 + 44 dB
            {
                // A correction of 46 or more selects gain 2, followed by a second measurement.
                this.Attenuation = -44 + 46;   // max gain
                mHost.WriteDevice("INIT:IMM");      // Trigger a measurement
                power = this.MeanPower_dBm;
                deltaPower = -10 - power;

                deltaPower = 2 * Math.Round((deltaPower - 1) / 2);     //move it down by 0.5dB so we round up instead of down
                // For example, a second measurement of -15 dBm gives a correction of 5, then 2 ×
                // Round(2) = 4, so the gain becomes 6.
                calcGain = 2 + (int)deltaPower;
                // This branch caps the gain at 8, so a very low second reading, such as -55 dBm
                // (computed 46), ends at 8.
                if (calcGain > 8) calcGain = 8;

                this.Attenuation = calcGain;

                mHost.WriteLatch("Receiver UseRfCorrection", 1);
            }
        }

        public void InitiateMeasurement()
        {
            // Without auto-range, the measurement is triggered directly.
            if (!mAutoRange)
            {
                mHost.WriteDevice("INIT:IMM");      // Trigger a measurement
            }
            else
            {
                this.AutoRangeFeGain();
                // This trigger runs after the gain search, so the final measurement uses the gain
                // chosen there.
                mHost.WriteDevice("INIT:IMM");      // Trigger a measurement
            }
        }

        public void RestartMeasurement()
        {
            // INIT:REST restarts the measurement instead of starting a new immediate one.
            mHost.WriteDevice("INIT:REST");
        }


        public void MarkerSetBand(double start, double stop)
        {
            // The left and right edges of marker 1's band are sent in ms, left first, then right.
            mHost.WriteDevice(":CALC:WAV:MARK1:FUNC:BAND:LEFT " + start.ToString(CultureInfo.InvariantCulture) + " ms");
            mHost.WriteDevice(":CALC:WAV:MARK1:FUNC:BAND:RIGH " + stop.ToString(CultureInfo.InvariantCulture) + " ms");
        }

        public void ModePreset()
        {
            //--PRESET Procedure with WAIT GENERATION--
            mHost.WriteDevice("INST:SEL BASIC");                          // Switch to Basic mode, or VSA app
            // Each command in the preset sequence is followed by *OPC?, so the next command is not
            // sent until the previous one has finished.
            mHost.QueryDevice("*OPC?");                             // Wait until analyzer has switched mode

            mHost.WriteDevice("SYST:PRES");                               // Preset
            // The preset comes after the mode switch, so it applies to the mode that was just
            // selected.
            mHost.QueryDevice("*OPC?");                             // Wait until basic or vsa mode is preset 

            mHost.WriteDevice("CONF:WAV");                                // Initialize Waveform measurement
            // The waveform measurement is configured last, after the preset, because a later
            // preset would reset it.
            mHost.QueryDevice("*OPC?");                             // Wait for waveform measurement mode init to complete

            // set IF path to 160MHz, default
            mHost.WriteLatch("Receiver_UseShiftIF", 0);
        }

        public double[] ReadTrace()
        {
            // The trace is a single comma-separated reply. Each field is parsed with the invariant
            // culture, in order.
            string voltageData = mHost.QueryDevice("FETC:WAV2?");
            string[] voltageDataParsed = voltageData.Split(',');
            // The array has one entry per field. For example, "0.1,-0.2,0.3" gives three values.
            // An empty field, such as from a trailing comma, makes Double.Parse throw.
            double[] iqData = new double[voltageDataParsed.Length];

            for (int i = 0; i < voltageDataParsed.Length; i++)
            {
                iqData[i] = Double.Parse(voltageDataParsed[i], CultureInfo.InvariantCulture);
            }
            return iqData;
        }

        /// <summary>
        /// TrigCont sends the same commands as SweepContinuous but never updates that property's
        /// cache. A later SweepContinuous set can therefore skip its write when the stale cache
        /// matches the new value.
        /// </summary>
        public bool TrigCont
        {
            get
            {
                // The instrument answers 1 or 0, as SweepContinuous reads the same query.
                if (mHost.QueryDevice("INIT:CONT?") == "1")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    mHost.WriteDevice("INIT:CONT ON");
                else
                    mHost.WriteDevice("INIT:CONT OFF");
            }
        }

        public double MarkerPower
        {
            get
            {
                // Marker 1's y value is queried on every read and is not cached.
                return Double.Parse(mHost.QueryDevice(":CALC:WAV:MARK1:Y?"), CultureInfo.InvariantCulture);
            }
        }

        private string mIfPath = "";
        public string IfPath
        {
            get
            {
                // Until a value is cached, the getter reads the IF filter latch once and maps 0 to
                // 3 onto B160M, B80M, B40M and B15M.
                if (mIfPath == "")
                {
                    int ifPath = System.Convert.ToInt32(mHost.ReadLatch("Receiver IfFilter"));
                    switch (ifPath)
                    {
                        case 0:
                            mIfPath = "B160M";
                            break;
                        case 1:
                            mIfPath = "B80M";
                            break;
                        case 2:
                            mIfPath = "B40M";
                            break;
                        case 3:
                            mIfPath = "B15M";
                            break;
                        default:
                            // A latch value outside 0 to 3 throws, and no value is cached.
                            throw new Exception("Dut returns invalid IF path");
                    }
                }
                return mIfPath;
            }
            set
            {
                string latch = "Receiver IfFilter";
                // The setter applies the same name-to-number mapping as the getter, in the
                // opposite direction, and throws for any other string.
                mIfPath = value;
                switch (mIfPath)
                {
                    case "B160M":
                        mHost.WriteLatch(latch, 0);
                        break;
                    case "B80M":
                        mHost.WriteLatch(latch, 1);
                        break;
                    case "B40M":
                        mHost.WriteLatch(latch, 2);
                        break;
                    case "B15M":
                        mHost.WriteLatch(latch, 3);
                        break;
                    default:
                        throw new Exception("Invalid IF path setting");
                }
            }
        }

        /// <summary>
        /// The analyzer automatically adjust its internal state and return the IF and RF levels with the best measurement accuracy
        /// </summary>
        public string AutoAlign
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }

            set
            {
                string autoAlignCmd = ":CAL:AUTO ";
                // The value is appended raw after a space, so callers supply the instrument's own
                // keyword.
                mHost.WriteDevice(autoAlignCmd + value);
            }
        }

        /// <summary>
        /// Execution of alignment procedure, no wait for complete
        /// </summary>
        /// <param name="AlignmentType">can be IFG, TORA, or RFG.
        /// IFG: IF Flatness. Frequency response calibration
        /// TORA: Transfer, frequency response calibration; gain adjustment calibration
        /// RFG: Frequency response calibration; gain adjustment calibration</param>
        public void RunAlignment(string AlignmentType)
        {
            // For example, "RFG" becomes ":CAL:RFG". The command is sent without waiting, so a
            // caller that needs the alignment finished can follow it with OperationComplete.
            string alignCmd = ":CAL:" + AlignmentType;
            mHost.WriteDevice(alignCmd);
        }

        /// <summary>
        /// Constructor for M9430xIqAnalyzer class
        /// </summary>
        /// <param name="host">Host driver, should be a M9393xA DPD driver</param>
        public M9430xIqAnalyzer(IM9430xDutDriver host)
        {
            // Only the host is stored. All cached fields keep their sentinel values until first
            // use.
            mHost = host;
        }
        public IM9430xDutDriver Host
        {
            get { return mHost; }
        }
    }

}
