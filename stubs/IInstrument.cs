// Stand-in: the instrument side of the host connection, to which ExtXsa casts its host. The real
// one belongs to the station's instrument framework, which is not available here.
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    public interface IInstrument
    {
        string ModelNumber { get; }
        void OperationComplete();
        int TimeOut_ms { get; set; }
    }
}
