// Stand-in for the driver wrapper assembly: the trace, written line by line to
// System.Diagnostics.Trace.
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWTrace
    {
        public S7DWTrace()
        {
        }

        public void Trace(string str)
        {
            System.Diagnostics.Trace.WriteLine(str);
        }

        public void Trace(string str, long result)
        {
            System.Diagnostics.Trace.WriteLine(str + " = " + result);
        }

        public static void TraceMe(string str)
        {
            System.Diagnostics.Trace.WriteLine(str);
        }
    }
}
