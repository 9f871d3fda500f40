namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Contract of a signal source with an ARB player, as M9430xSource implements it.
    /// </summary>
    public interface IObtSource
    {
        double Frequency_MHz { get; set; }
        double Amplitude_dBm { get; set; }
        bool RFState { get; set; }
        double BBFreqOffset { get; set; }
        bool ARBState { get; set; }
        bool DigModState { get; set; }
        void LoadArbWaveform(string waveformName);
        void DeleteAllArb();
        void DeleteArb(string arbName);
        void ChangeArbLoadDirectory(string fullDirectoryName);
    }
}
