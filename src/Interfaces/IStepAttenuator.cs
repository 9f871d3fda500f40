namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Contract of a step attenuator built from two attenuators, as StepAttenuator implements it.
    /// </summary>
    public interface IStepAttenuator
    {
        AttenuatorType AttenuatorX { get; set; }
        AttenuatorType AttenuatorY { get; set; }
        void SetAttenuation(double dStepAtten);
    }
}
