/*
 * Declares the settings, measurement actions and results shared by the IQ analyzers, so a caller
 * like RunIqAnalyzer can configure, start and read either one through the same members.
 */
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Contract of an IQ waveform analyzer, so that a caller can swap PXAIqAnalyzer and
    /// M9430xIqAnalyzer.
    /// </summary>
    public interface IIqWaveformAnalyzer
    {
        double VideoTriggerLevel { get; set; }
        double BurstAbsTriggerLevel { get; set; }
        string TriggerType { get; set; }
        double Frequency_MHz { get; set; }
        int Timeout_ms { get; set; }
        double ReferenceLevel_dBm { get; set; }
        bool OverloadCond { get; }
        bool statusOperCond { get; }
        double DigIfBw_kHz { get; set; }
        int NumAverages { get; set; }
        /// <summary>
        /// MeasTime_ms and AutoRange can only be written; a caller cannot read them back through
        /// this contract.
        /// </summary>
        double MeasTime_ms { set; }
        bool SweepContinuous { get; set; }
        string FrequencyReference { get; set; }
        bool BandMarkerOn { get; set; }
        bool AdcDitherState { get; set; }
        bool AutoRange { set; }
        double YScale_dB { get; set; }
        double MeanPower_dBm { get; }
        double PkToMeanPower_dB { get; }
        /// <summary>
        /// Program sets frequency, reference level, IF path and auto range before calling
        /// InitiateMeasurement, and reads the power results only afterward.
        /// </summary>
        void InitiateMeasurement();
        void RestartMeasurement();
        void MarkerSetBand(double start, double stop);
        void ModePreset();
        double[] ReadTrace();
        bool TrigCont { get; set; }
        double MarkerPower { get; }
        string IfPath { get; set; }
        bool AttenAuto { get; set; }
        int Attenuation { get; set; }
        bool AveragingOn { get; set; }
        bool AdcDitherAuto { get; set; }
        string AutoAlign { get; set; }
        void OperationComplete();
        /// <summary>
        /// The alignment type is passed as a free string, not an enumeration.
        /// </summary>
        void RunAlignment(string AlignmentType);
    }
}
