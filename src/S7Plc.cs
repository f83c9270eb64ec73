using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// A thin pass-through to the clock functions of the wrapper for one connection.
    /// </summary>
    public class S7Plc
    {
        // MY MEMBERS
        S7Trace     m_Trace;
        // S7DWWrapper class
        S7DWPlc     m_S7DWPlc;

        /// <summary>
        /// Connection must not be null; its wrapper connection is used at once.
        /// </summary>
        public S7Plc(S7Conn Connection)
        {
            S7DWConn MyDwConn = Connection.DWConn;
            m_Trace = new S7Trace();
            m_S7DWPlc = new S7DWPlc(MyDwConn);
        }

        /*
        * Function: SetPlcTime
        * Transfers time to PLC. Called (transport path) from Plc.cs .
        * 
        * Param:    bytes of data to send
        * Returns:  0 for success or standard error code
        */
        public int SetPlcTime(byte [] timeBuffer, uint timeBytes)
        {
            m_Trace.Trace("S7Plc::SetPlcTime()");

            // An empty buffer is refused; timeBytes is not compared with the buffer length.
            if (timeBuffer == null || timeBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            IntPtr hWnd = S7MessageLoopManager.HWnd;
            return m_S7DWPlc.SetPlcTime(hWnd, timeBuffer, timeBytes);
        }

        /*
        * Function: SetPlcTimeAndState
        * Transfers time to PLC. Called (transport path) from Plc.cs .
        * 
        * Param:    bytes of data to send:
        *           flags               to control time of day synchronization for ET200x devices
        * Returns:  0 for success or standard error code
        */
        public int SetPlcTimeAndState(byte [] timeBuffer, uint timeBytes, ulong flags)
        {
            m_Trace.Trace("S7Plc::SetPlcTimeAndState()");
            
            if (timeBuffer == null || timeBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // flags is cast to uint, so any bits above 32 are dropped.
            return m_S7DWPlc.SetPlcTimeAndState(hWnd, timeBuffer, timeBytes, (uint)flags);
        }

        /*
        * Function: GetPlcTime
        * Reads time from PLC. Called (transport path) from Plc.cs .
        * 
        * Param:    bytes of data to send
        * Returns:  0 for success or standard error code
        */
        public int GetPlcTime( byte [] timeBuffer, ref uint readBytes)
        {
            m_Trace.Trace("S7Plc::GetPlcTime()");

            if(timeBuffer == null || timeBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            IntPtr hWnd = S7MessageLoopManager.HWnd;
            return m_S7DWPlc.GetPlcTime(hWnd, timeBuffer, ref readBytes);
        }

        /*
        * Function: GetPlcTimeAndState
        * Reads time from PLC. Called (transport path) from Plc.cs .
        * 
        * Param:    bytes of data to send
        * Returns:  0 for success or standard error code
        */
        public int GetPlcTimeAndState(byte [] timeBuffer, ref uint readBytes, ulong flags)
        {
            m_Trace.Trace("S7Plc::GetPlcTimeAndState()");

            if (timeBuffer == null || timeBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // As with the setter, the upper 32 bits of flags are dropped.
            return m_S7DWPlc.GetPlcTimeAndState(hWnd, timeBuffer, ref readBytes, (uint)flags);
        }
    }
}
