namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Base of a spectrum analyzer's RF path names (ExtXsa.XsaRFPath).
    /// </summary>
    public abstract class SpectrumAnalyzerRFPath
    {
    }
}
