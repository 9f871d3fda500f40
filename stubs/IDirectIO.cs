// Stand-in: the direct I/O session of an instrument, which PXAIqAnalyzer and StepAttenuator are
// built on. The real one belongs to the station's instrument framework, which is not available here.
namespace Agilent.Etms.Drivers.Interfaces
{
    public interface IDirectIO
    {
        void WriteDevice(string command);
        string ReadDevice();
        int TimeOut_ms { get; set; }
        void Clear();
    }
}
