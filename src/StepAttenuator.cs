using System;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Collections.Generic;

using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.Drivers;
using Agilent.Etms.Drivers.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.MBO
{
    /// <summary>
    /// Programming Manual
    /// 3499xT-series Mainframe and Switch Module Programming Reference. 
    /// Table 1-14 Structured Commands for the 3499xT
    /// Channel	      SCPI Path	           SCPI Example
    /// mainframe	  SYSTem:ROUTe	       SYSTem:ROUTe:MODULE0|1|2
    /// 34903	      SENSe:ROUTe          SENSe:ROUTe:MODULE1:CHANnel 0|1
    /// 34904	      ROUTe:CLOSe	       ROUTe:CLOSe:MODULE2 (0..3)
    /// 34905, 34908  ROUTe:CLOSe	       ROUTe:CLOSe:MODULE2:CHANnel 0..5
    /// 34907	      DIGital:PATtern	   DIG:PATT:MOD2 & 0b1000
    /// 
    /// Sample commands
    /// ROUT:CLO (@1002)
    /// ROUT:CLO (@2875)|(@108)
    /// ROUT:CLOS  (@1002, 1003)
    /// ROUT:OPEN (@1002)
    /// ROUT:CLOS? (@1002)        returns 1 if closed
    ///</summary>
    public class StepAttenuator : InstrumentBase, IStepAttenuator
    {
        //user shall specify the combiner and splitter port they are using
        //this will dictate the atten combination to be built
        #region IStepAttenuator Members
        private AttenuatorType attenuatorX;
        public AttenuatorType AttenuatorX
        {
            get { return attenuatorX;}
            set
            {   
                attenuatorX=value;

                // Each attenuator's step table is added once, under its own name, so X and Y may
                // be of the same type.
                if (!attnstring.ContainsKey("X"))
                {
                    string[] attnStepString = { "AB1234", "A1B234", "A2B134", "A12B34"
                                         , "A3B124", "A13B24", "A23B14", "A123B4"
                                         , "A34B12","A134B2","A234B1","A1234B"};

                    attnstring.Add("X", attnStepString);
                }
            }
        }

        private AttenuatorType attenuatorY;
        public AttenuatorType AttenuatorY
        {
            get { return attenuatorY;}
            set
            {
                attenuatorY=value;

                if (!attnstring.ContainsKey("Y"))
                {
                    string[] attnStepString = { "AB5678", "A5B678", "A6B578", "A56B78"
                                         , "A7B568", "A57B68", "A67B58", "A567B8"
                                         , "A78B56", "A578B6", "A678B5", "A5678B" };
                    attnstring.Add("Y", attnStepString);
                }
            }
        }

        public void SetAttenuation(double dStepAtten)
        {
            try
            {
                // Tens digit selects the X setting and units digit the Y setting, e.g. 37 dB sends
                // index 3 to X and 7 to Y. The fractional part is dropped, and values of 120 or
                // more, or negative ones, are outside the 12-entry tables and throw.
                int stepIndex = (int)dStepAtten / 10;
                WriteDevice(attnstring["X"][stepIndex]);

                stepIndex = (int)dStepAtten % 10;
                WriteDevice(attnstring["Y"][stepIndex]);
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" replaces the original stack trace.
                throw ex;
            }
        }

        private Dictionary<string, string[]> attnstring = new Dictionary<string, string[]>();


        #endregion

        public StepAttenuator(IDirectIO directIO)
            : base(directIO)
        {
        }
    }
}
