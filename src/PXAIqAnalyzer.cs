/*
 * Controls a signal analyzer's waveform measurement over SCPI, using the write and query calls of
 * InstrumentBase built on the IDirectIO passed in. Most properties read or write the instrument on
 * every access. A few keep a field with a marker value (-999, -1, 0 or null), so a reading is
 * queried once and later reads come from the field until a set replaces it. ModePreset resets the
 * instrument and these fields together, and the band marker uses the measurement time cached by
 * MeasTime_ms.
 */
using System;
using System.Globalization;
using Agilent.Etms.Drivers;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.MBO
{
    public  class PXAIqAnalyzer : InstrumentBase, IIqWaveformAnalyzer
    {
        public PXAIqAnalyzer(IDirectIO directIO)
            : base(directIO)
        { }

        /// <summary>
        /// -999 marks "not yet known" for both trigger levels. The first read queries the
        /// instrument and caches the reply, and a set replaces the cache. Setting a level of
        /// exactly -999 makes the next read query again.
        /// </summary>
        private double mVideoTriggerLevel = -999.0;
        private double mBurstAbsTriggerLevel = -999.0;
        /// <summary>
        /// The getter always queries the instrument, so this starting value is never returned.
        /// </summary>
        private string mTriggerType = "IMM";

        public double VideoTriggerLevel
        {
            get 
            {
                if (mVideoTriggerLevel == -999.0)
                    mVideoTriggerLevel = Double.Parse(QueryDevice("TRIG:VID:LEV?"), CultureInfo.InvariantCulture);
                
                return mVideoTriggerLevel;          
            }
            set 
            {
                // The level is sent with an explicit dBm unit, so -20 becomes "TRIG:VID:LEV -20
                // dBm".
                WriteDevice("TRIG:VID:LEV " + value.ToString(CultureInfo.InvariantCulture) + " dBm");
                mVideoTriggerLevel = value;
            }
        }

        public double BurstAbsTriggerLevel
        {
            get
            {
                if (mBurstAbsTriggerLevel == -999.0)
                {
                   mBurstAbsTriggerLevel = Double.Parse(QueryDevice("TRIG:RFB:LEV:ABS?"), CultureInfo.InvariantCulture);
                }
                return mBurstAbsTriggerLevel;
            }

            set
            {
                WriteDevice("TRIG:RFB:LEV:ABS " + value.ToString(CultureInfo.InvariantCulture) + " dBm");
                mBurstAbsTriggerLevel = value;
            }
        }

        public string TriggerType
        {
            get 
            {
                // Each read asks the instrument, so it returns the source the instrument reports
                // rather than the string last set.
                mTriggerType = QueryDevice("Trig:Sour?");
                return mTriggerType;
            }

            set 
            {
                // The value is sent as given, with no check or change of case.
                WriteDevice("Trig:Sour " + value);
                mTriggerType = value;
            }
        }

        public double Frequency_MHz
        {
            // The reply in Hz is converted to MHz. The setter caps at 6100 MHz and sends an MHz
            // unit, so 7000 is sent as "freq:cent 6100 MHz".
            get { return Convert.ToDouble(QueryDevice("freq:cent?"), CultureInfo.InvariantCulture) / 1e6; }
            set
            {
                value = Math.Min(value, 6100);
                WriteDevice("freq:cent " + value.ToString(CultureInfo.InvariantCulture) + " MHz");
            }
        }

        int mTimeout_ms = 0;
        public int Timeout_ms
        {
            get
            {
                // 0 means "not read yet". The first read copies the base class TimeOut_ms, and the
                // setter updates both so they match.
                if (mTimeout_ms == 0)
                {
                    mTimeout_ms = TimeOut_ms;
                }
                return mTimeout_ms;
            }
            set
            {
                TimeOut_ms = value;
                mTimeout_ms = value;
            }
        }

        public double ReferenceLevel_dBm
        {
            get
            {
                return Convert.ToDouble(QueryDevice("DISP:WAV:VIEW:WIND:TRAC:Y:RLEV?"), CultureInfo.InvariantCulture);
            }
            set
            {
                WriteDevice("DISP:WAV:VIEW:WIND:TRAC:Y:RLEV " + value.ToString(CultureInfo.InvariantCulture));
                // Levels at or below -50 turn pow:gain on with full band. For example, -60 sends
                // three commands in all, while -40 sends the level and then "pow:gain off".
                if (value <= -50)
                {
                    WriteDevice("pow:gain on");
                    WriteDevice("pow:gain:band full");
                }
                else
                {                    
                    WriteDevice("pow:gain off");
                }
            }
        }

        public bool OverloadCond
        {
            get
            {
                // True when bit 4 (value 16) of the questionable integrity condition register is
                // set. A reply of "18" gives 18 & 16 = 16, so true, and "2" gives false. A reply
                // above 32767 throws OverflowException from Convert.ToInt16.
                return (Convert.ToInt16(QueryDevice("STAT:QUES:INT:COND?")) & 16) == 16;
            }
        }

        public bool statusOperCond
        {
            get 
            {
                // True only when the operation condition register reads 0, that is, when no
                // operation bit is set.
                return  Convert.ToInt16(QueryDevice(" status:Operation:Condition?")) == 0;
            }
        }

        double mDigIfBw_kHz = -1;

        public double DigIfBw_kHz
        {
            get
            {
                // -1 means not set through this class. The device reply in Hz is then divided by
                // 1000, and a value set through the setter is returned unchanged in kHz.
                if (mDigIfBw_kHz == -1)
                    return Convert.ToDouble(QueryDevice("WAV:DIF:BAND?"), CultureInfo.InvariantCulture) / 1000;
                else
                    return mDigIfBw_kHz;
            }
            set
            {
                 // The value is sent with a kHz unit, so the cached value and the argument share
                 // one unit.
                 WriteDevice("WAV:DIF:BAND " + value.ToString(CultureInfo.InvariantCulture) + " kHz");
                 mDigIfBw_kHz = value;
            }
        }

        public int NumAverages
        {
            // The reply is parsed as a 16-bit number, so counts above 32767 throw
            // OverflowException.
            get { return Convert.ToInt16(QueryDevice("WAV:AVER:COUNT?")); }
            set { WriteDevice("WAV:AVER:COUNT " + value); }
        }

        /// <summary>
        /// Holds the last time set, in ms. It stays 0 until it is set or until BandMarkerOn derives
        /// it, and ModePreset resets it to 0. This property has no getter, and BandMarkerOn is what
        /// reads the field.
        /// </summary>
        double mMeasTime_ms = 0;
        public double MeasTime_ms
        {
            set
            {
                mMeasTime_ms = value;
                // Sent in seconds with no unit, so 20 ms becomes "WAV:SWE:TIME 0.02".
                WriteDevice("WAV:SWE:TIME " + (mMeasTime_ms / 1000).ToString(CultureInfo.InvariantCulture));
            }
        }

        bool? mSweepContinuous = null;

        public bool SweepContinuous
        {
            get
            {
                string continuous = QueryDevice("init:cont?");
                // Any reply other than "1", including "ON" or an empty string, is taken as false.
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
                // The write is skipped when the value equals the cached state. The field starts
                // unknown, so the first set is always sent.
                if (value != mSweepContinuous)
                {
                    if (value)
                    {
                        WriteDevice("init:cont on");
                    }
                    else
                    {
                        WriteDevice("init:cont off");
                    }
                    mSweepContinuous = value;
                }
            }
        }

        public string FrequencyReference
        {
            get { return QueryDevice(":SENSE:ROSC:SOUR:TYPE?"); }
            set { WriteDevice(":SENSE:ROSC:SOUR:TYPE " + value); }
        }

        bool mBandMarkerOn;
        public bool BandMarkerOn
        {
            get 
            {
                // Any reply other than "OFF" counts as on, whatever marker function is active.
                string markerFuncState = QueryDevice("CALC:WAV:MARK:FUNC?");

                if (markerFuncState == "OFF")
                    mBandMarkerOn = false;
                else
                    mBandMarkerOn = true;
                
                return mBandMarkerOn;
            }

           
            set 
            { 
                // The field is set before any command, so it stays changed even if a later write
                // or query throws.
                mBandMarkerOn  = value; 
                if(value)
                {
                    WriteDevice("CALC:WAV:MARK:FUNC BPOW");
                    // With no time from MeasTime_ms, the time is derived from the x-axis
                    // per-division value times 10 divisions. A reply of 0.002 s gives 0.02 s,
                    // stored as 20 ms.
                    if (mMeasTime_ms == 0)
                    {
                        double measTime_s = Convert.ToDouble(QueryDevice("disp:wav:view:wind:trac:x:pdiv?"), CultureInfo.InvariantCulture) * 10;
                        mMeasTime_ms = measTime_s * 1000;
                    }
                    // The band span is 95% of the measurement time, sent in seconds. For example,
                    // 20 ms gives 20 × 0.95 / 1000 = 0.019.
                    WriteDevice("CALC:WAV:MARK:FUNC:BAND:SPAN " + ((mMeasTime_ms * 0.95) / 1000).ToString(CultureInfo.InvariantCulture));
                }
                else
                    WriteDevice("CALC:WAV:MARK:FUNC OFF");
                
            
            }
        }

        bool mAdcDitherState;
        public bool AdcDitherState
        {
            get
            {
                string ditherState = QueryDevice(":WAV:ADC:DITH:AUTO?");

                // Only a reply of "1" is taken as on, and each read overwrites the field from the
                // instrument.
                if (ditherState == "1")
                    mAdcDitherState = true;
                else
                    mAdcDitherState = false;

                return mAdcDitherState;
            }

            set
            {
                mAdcDitherState = value;
                if (value)
                    WriteDevice(":WAV:ADC:DITH:AUTO 1");
                else
                    WriteDevice(":WAV:ADC:DITH:AUTO 0");
            }

        }

        bool mAutoRange;
        public bool AutoRange
        {
 

            set
            {
                mAutoRange = value;
                if (value)
                    WriteDevice("WAV:IF:GAIN:AUTO ON");
                else
                    WriteDevice("WAV:IF:GAIN:AUTO OFF");
            }
        }



        public double YScale_dB
        {
            get
            {
                return Convert.ToDouble(QueryDevice("DISP:WAV:VIEW:WIND:TRAC:Y:PDIV?"), CultureInfo.InvariantCulture); 
            }
            set
            {
                WriteDevice("DISP:WAV:VIEW:WIND:TRAC:Y:PDIV " + value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double MeanPower_dBm
        {
            get 
            {
              // FETC:WAV1? returns a comma-separated list, and field 2 (the third value) is read
              // as the mean power. A reply with fewer than three fields throws
              // IndexOutOfRangeException. Each read fetches again, so this value and
              // PkToMeanPower_dB may come from different fetches.
              string data = QueryDevice("FETC:WAV1?");
              string[] result = data.Split(',');
              return Double.Parse(result[2], CultureInfo.InvariantCulture);
            }

        }

        public double PkToMeanPower_dB
        {
            get
            {
              string data = QueryDevice("FETC:WAV1?");
              string[] result = data.Split(',');
              // Field 4, the fifth value of the reply, is the peak-to-mean ratio, so at least five
              // fields are needed.
              return Double.Parse(result[4], CultureInfo.InvariantCulture);
            }
        }


        public void InitiateMeasurement()
        {
            WriteDevice("INIT:IMM");
        }

        public void RestartMeasurement()
        {
            WriteDevice("INIT:REST");
        }

        public void MarkerSetBand(double start, double stop)
        {
            // Start and stop are sent in milliseconds, so 1.5 becomes "…LEFT 1.5 ms".
            WriteDevice(":CALC:WAV:MARK1:FUNC:BAND:LEFT " + start.ToString(CultureInfo.InvariantCulture) + " ms");
            WriteDevice(":CALC:WAV:MARK1:FUNC:BAND:RIGH " + stop.ToString(CultureInfo.InvariantCulture) + " ms");
        }

        public void ModePreset()
        {
            WriteDevice("INST:SEL BASIC");
            // Each *OPC? query waits for the command before it to finish. The mode select, preset
            // and waveform configuration therefore complete in order before the display is
            // enabled.
            QueryDevice("*OPC?");
            WriteDevice("SYST:PRES");
            QueryDevice("*OPC?");
            WriteDevice("CONF:WAV");
            QueryDevice("*OPC?");
            WriteDevice("DISP:ENAB ON");
            // These fields are reset to match the preset instrument, so values cached before the
            // preset are not reused. A 0 time makes the next band marker enable derive its time
            // again.
            mMeasTime_ms = 0;
            mAutoRange = false;
            mBandMarkerOn = false;
            mAdcDitherState = false;
            // The preset leaves the sweep continuous, so "init:cont off" is always sent.
            mSweepContinuous = true;
            SweepContinuous = false;
        }
        public double[] ReadTrace()
        {
            // Each comma-separated field of the reply becomes one element, in order. An empty
            // reply still splits into one empty field, which Double.Parse rejects with
            // FormatException.
            string data = QueryDevice("FETC:WAV2?");
            string[] result = data.Split(',');
            double[] resultNumber= new double[result.Length];

            for (int i = 0; i < result.Length; i++)
            {
                resultNumber[i] = Double.Parse(result[i], CultureInfo.InvariantCulture);
            }

            return resultNumber;
        }

        public bool TrigCont
        {
            get 
            {
                // Unlike SweepContinuous, this reads and writes the continuous state on every call
                // and keeps no field.
                string state = QueryDevice("INIT:CONT?");
                if (state == "1")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    WriteDevice("INIT:CONT ON");
                else
                    WriteDevice("INIT:CONT OFF");
            }
        }

        public double MarkerPower
        {
            get 
            {
                return Double.Parse(QueryDevice(":CALC:WAV:MARK1:Y?"), CultureInfo.InvariantCulture);
            }
        }

        #region IIQWaveformAnalyzer Members


        public string IfPath
        {
            get
            {
                return QueryDevice(":SENS:IFP?");
            }
            set
            {
                WriteDevice(":SENS:IFP " + value);
            }
        }

        public bool AttenAuto
        {
              get 
            {
                // Only a reply of "1" means automatic attenuation.
                string state = QueryDevice(":SENS:POW:RF:ATT:AUTO?");
                if (state == "1")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    WriteDevice(":SENS:POW:RF:ATT:AUTO ON");
                else
                    WriteDevice(":SENS:POW:RF:ATT:AUTO OFF");
            }
        }

        public int Attenuation
        {
            // Int32.Parse is used without a culture, so a reply with a decimal point, such as
            // "10.0", throws FormatException.
            get { return Int32.Parse(QueryDevice(":SENS:POW:RF:ATT?")); }
            set { WriteDevice(":SENS:POW:RF:ATT " + value.ToString()); }
        }

        /// <summary>
        /// Get or Set Digital Average Status
        /// </summary>
        public bool AveragingOn
        {
            get
            {
                // Any nonzero integer reply is true. A non-integer reply throws FormatException
                // from Convert.ToInt32.
                if (Convert.ToInt32(QueryDevice("SENS:WAV:AVER?")) == 0) return false; else return true;
            }
            set
            {
                if (value)
                    WriteDevice("SENS:WAV:AVER ON");
                else
                    WriteDevice("SENS:WAV:AVER OFF");
            }
        }


        public bool AdcDitherAuto
        {
            get
            {
                if (Convert.ToInt32(QueryDevice(":SENS:WAV:ADC:DITH:AUTO?")) == 0) return false; else return true;
            }
            set
            {
                if (value)
                    WriteDevice(":SENS:WAV:ADC:DITH:AUTO ON");
                else
                    WriteDevice(":SENS:WAV:ADC:DITH:AUTO OFF");
            }
        }

        public string AutoAlign
        {
            get
            {
                // Reading is not supported. A write appends the value to ":CAL:AUTO ", so "ON"
                // sends ":CAL:AUTO ON".
                throw new NotSupportedException();
            }
            set
            {
                string cmd = ":CAL:AUTO ";
                WriteDevice(cmd + value);
            }
        }

        public void OperationComplete()
        {
            // The *OPC? reply is discarded, and the query returns only once the instrument has
            // finished pending commands.
            QueryDevice("*OPC?");
        }
        #endregion

        #region ISAAlignment Members

        public void RunAlignment(string  AlignmentType)
        {
            // The type is appended to ":CAL:" unchecked, so "ALL" sends ":CAL:ALL".
            string cmd = ":CAL:" + AlignmentType;
            WriteDevice(cmd);
        }

        #endregion
    }
}
