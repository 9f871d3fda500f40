/*
 * Checks PXAIqAnalyzer through IIqWaveformAnalyzer over a SimulatedInstrument. Its commands are
 * often lower case or lack the leading colon the M9430x driver uses, and the preamp follows the
 * reference level. The first test records one whole session and then reads the values back through
 * the same driver.
 */
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class PXAIqAnalyzerTests
{
    [Fact]
    public void MeasurementOverDirectIO()
    {
        var sim = new SimulatedInstrument("N9030A");
        sim.Reply("FETC:WAV1?", "-20,-17.5,-21.25,-3,9.75");
        sim.Reply("FETC:WAV2?", "0.5,-0.25");
        sim.Reply("disp:wav:view:wind:trac:x:pdiv?", "0.002");
        IIqWaveformAnalyzer iq = new PXAIqAnalyzer(sim);
        // The non-continuous state set here is sent again after the preset, as the second
        // init:cont off shows.
        iq.SweepContinuous = false;
        iq.ModePreset(); // the preset makes the sweep continuous again
        // A request for 7000 MHz goes out as 6100 MHz and reads back as 6100.
        iq.Frequency_MHz = 7000;
        iq.ReferenceLevel_dBm = -10;
        iq.DigIfBw_kHz = 100;
        iq.IfPath = "WIDE";
        iq.Attenuation = 10;
        iq.AttenAuto = false;
        iq.AveragingOn = true;
        iq.BandMarkerOn = true; // no time since the preset: 10 divisions of 2 ms
        iq.MeasTime_ms = 20;
        iq.InitiateMeasurement();
        iq.RunAlignment("RFG");

        // Turning the band marker on queries x:pdiv and sets the span to 0.95 × 10 × 0.002 s =
        // 0.019. MeasTime_ms of 20 then goes out in seconds as 0.02.
        Assert.Equal(new[] {
            "init:cont off", "INST:SEL BASIC", "*OPC?", "SYST:PRES", "*OPC?", "CONF:WAV", "*OPC?", "DISP:ENAB ON", "init:cont off",
            "freq:cent 6100 MHz", "DISP:WAV:VIEW:WIND:TRAC:Y:RLEV -10", "pow:gain off", "WAV:DIF:BAND 100 kHz",
            ":SENS:IFP WIDE", ":SENS:POW:RF:ATT 10", ":SENS:POW:RF:ATT:AUTO OFF", "SENS:WAV:AVER ON",
            "CALC:WAV:MARK:FUNC BPOW", "disp:wav:view:wind:trac:x:pdiv?", "CALC:WAV:MARK:FUNC:BAND:SPAN 0.019",
            "WAV:SWE:TIME 0.02", "INIT:IMM", ":CAL:RFG" }, sim.Commands);
        Assert.Equal(6100, iq.Frequency_MHz);
        Assert.Equal(-10, iq.ReferenceLevel_dBm);
        Assert.Equal("WIDE", iq.IfPath);
        Assert.Equal(10, iq.Attenuation);
        Assert.False(iq.AttenAuto);
        Assert.True(iq.AveragingOn);
        Assert.True(iq.BandMarkerOn);
        Assert.Equal(-21.25, iq.MeanPower_dBm);
        Assert.Equal(9.75, iq.PkToMeanPower_dB);
        Assert.Equal(new[] { 0.5, -0.25 }, iq.ReadTrace());
        // With no value set through the class, the instrument's Hz are read as kHz.
        Assert.Equal(100, new PXAIqAnalyzer(sim).DigIfBw_kHz);
    }

    /// <summary>
    /// At -50 dBm the preamp is switched on with full band, and at -49.5 it is switched off. The
    /// reference level itself is always sent first.
    /// </summary>
    [Theory]
    [InlineData(-50, "pow:gain on|pow:gain:band full")]
    [InlineData(-49.5, "pow:gain off")]
    public void ReferenceLevelSwitchesThePreampAtMinus50dBm(double level, string sent)
    {
        var sim = new SimulatedInstrument("N9030A");
        new PXAIqAnalyzer(sim).ReferenceLevel_dBm = level;
        Assert.Equal(("DISP:WAV:VIEW:WIND:TRAC:Y:RLEV " + level + "|" + sent).Split('|'), sim.Commands);
    }
}
