/*
 * Runs each of seven drivers against a fresh SimulatedInstrument built by NewInstrument, so the
 * commands, latch writes and stored settings of one section never reach the next. Each section
 * first sets a driver's properties, then calls its actions, then reads its results. It ends with
 * PrintSent, which lists everything the driver sent. RunIqAnalyzer holds the sequence that the two
 * IQ analyzers share.
 */
using System;
using System.Linq;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;

// Starts each driver on the simulated instrument from stubs/ and prints what it returns and sends.
class Program
{
    static SimulatedInstrument NewInstrument()
    {
        // The strings after the model number are the only option codes for which OptionPresent
        // answers true.
        var sim = new SimulatedInstrument("N9030A", "503", "MPB", "P26");
        // What the instrument measures or reports itself.
        sim.Reply("*IDN?", "Simulated,N9030A,SIM0001,1.0");
        // Each reply has a single answer, so the simulator repeats it on every matching query
        // instead of using it up. A query with neither a reply nor a stored setting gets no
        // answer, and the read throws TimeoutException.
        sim.Reply("FETC:WAV1?", "-21.0,-18.2,-21.3,-3.1,9.8");
        sim.Reply("FETC:WAV2?", "0.12,-0.25,0.31,-0.04");
        sim.Reply("TRACE? TRACE1", "-80.1,-79.5,-30.2,-79.9,-80.3");
        sim.Reply("CALC:MARK:Y?", "-30.2");
        sim.Reply("CALC:MARK:X?", "1000500000");
        sim.Reply("STAT:QUES:FREQ?", "0");
        // ReadAbus returns this value whatever averaging and limits it is asked for, and throws
        // TimeoutException for any name not listed here.
        sim.AbusReadings["ABUS_ALC_LOOP_INT"] = 1.2;
        return sim;
    }

    static void Print(string name, object value)
    {
        Console.WriteLine("  {0} = {1}", name, value);
    }

    static void PrintSent(SimulatedInstrument sim)
    {
        // Commands holds queries as well as plain writes, in the order they were sent.
        Console.WriteLine("  sent: " + string.Join(" | ", sim.Commands));
        // Latch writes are printed only when the driver made some.
        if (sim.LatchWrites.Count > 0)
            Console.WriteLine("  latches: " + string.Join(" | ", sim.LatchWrites.Select(w => w.Key + "=" + w.Value)));
        Console.WriteLine();
    }

    // A caller that swaps the two IQ analyzers sees them through IIqWaveformAnalyzer.
    static void RunIqAnalyzer(IIqWaveformAnalyzer iq)
    {
        iq.ModePreset();
        // These settings are written before InitiateMeasurement and read back after it. A getter
        // that queries the instrument is then answered from the value the setter stored, when both
        // use the same header.
        iq.Frequency_MHz = 2400;
        iq.ReferenceLevel_dBm = -10;
        iq.IfPath = "B80M";
        iq.AutoRange = true;
        iq.InitiateMeasurement();
        Print("Frequency_MHz", iq.Frequency_MHz);
        Print("IfPath", iq.IfPath);
        Print("MeanPower_dBm", iq.MeanPower_dBm);
        Print("PkToMeanPower_dB", iq.PkToMeanPower_dB);
        Print("ReadTrace", string.Join(", ", iq.ReadTrace()));
    }

    static void Main()
    {
        Console.WriteLine("ExtSlug");
        var sim = NewInstrument();
        var slug = new ExtSlug(sim);
        slug.Frequency_MHz = 2400;
        slug.Amplitude_dBm = -10;
        slug.RFState = true;
        slug.AlcOpen = false;
        slug.AttenStep = 20;
        Print("Frequency_MHz", slug.Frequency_MHz);
        Print("AlcOpen", slug.AlcOpen);
        Print("Unleveled", slug.Unleveled);
        Print("MaxFrequency_MHz", slug.MaxFrequency_MHz);
        PrintSent(sim);

        Console.WriteLine("M9430xIqAnalyzer");
        sim = NewInstrument();
        RunIqAnalyzer(new M9430xIqAnalyzer(sim));
        PrintSent(sim);

        Console.WriteLine("PXAIqAnalyzer");
        sim = NewInstrument();
        RunIqAnalyzer(new PXAIqAnalyzer(sim));
        PrintSent(sim);

        Console.WriteLine("ExtSnoopy");
        sim = NewInstrument();
        var snoopy = new ExtSnoopy(sim);
        snoopy.SelectRFPort("RFIO1");
        Print("CalArrayField", snoopy.CalArrayField("SrcInstr_System_Flatness_RFIO1"));
        PrintSent(sim);

        Console.WriteLine("ExtXsa");
        sim = NewInstrument();
        var xsa = new ExtXsa(sim);
        xsa.Frequency_MHz = 1000;
        xsa.FrequencySpan_MHz = 10;
        xsa.SweepNumPoints = 5;
        xsa.RFPath = ExtXsa.XsaRFPath.PreselectorBypass;
        xsa.TriggerSetup("Video", -30, true, null);
        xsa.MarkerType = "Normal";
        xsa.TakeSweep();
        Print("ModelType", xsa.ModelType);
        Print("MarkerRead", xsa.MarkerRead());
        Print("MarkerReadXAxis", xsa.MarkerReadXAxis());
        Print("ReadTrace", string.Join(", ", xsa.ReadTrace()));
        Print("PreampMaxFreq_Mhz", xsa.PreampMaxFreq_Mhz);
        Print("ReferenceFrequencyLocked", xsa.ReferenceFrequencyLocked);
        PrintSent(sim);

        Console.WriteLine("M9430xSource");
        sim = NewInstrument();
        var source = new M9430xSource(sim);
        source.Frequency_MHz = 7000;
        source.Amplitude_dBm = -5;
        source.LoadArbWaveform("lte20");
        source.ARBState = true;
        source.RFState = true;
        Print("Frequency_MHz", source.Frequency_MHz);
        PrintSent(sim);

        Console.WriteLine("StepAttenuator");
        sim = NewInstrument();
        var attenuator = new StepAttenuator(sim);
        // 37 dB is neither a multiple of 10 nor within 11 dB, so neither step table reaches it
        // alone.
        attenuator.AttenuatorX = AttenuatorType.TenDbStepsTo110dB;
        attenuator.AttenuatorY = AttenuatorType.OneDbStepsTo11dB;
        attenuator.SetAttenuation(37);
        PrintSent(sim);
    }
}
