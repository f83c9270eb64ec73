using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /*
    * Class: S7NetPb
    * Internal .net-wrapper class to expand the previous implemented PG-SlaveDiagnose to NetConfiguration.
    * 
    * Refactored to be able to use the new DynamicModeManager classes in .net
    * and warper and core code implement the common used functions in the 
    * OLMs project

    */
    public class S7NetPb
    {
        // MY MEMBERS
        S7Trace   m_Trace;
        // S7DWWrapper class
        S7DWNetPb m_S7DWNetPb;

        //private to get exception from constructor of default
        private S7NetPb()
        {

        }
            
        /// <summary>
        /// The device name is handed unchanged to the wrapper, which holds the native state for
        /// every call on this instance.
        /// </summary>
        public S7NetPb(string localDevice)
        {
            m_Trace = new S7Trace();
            m_S7DWNetPb = new S7DWNetPb(localDevice);
            return;
        }

        /*
        * Function: GetLifeList
        * Internal function to support GetLifeList functionality of DP_Vis
        */
        public int GetLifeList(DynamicModeManager dynamicMode, ref byte[] resultBuffer, ref long readBytes)
        {
            int result = 0;

            // Every request is sent with the window handle of the shared message loop, so replies
            // reach the handler that loop owns.
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            
            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.GetLifeList(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref resultBuffer, ref readBytes);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.GetLifeList(hWnd, 0, 0, 0, ref resultBuffer, ref readBytes);

            // The wrapper's return code is passed through unchanged; zero means success.
            return result;
        }
        /*
        * Function: GetDirectPlc
        * Internal function to support function GetDirectPlc of DP_Vis
        */
        public int GetDirectPlc(DynamicModeManager dynamicMode, ref byte[] resultBuffer)
        {
            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.GetDirectPlc(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref resultBuffer);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.GetDirectPlc(hWnd, 0, 0, 0, ref resultBuffer);

            return result;
        }
        /*
        * Function: SlaveDiagnose
        * Internal function to support function SlaveDiagnose of DP_Vis
        */
        public int SlaveDiagnose(DynamicModeManager dynamicMode, short dpSlaveAddress, byte[] resultBuffer, ref long readBytes)
        {
           // An empty or missing buffer is rejected before the native call, so the wrapper never
           // has to write diagnostics into nothing.
           if(resultBuffer == null || resultBuffer.Length == 0)
               return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

           // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.SlaveDiagnose(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, dpSlaveAddress, resultBuffer, ref readBytes);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.SlaveDiagnose(hWnd, 0, 0, 0, dpSlaveAddress, resultBuffer, ref readBytes);

            return result;
        }
        /*
        * Function: SetSlaveAddress
        * Internal function to support function SetSlaveAddress of DP_Vis
        */
        public int SetSlaveAddress(DynamicModeManager dynamicMode, short oldDpSlaveAddress, short newDpSlaveAddress, bool noAddChange, int identNumber, byte[] requestBuffer)
        {
            // Both addresses must lie in 0..126; anything outside is refused with OA_EINVAL before
            // the bus is touched, so 127 or a negative value never reaches the slave.
            if(oldDpSlaveAddress < 0 || oldDpSlaveAddress > 126 ||
               newDpSlaveAddress < 0 || newDpSlaveAddress > 126 )
               return (int)Error.OA_EINVAL;

            // Unlike the diagnostic reads, requestBuffer is not checked here and goes to the
            // wrapper as it stands.
            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.SetSlaveAddress(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, oldDpSlaveAddress, newDpSlaveAddress, noAddChange, identNumber, requestBuffer);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.SetSlaveAddress(hWnd, 0, 0, 0, oldDpSlaveAddress, newDpSlaveAddress, noAddChange, identNumber, requestBuffer);

            return result;
        }
        /*
        * Function: GetReport
        * Internal function to support function GetReport of DP_Vis
        * 
        */
        public int GetReport(DynamicModeManager dynamicMode, byte[] resultBuffer, ref long readBytes)
        {
            // The same empty-buffer guard as SlaveDiagnose keeps the report read from running with
            // no space for the data.
            if(resultBuffer == null || resultBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.GetReport(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, resultBuffer, ref readBytes);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.GetReport(hWnd, 0, 0, 0, resultBuffer, ref readBytes);

            return result;
        }
        /*
        * Function: GetBaudrate
        * Internal function to support function GetBaudrate of DP_Vis
        * 
        */
        public int GetBaudrate(DynamicModeManager dynamicMode, byte[] resultBuffer, ref long readBytes)
        {
            // A missing or empty buffer returns OA_EINVAL and no request goes out.
            if(resultBuffer == null || resultBuffer.Length  == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;
            
            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.GetBaudrate(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, resultBuffer, ref readBytes);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.GetBaudrate(hWnd, 0, 0, 0, resultBuffer, ref readBytes);

            return result;
        }

        /// <summary>
        /// Reads the bus parameters with the same dynamic-mode rule as the other reads: with no
        /// manager, mode, request id and confirm id are all sent as zero.
        /// </summary>
        public int GetBusParams(DynamicModeManager dynamicMode, byte[] resultBuffer, ref long readBytes)
        {
            if (resultBuffer == null || resultBuffer.Length == 0)
                return (int)Error.OA_EINVAL;

            var result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // dynamicMode must be provided by DynamicModeManager which already checked if it's needed or not
            if (dynamicMode != null)
                // use request of dynamicManager
                result = m_S7DWNetPb.GetBusParams(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, resultBuffer, ref readBytes);
            else
                // no dynamic mode is required for this parameter access because PG or OP port of PG are used
                result = m_S7DWNetPb.GetBusParams(hWnd, 0, 0, 0, resultBuffer, ref readBytes);

            return result;
        }

    }
}
