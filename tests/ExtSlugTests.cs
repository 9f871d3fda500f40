/*
 * Checks the ExtSlug driver against a SimulatedInstrument that records every command sent. Each
 * test sets properties and then compares the recorded command text, latch writes or values read
 * back. Setters are expected to send one command each, in the order they are assigned, and getters
 * read state back from the same simulated instrument.
 */
using System;
using System.Collections.Generic;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class ExtSlugTests
{
    [Fact]
    public void SourceSettingsAreSentAndReadBack()
    {
        var sim = new SimulatedInstrument("N5182B");
        var slug = new ExtSlug(sim);
        // 1850.5 MHz goes out in Hz as 1850500000, and the read-back below returns MHz again.
        slug.Frequency_MHz = 1850.5;
        slug.Amplitude_dBm = -12.5;
        slug.RFState = true;
        // False selects the external reference, which is sent as ROSC:SOUR EXT without the SERVice
        // prefix the other settings use.
        slug.InternalFrequencyReference = false;
        slug.SynthFrequency_MHz = 3700;
        slug.BBFreqOffset = 2;
        slug.DigModState = true;
        slug.AttenHoldState = true;

        Assert.Equal(new[] {
            "SERVice:CALibrate:SOURce:FREQuency 1850500000",
            "SERVice:CALibrate:SOURce:AMPLitude -12.5",
            "SERVice:CALibrate:SOURce:RF:STATe 1",
            "ROSC:SOUR EXT",
            "SERVice:CALibrate:SOURce:SFREQuency 3700",
            "SERVice:PRODuction:CALibrate:SOURce:FREQuency:OFFSet 2",
            ":SOURce:RADio:ARB:STATe on",
            "SERVice:CALibrate:SOURce:AHOLd:STATe 1" }, sim.Commands);
        Assert.Equal(1850.5, slug.Frequency_MHz);
        Assert.False(slug.InternalFrequencyReference);
        Assert.True(slug.DigModState);
    }

    /// <summary>
    /// Option 503 lowers the maximum to 3600 MHz and 504 to 3900.1 MHz. H28 added to 503 narrows
    /// the range to 350 through 2800 MHz, and no options gives 10 through 6000 MHz.
    /// </summary>
    [Theory]
    [InlineData(new string[0], 6000, 10)]
    [InlineData(new[] { "503" }, 3600, 10)]
    [InlineData(new[] { "504" }, 3900.1, 10)]
    [InlineData(new[] { "503", "H28" }, 2800, 350)]
    public void FrequencyLimitsFollowTheOptions(string[] options, double max, double min)
    {
        var slug = new ExtSlug(new SimulatedInstrument("N5182B", options));
        Assert.Equal(max, slug.MaxFrequency_MHz);
        Assert.Equal(min, slug.MinFrequency_MHz);
    }

    [Fact]
    public void AlcOpenTurnsTheLoopOffAndUnleveledReadsTheIntegrator()
    {
        var sim = new SimulatedInstrument("N5182B");
        var slug = new ExtSlug(sim);
        slug.AlcOpen = true;
        Assert.Equal("SERVice:CALibrate:SOURce:ALC:STATe off", sim.Commands[0]);
        Assert.True(slug.AlcOpen);

        // Unleveled is read from the ABUS_ALC_LOOP_INT reading, so -10.5 counts as unleveled and
        // 9.5 does not.
        sim.AbusReadings["ABUS_ALC_LOOP_INT"] = -10.5;
        Assert.True(slug.Unleveled);
        sim.AbusReadings["ABUS_ALC_LOOP_INT"] = 9.5;
        Assert.False(slug.Unleveled);
    }

    [Theory]
    [InlineData(15, 9, 1016)] // an odd step maps down to 14 dB
    [InlineData(-1, 7, null)] // routing only
    public void AttenStepWritesBetweenUnlockAndLock(int step, int routing, int? entry)
    {
        var sim = new SimulatedInstrument("N5182B");
        // Both latches start locked, so the setter has to unlock each one before writing; the two
        // Throws below show they are locked again afterwards.
        sim.LockLatch("CRFS OUTPUT_ATTEN_0");
        sim.LockLatch("CRFS OUTPUT_ATTEN_ROUTING_0");

        new ExtSlug(sim).AttenStep = step;

        var expected = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("CRFS OUTPUT_ATTEN_ROUTING_0", routing) };
        if (entry != null)
            expected.Add(new KeyValuePair<string, int>("CRFS OUTPUT_ATTEN_0", entry.Value));
        // Routing is always written before the attenuation entry, and a step of -1 writes routing
        // alone.
        Assert.Equal(expected, sim.LatchWrites);
        Assert.Throws<InvalidOperationException>(() => sim.WriteLatch("CRFS OUTPUT_ATTEN_0", 0));
        Assert.Throws<InvalidOperationException>(() => sim.WriteLatch("CRFS OUTPUT_ATTEN_ROUTING_0", 0));
    }
}
