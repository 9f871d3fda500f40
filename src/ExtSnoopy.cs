/*
 * Switches the instrument's RF feed among three named ports and maps calibration array names to
 * fixed string codes. SelectRFPort writes through the host given to the constructor, while
 * CalArrayField needs no host and only does a lookup.
 */
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.MBO.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.MBO
{
    public class ExtSnoopy : IMultiPortAdapter
    {
        private IObt mHost;

        /// <summary>
        /// The port name must match exactly, including case. "rfout" or any other string throws
        /// instead of writing a command.
        /// </summary>
        public void SelectRFPort(string port)
        {
            if (port == "RFOUT")
            {
                Host.WriteDevice("SENS:FEED:RF:PORT:OUTP RFOUT");
            }
            else if (port == "RFIO1")
            {
                Host.WriteDevice("SENS:FEED:RF:PORT:OUTP RFIO1");
            }
            else if (port == "RFIO2")
            {
                Host.WriteDevice("SENS:FEED:RF:PORT:OUTP RFIO2");
            }
            else
                throw new System.Exception("INVALID RF PORT SELECTED");
        }

        /// <summary>
        /// The name is lower-cased before matching, so "SrcInstr_System_Flatness_RFO" returns
        /// "3042". A null name throws from ToLower, and an unknown name throws from the default
        /// case.
        /// </summary>
        public string CalArrayField(string ArrayName)
        {
            string strArray;

            switch (ArrayName.ToLower())
            {
                case "srcinstr_system_flatness_rfo":
                    strArray = "3042";
                    break;
                case "srcinstr_system_flatness_rfio1":
                    strArray = "3020";
                    break;
                case "srcinstr_system_flatness_rfio2":
                    strArray = "3041";
                    break;

                case "srcinstr_match_adjust_rfo":
                    strArray = "3051";
                    break;
                case "srcinstr_match_adjust_rfio1":
                    strArray = "3052";
                    break;
                case "srcinstr_match_adjust_rfio2":
                    strArray = "3053";
                    break;
                default:
                    throw new Exception("Bad array selected in EXTSourceAdjustmentDriverImplement.CalArrayField");
            }
            return strArray;
        }

        #region ISimplInstrument Members

        public void ConfigureRFPort(string port, string dir)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The host is stored without a null check, so a null host only fails when SelectRFPort
        /// writes to it.
        /// </summary>
        public ExtSnoopy(IObt host)
        {
            mHost = host;
        }

        public IObt Host
        {
            get { return mHost; }
        }
        #endregion
    }

}
