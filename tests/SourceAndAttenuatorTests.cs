/*
 * Covers M9430xSource through IObtSource, and StepAttenuator, over a SimulatedInstrument that
 * records commands. The source test checks the exact command text and the values read back. The
 * attenuator tests check which switch strings a setting produces and that an out-of-range value
 * sends nothing.
 */
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class SourceAndAttenuatorTests
{
    [Fact]
    public void M9430xSourceSettingsAndArbFiles()
    {
        var sim = new SimulatedInstrument("M9430A");
        IObtSource source = new M9430xSource(sim);
        // 7000 MHz is sent as 6100000000 Hz and reads back as 6100 MHz.
        source.Frequency_MHz = 7000;
        // The amplitude is set under a comma culture and must still go out as -5.5.
        CommaCulture.Run(() => source.Amplitude_dBm = -5.5);
        source.RFState = true;
        source.ARBState = true;
        source.DigModState = false;
        source.ChangeArbLoadDirectory("D:\\wfm");
        // Loading sends LOAD with an NVWFM: prefix and then selects the waveform by its bare name.
        source.LoadArbWaveform("lte20");
        source.DeleteArb("old");
        source.DeleteAllArb();

        Assert.Equal(new[] {
            "SOURce:FREQuency 6100000000", "SOURce:POWer -5.5", "OUTput 1", "SOURCE:RADIO:ARB:STATE 1", "outp:mod 0",
            "SOURCE:RADIO:ARB:DEF:DIR 'D:\\wfm'", "SOURCE:RADIO:ARB:LOAD 'NVWFM:lte20'", "SOURCE:RADIO:ARB:WAV 'lte20'",
            "SOURCE:RADIO:ARB:DEL 'old'", "SOURCE:RADIO:ARB:DEL:ALL" }, sim.Commands);
        var fresh = new M9430xSource(sim);
        Assert.Equal(6100, fresh.Frequency_MHz);
        Assert.Equal(-5.5, fresh.Amplitude_dBm);
    }

    private static StepAttenuator Attenuator(SimulatedInstrument sim)
    {
        return new StepAttenuator(sim)
        {
            AttenuatorX = AttenuatorType.TenDbStepsTo110dB,
            AttenuatorY = AttenuatorType.OneDbStepsTo11dB
        };
    }

    [Fact]
    public void StepAttenuatorSendsTheTensToXAndTheUnitsToY()
    {
        var sim = new SimulatedInstrument("Switch");
        Attenuator(sim).SetAttenuation(37);
        var sameType = new StepAttenuator(sim) { AttenuatorX = AttenuatorType.OneDbStepsTo11dB, AttenuatorY = AttenuatorType.OneDbStepsTo11dB };
        sameType.SetAttenuation(37);
        // For 37 dB, the same two commands are expected whether X is the 10 dB type or the 1 dB
        // type.
        Assert.Equal(new[] { "A12B34", "A567B8", "A12B34", "A567B8" }, sim.Commands);
    }

    [Fact]
    public void StepAttenuatorRefuses120dBOrMore()
    {
        var sim = new SimulatedInstrument("Switch");
        // The refusal shows up as an IndexOutOfRangeException thrown before any command, so
        // nothing is recorded.
        Assert.Throws<IndexOutOfRangeException>(() => Attenuator(sim).SetAttenuation(120));
        Assert.Empty(sim.Commands);
    }
}
