// Stand-in: the station's manufacturing utilities, of which the drivers use only the pause.
using System.Threading;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    public static class MiscUtils
    {
        public static void sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
