// Stand-in: the host connection that the caller of M9430xIqAnalyzer and M9430xSource hands in.
// The real one belongs to the station's instrument framework, which is not available here.
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    public interface IM9430xDutDriver
    {
        string QueryDevice(string query);
        void WriteDevice(string command);
        int TimeOut_ms { get; set; }
        void WriteLatch(string latch, int value);
        int ReadLatch(string latch);
    }
}
