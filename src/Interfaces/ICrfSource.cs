/*
 * Declares what a caller needs to drive an RF station source: frequency and amplitude with their
 * limits, RF output and modulation states, the frequency reference, ALC control with power search,
 * attenuator hold and step, and vernier levels.
 */
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Contract of a source in the RF test station, as ExtSlug implements it.
    /// </summary>
    public interface ICrfSource
    {
        double Frequency_MHz { get; set; }
        double Amplitude_dBm { get; set; }
        bool RFState { get; set; }
        bool InternalFrequencyReference { get; set; }
        double MaxFrequency_MHz { get; }
        double MinFrequency_MHz { get; }
        bool IsDigital { get; }
        bool AlcOpen { get; set; }
        bool Unleveled { get; }
        bool AlcHold { get; set; }
        string AlcPowerSearchRef { get; set; }
        double BBFreqOffset { get; set; }
        double SynthFrequency_MHz { get; set; }
        bool DigModState { get; set; }
        bool AttenHoldState { get; set; }
        /// <summary>
        /// AttenStep can be set but not read back.
        /// </summary>
        int AttenStep { set; }
        void SetVernier(VernierLevelEnum vernier);
        double GetVernier(VernierLevelEnum vernier);
        void DoPowerSearch();
    }
}
