using System.Runtime.ExceptionServices;
using System.Security;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// contains traces to display marked results for runtime analysis (slopes, brakes)
    /// </summary>
    public class S7Trace
    {
        /// <summary>
        /// Each S7Trace owns its own native trace wrapper; the static TraceMe goes through the
        /// wrapper type directly.
        /// </summary>
        readonly S7DWTrace m_Trace = new Siemens.Automation.OnlineAccess.S7DosWrapper.S7DWTrace();

        /// <summary>
        /// Standard trace output of a string 
        /// </summary>
        /// <param name="str">trace text</param>
        public void Trace(string str)
        {
            m_Trace.Trace(str);
        }

        public void Trace(string str, long result)
        {
            m_Trace.Trace(str, result);
        }

        /// <summary>
        /// Static form for callers without an S7Trace instance.
        /// </summary>
        public static void TraceMe(string str)
        {
            S7DWTrace.TraceMe(str);
        }
    }
}
