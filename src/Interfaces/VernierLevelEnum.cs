namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Vernier level of a source (ICrfSource.SetVernier and GetVernier).
    /// </summary>
    public enum VernierLevelEnum
    {
    }
}
