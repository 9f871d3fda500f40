namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Base of a spectrum analyzer's trigger type names (ExtXsa.XsaTriggerType).
    /// </summary>
    public abstract class SpectrumAnalyzerTriggerType
    {
    }
}
