namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    using Siemens.Automation.OnlineAccess.OnlineInterface;
    using Siemens.Automation.OnlineAccess.S7DosWrapper;
    using System;

    public partial class S7Conn
    {
        /// <summary>
        /// Opens the connection. The open mode is kept for ReadSzl and ReadSzlObject, the shared
        /// message loop is loaded unless NoMsgHandler is set, and the result decides the
        /// legitimation state.
        /// </summary>
        public int Open(DynamicModeManager dynamicMode, OamConnectionOpenModes openMode, byte[] resultBuffer, ref uint errorIndex)
        {
            this.m_Trace.Trace("S7Conn::Open()");
            int retVal = 0;
            this.m_OpenMode = openMode;
            if (!this.NoMsgHandler && !this.m_MsgLoopActive)
            {
                S7MessageLoopManager.LoadMessageHandler();
                this.m_MsgLoopActive = true;
            }
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.Open(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, (uint) openMode, resultBuffer, ref errorIndex);
            }
            else
            {
                retVal = this.m_S7DWConn.Open(hWnd, 0, 0, 0, (uint) openMode, resultBuffer, ref errorIndex);
            }
            // A failed open gives the shared message loop back, as Close does.
            if (retVal != 0 && this.m_MsgLoopActive)
            {
                S7MessageLoopManager.UnloadMessageHandler();
                this.m_MsgLoopActive = false;
            }
            this.SetLegitimation(retVal);
            return retVal;
        }
    }
}
