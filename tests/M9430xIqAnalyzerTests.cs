/*
 * Tests M9430xIqAnalyzer, and PXAIqAnalyzer in the culture case, through the IIqWaveformAnalyzer
 * interface. They run over a SimulatedInstrument that records commands, returns canned replies and
 * holds latches by name. Some settings go through named latches rather than commands. A second
 * driver built on the same simulator is expected to read every setting back from the instrument
 * rather than from its own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class M9430xIqAnalyzerTests
{
    [Fact]
    public void MeasurementSettingsAndResults()
    {
        var sim = new SimulatedInstrument("M9430A");
        sim.Reply("FETC:WAV1?", "-20,-17.5,-21.25,-3,9.75");
        sim.Reply("FETC:WAV2?", "0.5,-0.25,0.125");
        sim.Reply(":CALC:WAV:MARK1:Y?", "-22.5");
        sim.Reply("STAT:QUES:INT:COND?", "18");
        sim.Reply("status:Operation:Condition?", "0");
        IIqWaveformAnalyzer iq = new M9430xIqAnalyzer(sim);
        iq.ModePreset();
        iq.Frequency_MHz = 2400;
        iq.ReferenceLevel_dBm = -15;
        iq.DigIfBw_kHz = 100;
        iq.MeasTime_ms = 20;
        iq.TriggerType = "VID";
        iq.VideoTriggerLevel = -30;
        iq.BurstAbsTriggerLevel = -25;
        iq.AveragingOn = true;
        iq.NumAverages = 10;
        iq.BandMarkerOn = true;
        iq.MarkerSetBand(1, 19);
        iq.InitiateMeasurement();

        // ModePreset waits on *OPC? after each of mode select, preset and configure. The band span
        // of 0.019 is 0.95 × the 20 ms measurement time, in seconds, while the band edges go out
        // in ms.
        Assert.Equal(new[] {
            "INST:SEL BASIC", "*OPC?", "SYST:PRES", "*OPC?", "CONF:WAV", "*OPC?",
            ":SENS:FREQ:CENT 2400 MHz", ":DISP:WAV:VIEW:WIND:TRAC:Y:RLEV -15 dBm", ":SENS:WAV:DIF:BAND 100 kHz",
            ":SENS:WAV:SWE:TIME 20 ms", "Trig:WAV:Sour VID", "TRIG:VID:LEV -30 dBm", "TRIG:RFB:LEV:ABS -25 dBm",
            "SENS:WAV:AVER ON", ":SENS:WAV:AVER:COUN 10", "CALC:WAV:MARK:FUNC BPOW", "CALC:WAV:MARK:FUNC:BAND:SPAN 0.019",
            ":CALC:WAV:MARK1:FUNC:BAND:LEFT 1 ms", ":CALC:WAV:MARK1:FUNC:BAND:RIGH 19 ms", "INIT:IMM" }, sim.Commands);
        Assert.Equal(0, sim.ReadLatch("Receiver_UseShiftIF"));

        // A second driver on the same instrument reads the settings back from it.
        var fresh = new M9430xIqAnalyzer(sim);
        Assert.Equal(2400, fresh.Frequency_MHz);
        Assert.Equal(-15, fresh.ReferenceLevel_dBm);
        Assert.Equal(100, fresh.DigIfBw_kHz);
        Assert.Equal(20, fresh.MeasTime_ms);
        Assert.Equal("VID", fresh.TriggerType);
        Assert.Equal(-30, fresh.VideoTriggerLevel);
        Assert.Equal(-25, fresh.BurstAbsTriggerLevel);
        Assert.True(fresh.AveragingOn);
        Assert.Equal(10, fresh.NumAverages);
        Assert.True(fresh.BandMarkerOn);
        // Mean power is the third field of the FETC:WAV1? reply and peak-to-mean the fifth;
        // ReadTrace parses FETC:WAV2? instead.
        Assert.Equal(-21.25, iq.MeanPower_dBm);
        Assert.Equal(9.75, iq.PkToMeanPower_dB);
        Assert.Equal(new[] { 0.5, -0.25, 0.125 }, iq.ReadTrace());
        Assert.Equal(-22.5, iq.MarkerPower);
        Assert.True(iq.OverloadCond);
        Assert.True(iq.statusOperCond);
    }

    /// <summary>
    /// The gain search always starts at -44. Each measurement is INIT:IMM followed by FETC:WAV1?,
    /// and the final gain is followed by one more INIT:IMM without a fetch.
    /// </summary>
    [Theory]
    [InlineData(new[] { "-20" }, -36)]        // 10 dB more than at gain -44
    [InlineData(new[] { "-50" }, -8)]         // capped at -8
    [InlineData(new[] { "-70", "-16" }, 6)]   // over 46 dB: measured again at gain 2
    [InlineData(new[] { "-70", "-30" }, 8)]   // capped at 8
    public void AutoRangePicksTheGainThatBringsTheMeanPowerNearMinus10dBm(string[] meanPowers, int gain)
    {
        var sim = new SimulatedInstrument("M9430A");
        // Each canned reply carries only the mean power, in the third field, and successive
        // fetches take successive replies.
        sim.Reply("FETC:WAV1?", meanPowers.Select(p => "0,0," + p + ",0,0").ToArray());
        IIqWaveformAnalyzer iq = new M9430xIqAnalyzer(sim);
        iq.AutoRange = true;
        iq.InitiateMeasurement();

        var expected = new List<string> { "SERV:PROD:POW:RF:FEND:GAIN -44", "INIT:IMM", "FETC:WAV1?" };
        if (meanPowers.Length == 2)
            expected.AddRange(new[] { "SERV:PROD:POW:RF:FEND:GAIN 2", "INIT:IMM", "FETC:WAV1?" });
        expected.AddRange(new[] { "SERV:PROD:POW:RF:FEND:GAIN " + gain, "INIT:IMM" });
        Assert.Equal(expected, sim.Commands);
        // The Receiver UseRfCorrection latch is written 0 and then 1, so RF correction is switched
        // back on at the end.
        Assert.Equal(new[] { 0, 1 }, sim.LatchWrites.Where(w => w.Key == "Receiver UseRfCorrection").Select(w => w.Value));
    }

    [Fact]
    public void TriggerModeAndAlignment()
    {
        var sim = new SimulatedInstrument("M9430A");
        var iq = new M9430xIqAnalyzer(sim);
        iq.SweepContinuous = false;
        // TrigCont queries INIT:CONT? in upper case, while SweepContinuous sends and queries in
        // lower case, so both spellings show up in the command list.
        Assert.False(iq.TrigCont);
        iq.TrigCont = true;
        // The instrument answers INIT:CONT? with 1, so both readings see the continuous sweep.
        Assert.True(iq.TrigCont);
        Assert.True(iq.SweepContinuous);
        iq.AutoAlign = "OFF";
        iq.RunAlignment("RFG");

        Assert.Equal(new[] { "init:cont off", "INIT:CONT?", "INIT:CONT ON", "INIT:CONT?", "init:cont?", ":CAL:AUTO OFF", ":CAL:RFG" }, sim.Commands);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NumbersKeepTheirDecimalPointUnderACommaCulture(bool pxa)
    {
        var sim = new SimulatedInstrument("M9430A");
        sim.Reply(":SENS:FREQ:CENT?", "2.4005E+09");
        sim.Reply("freq:cent?", "2.4005E+09");
        sim.Reply("FETC:WAV1?", "-20,-17.5,-21.25,-3,9.75");
        // Parsing and formatting must not depend on the thread culture: 2.4005E+09 Hz reads as
        // 2400.5 MHz, and -10.5 is sent with a point, not a comma. Both query spellings have
        // replies because the two driver classes phrase the frequency query differently.
        CommaCulture.Run(() =>
        {
            IIqWaveformAnalyzer iq = pxa ? (IIqWaveformAnalyzer)new PXAIqAnalyzer(sim) : new M9430xIqAnalyzer(sim);
            Assert.Equal(2400.5, iq.Frequency_MHz);
            Assert.Equal(-21.25, iq.MeanPower_dBm);
            iq.ReferenceLevel_dBm = -10.5;
        });
        Assert.Contains(sim.Commands, c => c.Contains("Y:RLEV -10.5"));
    }

    [Theory]
    [InlineData("B160M", 0)]
    [InlineData("B80M", 1)]
    [InlineData("B40M", 2)]
    [InlineData("B15M", 3)]
    public void IfPathGoesThroughTheIfFilterLatch(string path, int latch)
    {
        var sim = new SimulatedInstrument("M9430A");
        // Each IfPath name maps to one Receiver IfFilter value: B160M to 0, B80M to 1, B40M to 2
        // and B15M to 3. A fresh driver maps the latch value back to the same name.
        new M9430xIqAnalyzer(sim).IfPath = path;
        Assert.Equal(latch, sim.ReadLatch("Receiver IfFilter"));
        Assert.Equal(path, new M9430xIqAnalyzer(sim).IfPath);
    }

    [Fact]
    public void IfPathRejectsAnUnknownSettingOrLatchValue()
    {
        var sim = new SimulatedInstrument("M9430A");
        Assert.Throws<Exception>(() => new M9430xIqAnalyzer(sim).IfPath = "B10M");
        // A latch value with no name, such as 4, makes the getter throw as well.
        sim.WriteLatch("Receiver IfFilter", 4);
        Assert.Throws<Exception>(() => new M9430xIqAnalyzer(sim).IfPath);
    }
}
