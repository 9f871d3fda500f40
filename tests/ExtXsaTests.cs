/*
 * Exercises the ExtXsa spectrum analyzer driver over a SimulatedInstrument whose identity reply
 * comes from the Analyzer helper. The driver's model type, allowed RF paths, preamp range and
 * preset commands all depend on the model and option strings. The constructor always sends
 * INIT:CONT OFF first, which is why several tests skip the first recorded command. The tests
 * compare exact command order, so a driver change that adds, removes or reorders even a query
 * breaks them.
 */
using System;
using System.Linq;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class ExtXsaTests
{
    /// <summary>
    /// Each analyzer answers *IDN? with the model in the second comma field, which the model type
    /// checks depend on.
    /// </summary>
    private static SimulatedInstrument Analyzer(string model, params string[] options)
    {
        var sim = new SimulatedInstrument(model, options);
        sim.Reply("*IDN?", "Simulated," + model + ",SIM0001,1.0");
        return sim;
    }

    [Fact]
    public void SetupIsSentAndTheMarkerReads()
    {
        var sim = Analyzer("N9020A");
        sim.Reply("CALC:MARK:Y?", "-31.5");
        sim.Reply("CALC:MARK:FCO:X?", "1000000123");
        var sa = new ExtXsa(sim);
        sa.Frequency_MHz = 1000;
        sa.FrequencySpan_MHz = 0;
        sa.ReferenceLevel_dBm = 10;
        sa.ResolutionBandwidth_MHz = 1;
        sa.SweepTime_s = 2;
        sa.SweepNumPoints = 1001;
        sa.NumAverages = 10;
        sa.Attenuation_dB = 6;
        sa.PreampOnState = true;
        sa.InternalReferenceState = true;
        sa.VerticalScaleType = "LOG";
        sa.YScale_dB = 5;
        sa.MarkerType = "Normal";
        sa.MarkerFunction = "Band"; // zero span: 5 % to 95 % of the 2 s sweep
        sa.TakeSweep();
        sa.MarkerToPeak();
        sa.MarkerToNextPeak();
        sa.MarkerToXPosition(1.5);
        Assert.Equal(-31.5, sa.MarkerRead());
        // The X-axis reading is expected to equal the 1.5 position set just before.
        Assert.Equal(1.5, sa.MarkerReadXAxis());
        sa.MarkerType = "FrequencyCount";
        Assert.Equal(1000000123, sa.MarkerRead());
        Assert.Equal(1000000123, sa.MarkerReadXAxis());

        // Setting the Band function queries SWEEP:TIME? twice and *IDN?, then sends the right
        // edge, 0.95 × 2 s = 1.9, before the left edge, 0.05 × 2 s = 0.1. MarkerToPeak sets the
        // search mode to MAX before the peak command. Switching to FrequencyCount turns FCO on, so
        // both reads use FCO:X?.
        Assert.Equal(new[] {
            "INIT:CONT OFF", "FREQ:CENT 1000 MHz", "FREQ:SPAN 0 MHz", "DISP:WIND:TRACE:Y:RLEV 10 dBm", "BAND:RES 1 MHZ",
            "SWEEP:TIME 2 S", "SWEEP:POINTS 1001", "AVERAGE:COUNT 10", "AVERAGE:STATE ON", "POWER:ATTENUATION 6 DB",
            "POWER:GAIN:STATE ON", "POWER:GAIN:BAND FULL", "ROSC:SOUR INT", "DISP:WIND:TRAC:Y:SPAC LOG",
            "DISP:WIND:TRAC:Y:SPAC?", "DISP:WIND:TRACE:Y:PDIV 5 dB", "CALC:MARK:STATE ON", "CALC:MARK:FUNC BPOW",
            "SWEEP:TIME?", "SWEEP:TIME?", "*IDN?", "CALC:MARK:FUNC:BAND:RIGH 1.9", "CALC:MARK:FUNC:BAND:LEFT 0.1",
            "INIT", "*OPC?", "CALC:MARK:PEAK:SEAR:MODE MAX", "CALC:MARK:MAX", "CALC:MARK:MAX:NEXT", "CALC:MARK:X 1.5",
            "CALC:MARK:Y?", "CALC:MARK:X?", "CALC:MARK:FCO:STATE ON", "CALC:MARK:FCO:X?", "CALC:MARK:FCO:X?" }, sim.Commands);

        // A second driver on the same instrument reads the settings back from it.
        var fresh = new ExtXsa(sim);
        Assert.Equal(1000, fresh.Frequency_MHz);
        Assert.Equal(0, fresh.FrequencySpan_MHz);
        Assert.Equal(1, fresh.ResolutionBandwidth_MHz);
        Assert.Equal(2, fresh.SweepTime_s);
        Assert.Equal(1001, fresh.SweepNumPoints);
        Assert.True(fresh.InternalReferenceState);
    }

    [Fact]
    public void ModelAndOptionsDecidePathPreampAndReferenceLock()
    {
        var sim = Analyzer("N9030A", "MPB", "P26", "526");
        // A reply of 2 to this status query is expected to read as an unlocked reference.
        sim.Reply(":STAT:QUES:FREQ?", "2");
        var sa = new ExtXsa(sim);
        Assert.Equal(ExtXsa.SpecAnalyzerModelType.PXA, sa.ModelType);
        // Option MPB permits the bypass path, sent as POW:MW:PATH MPB, and P26 gives a preamp
        // range of 0.1 to 26500 MHz.
        sa.RFPath = ExtXsa.XsaRFPath.PreselectorBypass;
        Assert.Equal("POW:MW:PATH MPB", sim.Commands.Last());
        Assert.Equal(0.1, sa.PreampMinFreq_MHz);
        Assert.Equal(26500, sa.PreampMaxFreq_Mhz);
        Assert.False(sa.ReferenceFrequencyLocked);
    }

    [Theory]
    [InlineData("E4446A", ExtXsa.SpecAnalyzerModelType.PSA)]
    [InlineData("N9020A", ExtXsa.SpecAnalyzerModelType.MXA)]
    [InlineData("N9010A", ExtXsa.SpecAnalyzerModelType.UNSUPPORTED)]
    public void ModelTypeComesFromTheIdentity(string model, ExtXsa.SpecAnalyzerModelType type)
    {
        Assert.Equal(type, new ExtXsa(Analyzer(model)).ModelType);
    }

    /// <summary>
    /// Whether an option allows a path depends on the model. On the E4440A, option 123 permits the
    /// bypass and LNP does not permit low noise; on the N9020A the reverse holds. Standard needs no
    /// option. A refused path throws a plain Exception, which Assert.Throws matches exactly, and no
    /// path command is sent.
    /// </summary>
    [Theory]
    [InlineData("E4440A", "123", "PreselectorBypass", "MPB")]
    [InlineData("E4440A", "LNP", "LowNoise", null)]
    [InlineData("N9020A", "LNP", "LowNoise", "LNP")]
    [InlineData("N9020A", "123", "PreselectorBypass", null)]
    [InlineData("N9020A", "", "Standard", "STD")]
    public void RFPathMustBeAllowedByTheOptions(string model, string option, string path, string sent)
    {
        var sim = Analyzer(model, option);
        var sa = new ExtXsa(sim);
        if (sent == null)
        {
            Assert.Throws<Exception>(() => sa.RFPath = path);
            Assert.DoesNotContain(sim.Commands, c => c.StartsWith("POW:MW:PATH"));
        }
        else
        {
            sa.RFPath = path;
            Assert.Equal("POW:MW:PATH " + sent, sim.Commands.Last());
        }
    }

    /// <summary>
    /// The E4443A gives 0.1 to 3000 MHz with 1DS and 10 to 6700 MHz with 110, and the E4447A with
    /// 110 reaches 42980 MHz. With no qualifying option the range comes back as 99000 to 0, a
    /// minimum above the maximum.
    /// </summary>
    [Theory]
    [InlineData("E4443A", "1DS", 0.1, 3000)]
    [InlineData("E4443A", "110", 10, 6700)]
    [InlineData("E4443A", "", 99000, 0)]
    [InlineData("E4447A", "110", 10, 42980)]
    [InlineData("N9020A", "503", 99000, 0)]
    public void PreampRangeFollowsTheOptions(string model, string option, double min, double max)
    {
        var sa = new ExtXsa(Analyzer(model, option));
        Assert.Equal(min, sa.PreampMinFreq_MHz);
        Assert.Equal(max, sa.PreampMaxFreq_Mhz);
    }

    /// <summary>
    /// With 1000 points in zero span, times are used: 0.5 s of a 2 s sweep gives point 250, and 3 s
    /// clamps to 1000. With a 10 MHz span the trace covers 995 to 1005 MHz, so 1004 MHz gives (1004
    /// − 995) / 10 × 1000 = 900, and 990 MHz clamps to 0. The stop point is always sent before the
    /// start point.
    /// </summary>
    [Theory]
    [InlineData(0, 0.5, 3, "1000", "250")]            // zero span: times in s, stop clamped
    [InlineData(10, 990e6, 1004e6, "900", "0")]       // 995 to 1005 MHz: frequencies in Hz, start clamped
    [InlineData(0, 0, 0, "1000", "0", 0)]             // auto sweep time reads 0 s: the whole trace
    public void MarkerSetBandOnPsaGivesTracePoints(double span_MHz, double start, double stop, string stopPt, string startPt, double sweep_s = 2)
    {
        var sim = Analyzer("E4440A");
        // The third case relies on this reply of 0 as the auto sweep time.
        sim.Reply("SWEEP:TIME?", "0");
        var sa = new ExtXsa(sim);
        sa.Frequency_MHz = 1000;
        sa.FrequencySpan_MHz = span_MHz;
        sa.SweepTime_s = sweep_s;
        sa.SweepNumPoints = 1000;
        sa.MarkerSetBand(start, stop);
        Assert.Equal(new[] { "CALC:MARK:X:POS:STOP " + stopPt, "CALC:MARK:X:POS:START " + startPt }, sim.Commands.Skip(sim.Commands.Count - 2));
    }

    [Fact]
    public void ReadTraceReturnsSweepPointsValuesAndRestoresTheTimeout()
    {
        var sim = Analyzer("N9020A");
        // Four values come back, but SweepNumPoints is 3, so only the first three are returned.
        sim.Reply("TRACE? TRACE1", "-80.5,-30.25,-79.75,-81");
        sim.TimeOut_ms = 3000;
        var sa = new ExtXsa(sim);
        sa.SweepNumPoints = 3;
        Assert.Equal(new[] { -80.5, -30.25, -79.75 }, sa.ReadTrace());
        // Whatever ReadTrace does with the timeout, it must leave it at the caller's 3000 ms.
        Assert.Equal(3000, sim.TimeOut_ms);
    }

    /// <summary>
    /// A null level leaves out the level command, and a null slope leaves out the slope command. A
    /// null delay sends DEL:STAT 0, while a given delay sends DEL:STAT 1 followed by the delay in
    /// us. Both RF burst types use the RFB source and differ only in LEV:TYPE.
    /// </summary>
    [Theory]
    [InlineData("FreeRun", null, null, null, "TRIG:SOUR IMM")]
    [InlineData("Line", null, false, null, "TRIG:SOUR LINE|TRIG:LINE:SLOP NEG|TRIG:LINE:DEL:STAT 0")]
    [InlineData("Video", -30.0, true, 5.0, "TRIG:SOUR VID|TRIG:VID:LEV -30|TRIG:VID:SLOP POS|TRIG:VID:DEL:STAT 1|TRIG:VID:DEL 5 us")]
    [InlineData("External", 1.5, null, null, "TRIG:SOUR EXT|TRIG:EXT:LEV 1.5|TRIG:EXT:DEL:STAT 0")]
    [InlineData("External1", 1.0, null, null, "TRIG:SOUR EXT1|TRIG:EXT1:LEV 1|TRIG:EXT1:DEL:STAT 0")]
    [InlineData("External2", 2.0, null, null, "TRIG:SOUR EXT2|TRIG:EXT2:LEV 2|TRIG:EXT2:DEL:STAT 0")]
    [InlineData("AbsRFBurst", -25.0, null, null, "TRIG:SOUR RFB|TRIG:RFB:LEV:TYPE ABS|TRIG:RFB:LEV:ABS -25|TRIG:RFB:DEL:STAT 0")]
    [InlineData("RelRFBurst", -6.0, null, null, "TRIG:SOUR RFB|TRIG:RFB:LEV:TYPE REL|TRIG:RFB:LEV:REL -6|TRIG:RFB:DEL:STAT 0")]
    public void TriggerSetupSendsSourceLevelSlopeAndDelay(string type, double? level, bool? positiveSlope, double? delay_us, string sent)
    {
        var sim = Analyzer("N9020A");
        new ExtXsa(sim).TriggerSetup(type, level, positiveSlope, delay_us);
        // Skip(1) drops the INIT:CONT OFF that the constructor sends.
        Assert.Equal(sent.Split('|'), sim.Commands.Skip(1));
    }

    [Fact]
    public void UnknownSettingsThrow()
    {
        var sim = Analyzer("N9020A");
        var sa = new ExtXsa(sim);
        Assert.Throws<Exception>(() => sa.MarkerFunction = "Peak");
        Assert.Throws<Exception>(() => sa.MarkerType = "Delta");
        Assert.Throws<Exception>(() => sa.VerticalScaleType = "dB");
        Assert.Throws<Exception>(() => sa.TriggerSetup("Gate", null, null, null));
        // Each unknown value throws before anything is sent, so only the constructor's command is
        // recorded.
        Assert.Equal(new[] { "INIT:CONT OFF" }, sim.Commands);
    }

    [Theory]
    [InlineData("E4440A", "INST:SEL SA|:SYSTem:PRESet|ROSC:OUTP:STATE ON|*OPC?")]
    [InlineData("N9020A", "INST:SEL SA|:SYSTem:PRESet|*OPC?")] // N90 models keep the reference output on
    public void PresetClearsTheInterfaceAndTurnsTheReferenceOutputOn(string model, string sent)
    {
        var sim = Analyzer(model);
        var sa = new ExtXsa(sim);
        sim.WriteDevice("*IDN?"); // a reply left unread
        sa.Preset();
        // Preset has to discard the pending *IDN? reply, so the next read times out.
        Assert.Throws<TimeoutException>(() => sim.ReadDevice());
        // Skip(2) drops the constructor's command and the *IDN? written above. Only the E4440A
        // sends ROSC:OUTP:STATE ON, yet both models report the reference output as on.
        Assert.Equal(sent.Split('|'), sim.Commands.Skip(2));
        Assert.True(sa.InternalReferenceOutState);
        // Align returns true and sends CAL:AUTO with the state it was given.
        Assert.True(sa.Align("ON"));
        Assert.Equal("CAL:AUTO ON", sim.Commands.Last());
    }
}
