using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Wraps the message functions; the default constructor builds the wrapper without a
    /// connection.
    /// </summary>
    public class S7Pmc
    {
        // S7DWWrapper class
        S7DWPmc     m_S7DWPmc;

        public S7Pmc()
        {
            // S7DWWrapper class
            m_S7DWPmc = new S7DWPmc();
        }
        public S7Pmc(S7Conn Connection)
        {
            S7DWConn MyDwConn = Connection.DWConn;
            m_S7DWPmc = new S7DWPmc(MyDwConn);
        }

        /*
        * Function: PmcUpdate
        * Internal function to handle data exchange with PMC of CPUs
        * 
        * Param:    requestBuffer
        * Return:   resultBuffer (pointer)
        * Return:   success of failure
        */
        public int PmcUpdate(DynamicModeManager dynamicMode, byte [] requestBuffer, ref byte[] resultBuffer)
        {
            // An empty request returns OA_EINVAL before any native call.
            if (requestBuffer == null || requestBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWPmc.PmcUpdate(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, 5, requestBuffer, ref resultBuffer);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWPmc.PmcUpdate(hWnd, 0, 0, 0, requestBuffer, ref resultBuffer);

            return result;
        }

        /*
        * Function: PmcMsgMode
        * Internal function to setup user application with alarm group
        * PLC for specific plc
        * 
        * Param:    requestBuffer
        * Return:   resultBuffer (pointer)
        * Return:   success of failure
        */
		public int PmcMsgMode(string userName, DynamicModeManager dynamicMode, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            // Both the user name and the request buffer must be non-empty.
            if (userName == null || userName.Length == 0 || requestBuffer == null || requestBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWPmc.PmcMsgMode(hWnd, userName, dynamicMode.DynamicMode, dynamicMode.RequestId, 0, requestBuffer, ref resultBuffer);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWPmc.PmcMsgMode(hWnd, userName, 0, 0, 0, requestBuffer, ref resultBuffer);

            return result;
        }

        /*
        * Function: PmcMsgOnOff
        * Internal function to setup user application with alarm group
        * PLC for specific plc
        * 
        * Param:    requestBuffer
        * Return:   resultBuffer (pointer)
        * Return:   success of failure
        */
        public int PmcMsgOnOff(uint mode, uint functionId, uint[] idList, ref byte[] resultBuffer)
        {
            // No argument is checked here; idList and mode go to the wrapper as they stand.
            IntPtr hWnd    = S7MessageLoopManager.HWnd;
            return m_S7DWPmc.PmcMsgOnOff(hWnd, mode, functionId, idList, ref resultBuffer);
        }

        /*
        * Function: PmcMsgAck
        * Internal function to setup user application with alarm group
        * PLC for specific plc
        * 
        * Param:    requestBuffer
        * Return:   resultBuffer (pointer)
        * Return:   success of failure
        */
		public int PmcMsgAck(uint functionId, DynamicModeManager dynamicMode, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            // An empty request returns OA_EINVAL before any native call.
            if (requestBuffer == null || requestBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWPmc.PmcMsgAck(hWnd, functionId, dynamicMode.DynamicMode, dynamicMode.RequestId, 5, requestBuffer, ref resultBuffer);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWPmc.PmcMsgAck(hWnd, functionId, 0, 0, 0, requestBuffer, ref resultBuffer);

            return result;
        }
    }
}
