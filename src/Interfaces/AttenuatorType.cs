namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// The two attenuators whose step tables StepAttenuator holds.
    /// </summary>
    public enum AttenuatorType
    {
        /// <summary>Steps of 10 dB, 0 to 110 dB (the X table).</summary>
        TenDbStepsTo110dB,
        /// <summary>Steps of 1 dB, 0 to 11 dB (the Y table).</summary>
        OneDbStepsTo11dB
    }
}
