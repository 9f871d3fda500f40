/*
 * Drives a signal source through the SCPI write and query calls of the driver passed to the
 * constructor. Frequency and amplitude cache the last value and query the instrument only while
 * the cache holds 0. The RF, ARB and modulation switches only remember what was last written here
 * and never query. The ARB methods build commands around waveform or directory names put in single
 * quotes.
 */
using System;
using System.Linq;
using Agilent.Etms.Drivers;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using System.Globalization;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.Etms.MeasurementDrivers.MBO
{
    public class M9430xSource : IObtSource
    {
        #region IInstrument Members

        /// <summary>
        /// 0 marks "unknown", so the first read queries the source. The reply is in Hz, so "2.4E9"
        /// is cached as 2400 MHz.
        /// </summary>
        private double mFrequency_MHz = 0.0;
        public double Frequency_MHz
        {
            get
            {
                if (mFrequency_MHz == 0.0)
                {
                    string strSource = mHost.QueryDevice("SOURce:FREQuency?");
                    mFrequency_MHz = Convert.ToDouble(strSource, CultureInfo.InvariantCulture) / 1e6;
                }
                return mFrequency_MHz;
            }
            set
            {
                // The value is clamped at 6100 MHz and sent in Hz. For example, 2400 MHz is
                // formatted as 2400000000 using the invariant culture, as the getter parses it.
                value = Math.Min(value, 6100);

                mHost.WriteDevice(string.Format(CultureInfo.InvariantCulture, "SOURce:FREQuency {0}", value * 1e6));
                mFrequency_MHz = value;
            }
        }

        /// <summary>
        /// 0 dBm is also the "not yet read" marker, so after setting 0 dBm the next read queries
        /// the instrument again instead of using the field.
        /// </summary>
        private double mAmplitude_dBm = 0;
        public double Amplitude_dBm
        {
            get
            {
                if (mAmplitude_dBm == 0.0)
                {
                    string strAmp = mHost.QueryDevice("SOURce:POWer?");
                    mAmplitude_dBm = Convert.ToDouble(strAmp, CultureInfo.InvariantCulture);
                }
                return mAmplitude_dBm;
            }
            set
            {
                mHost.WriteDevice(string.Format(CultureInfo.InvariantCulture, "SOURce:POWer {0}", value));
                mAmplitude_dBm = value;
            }
        }

        /// <summary>
        /// Starts false and is never read from the instrument, as with ARBState and DigModState. It
        /// reflects only writes made through this object.
        /// </summary>
        private bool mRFState;
        public bool RFState
        {
            get { return mRFState; }
            set
            {
                mHost.WriteDevice(string.Format("OUTput {0}", value ? 1 : 0));
                mRFState = value;
            }
        }

        /// <summary>
        /// Both reading and writing throw.
        /// </summary>
        public double BBFreqOffset
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
               throw new NotSupportedException();
            }
        }

        private bool mARBState;
        public bool ARBState
        {
            get { return mARBState; }
            set
            {
                mHost.WriteDevice(string.Format("SOURCE:RADIO:ARB:STATE {0}", value ? 1 : 0));
                mARBState = value;
            }
        }

        private bool mDigModState;
        public bool DigModState
        {
            get { return mDigModState; }
            set
            {
                mHost.WriteDevice(string.Format("outp:mod {0}", value ? 1 : 0));
                mDigModState = value;
            }
        }
      

        #endregion

        #region IM9430xSource Members

        /// <summary>
        /// Sends two commands in order. The first loads the named waveform from the NVWFM location,
        /// and the second selects it by the same name.
        /// </summary>
        public void LoadArbWaveform(string waveformName)
        {
            mHost.WriteDevice("SOURCE:RADIO:ARB:LOAD 'NVWFM:" + waveformName + "'");
            mHost.WriteDevice("SOURCE:RADIO:ARB:WAV '" + waveformName + "'");
        }

        /// <summary>
        /// Deletes all arbitrary waveforms from the nonvolatile memory.
        /// </summary>
        public void DeleteAllArb()
        {
            mHost.WriteDevice("SOURCE:RADIO:ARB:DEL:ALL");
        }

        /// <summary>
        /// Deletes the specific ARB waveform from the nonvolatile memory.
        /// </summary>
        /// <param name="arbName"> The arb file name to be deleted. </param>
        public void DeleteArb(string arbName)
        {
            mHost.WriteDevice("SOURCE:RADIO:ARB:DEL '"+ arbName +"'");
        }

        public void ChangeArbLoadDirectory(string fullDirectoryName)
        {
            mHost.WriteDevice("SOURCE:RADIO:ARB:DEF:DIR '" + fullDirectoryName +"'");
        }


        /// <summary>
        /// The driver is kept as given, and Host returns that same object.
        /// </summary>
        public M9430xSource(IM9430xDutDriver host)
        {
            mHost = host;
        }

        IM9430xDutDriver mHost;
        public IM9430xDutDriver Host
        {
            get { return mHost; }
        }

        #endregion
    }
}
