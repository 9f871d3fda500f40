/*
 * Declares a spectrum analyzer's setup: frequency, span, reference level, bandwidth, sweep,
 * preamp, attenuation, reference, markers and detector. It also declares its actions (sweeps,
 * presets, alignment, marker moves) and its read-backs of marker values, traces and preamp limits.
 */
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Contract of a spectrum analyzer, as ExtXsa implements it.
    /// </summary>
    public interface IObtSpectrumAnalyzer
    {
        double Frequency_MHz { get; set; }
        double FrequencySpan_MHz { get; set; }
        double ReferenceLevel_dBm { get; set; }
        /// <summary>
        /// Reference level can be set and read either in dBm or in mV.
        /// </summary>
        double ReferenceLevel_mV { get; set; }
        double ResolutionBandwidth_MHz { get; set; }
        double SweepTime_s { get; set; }
        bool SweepContinuousState { get; set; }
        bool PreampOnState { get; set; }
        int SweepNumPoints { get; set; }
        double PeakSearchThreshold { get; set; }
        int NumAverages { get; set; }
        int Attenuation_dB { get; set; }
        bool InternalReferenceState { get; set; }
        bool InternalReferenceOutState { get; set; }
        string MarkerFunction { get; set; }
        string MarkerType { get; set; }
        /// <summary>
        /// RFPath, AdcDitherState and InputCouplingDCState are write-only.
        /// </summary>
        string RFPath { set; }
        string VerticalScaleType { get; set; }
        bool AdcDitherState { set; }
        bool InputCouplingDCState { set; }
        string TraceDetector { get; set; }
        string SweepType { get; set; }
        double PreampMinFreq_MHz { get; }
        double PreampMaxFreq_Mhz { get; }
        bool ReferenceFrequencyLocked { get; }
        void TakeSweep();
        void TakeSweep(bool waitForOPC);
        void RestartMeasurement();
        void PreselectorCenter();
        void MarkerToCenter();
        void MarkerToXPosition(double position);
        void MarkerToPeak();
        void MarkerToParameterPeak();
        void MarkerToNextPeakLeft();
        void MarkerToNextPeak();
        void MarkerToNextPeakRight();
        /// <summary>
        /// Program calls MarkerRead and MarkerReadXAxis only after TakeSweep.
        /// </summary>
        double MarkerRead();
        double MarkerReadXAxis();
        void MarkerSetBand(double start, double stop);
        void Preset();
        void InstrumentPreset();
        /// <summary>
        /// Align reports its outcome as a bool, unlike the void marker and preset actions.
        /// </summary>
        bool Align(string type);
        double[] ReadTrace();
        double YScale_dB { get; set; }
        /// <summary>
        /// Every trigger parameter except the type is nullable, so a caller may pass null for
        /// values it does not give; Program passes null for delay_us.
        /// </summary>
        void TriggerSetup(string triggerType, double? level, bool? positiveSlope, double? delay_us);
    }
}
