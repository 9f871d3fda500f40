// Stand-in: the base of drivers that talk to an instrument over direct I/O. The real one belongs to
// the station's instrument framework, which is not available here.
using Agilent.Etms.Drivers.Interfaces;

namespace Agilent.Etms.Drivers
{
    public abstract class InstrumentBase
    {
        private IDirectIO mDirectIO;

        protected InstrumentBase(IDirectIO directIO)
        {
            mDirectIO = directIO;
        }

        public void WriteDevice(string command)
        {
            mDirectIO.WriteDevice(command);
        }

        public string QueryDevice(string query)
        {
            mDirectIO.WriteDevice(query);
            return mDirectIO.ReadDevice();
        }

        public int TimeOut_ms
        {
            get { return mDirectIO.TimeOut_ms; }
            set { mDirectIO.TimeOut_ms = value; }
        }
    }
}
