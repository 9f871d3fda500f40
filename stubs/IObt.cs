// Stand-in: the host connection that the caller of ExtSlug, ExtSnoopy and ExtXsa hands in. The
// real one belongs to the station's instrument framework, which is not available here.
using Agilent.Etms.Drivers.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    public interface IObt
    {
        string QueryDevice(string query);
        void QueryDevice(string query, out double value);
        void QueryDevice(string query, out int value);
        void WriteDevice(string command);
        string ReadDevice();
        bool OptionPresent(string option);
        double ReadAbus(string name, int average, double min, double max);
        void UnlockLatch(string latch);
        void LockLatch(string latch);
        void WriteLatch(string latch, int value);
        IDirectIO InstrumentDirectIO { get; }
    }
}
