/*
 * Checks that ExtSnoopy sends one command to select a port, maps a calibration array name to a
 * field, and throws on unknown names.
 */
using System;
using Agilent.Etms.MeasurementDrivers.MBO;
using Stubs;
using Xunit;

public class ExtSnoopyTests
{
    [Fact]
    public void SelectsThePortAndNamesTheCalibrationArrayInAnyCase()
    {
        var sim = new SimulatedInstrument("N5182B");
        var snoopy = new ExtSnoopy(sim);
        snoopy.SelectRFPort("RFIO2");
        // Exactly one command is expected, so SelectRFPort sends no query or extra write.
        Assert.Equal(new[] { "SENS:FEED:RF:PORT:OUTP RFIO2" }, sim.Commands);
        Assert.Equal("3053", snoopy.CalArrayField("SrcInstr_Match_Adjust_RFIO2"));
    }

    [Fact]
    public void UnknownPortOrArrayNameThrows()
    {
        var snoopy = new ExtSnoopy(new SimulatedInstrument("N5182B"));
        // Assert.Throws requires the thrown type to be exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => snoopy.SelectRFPort("RFIO3"));
        Assert.Throws<Exception>(() => snoopy.CalArrayField("srcinstr_system_flatness"));
    }
}
