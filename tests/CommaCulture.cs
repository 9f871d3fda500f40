using System;
using System.Globalization;
using System.Threading;

// Runs a step as on a station whose regional settings write decimals with a comma.
static class CommaCulture
{
    public static void Run(Action step)
    {
        CultureInfo old = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            step();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = old;
        }
    }
}
