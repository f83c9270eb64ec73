using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Wrapper for the S7 CC component Test Contracts
    /// </summary>
    public class S7Debug
    {
        /// <summary>
        /// Contains a reference to a s7 tracer.
        /// </summary>
        private S7Trace m_Trace;

        /// <summary>
        /// Contains a reference to a Test Contract Wrapper.
        /// </summary>
        private S7DWDebug m_S7DWDebug;

        /// <summary>
        /// Returns the S7DosWrapper.S7DWDebug object
        /// </summary>
        /// <value>The S7DosWrapper.S7DWDebug object</value>
        public S7DWDebug DWDebug
        {
            get
            {
                // Both branches return the same field, so this getter returns null exactly when
                // the wrapper field is null.
                if (m_S7DWDebug == null)
                    return null;
                return m_S7DWDebug;
            }
        }

        /// <summary>
        /// Creates a new instance of the S7Debug class
        /// </summary>
        public S7Debug()
        {
            m_S7DWDebug = new S7DWDebug();
            m_Trace = new S7Trace();
        }

        /// <summary>
        /// Creates a new instance of the S7Debug class with a connection
        /// </summary>
        public S7Debug(S7Conn conn)
        {
            // As with the datasets class, a missing connection throws instead of returning an
            // error code.
            if (conn == null)
                throw new ArgumentNullException("conn");
            S7DWConn handle = conn.DWConn;
            m_S7DWDebug = new S7DWDebug(handle);
            m_Trace = new S7Trace();
        }

        /// <summary>
        /// Creates a Test Contract whose ID is unknown.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="de2class">Connection class for the Test Contract.</param>
        /// <param name="functionId">Function number within function group (e.g. 1).</param>
        /// <param name="requestNumber">Pointer to the request number returned by this function to identify the contract in order to build a user contract ID.</param>
        /// <param name="requestBuffer">Buffer from which the request is taken.</param>
        /// <param name="resultBuffer">Pointer to the result buffer where the result is returned. Must point to a buffer of the size OAM_RAPISERVICE_NET_USERCONTRACT_RESULT_SIZE (for door interface V.1.1) or OAM_RAPISERVICE_NET_USERCONTRACT_RESULT_SIZE_V12 (for door interface V.1.2).</param>
        /// <returns></returns>
        public int CreateTestContract(DynamicModeManager dynamicMode, byte de2class, byte functionId, ref byte requestNumber, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7Debug::CreateTestContract()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // Request number and result buffer are not checked here. Their sizes are left to the
            // caller and the wrapper.
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.CreateTestContract(handle, 0, 0, 0, de2class, functionId, ref requestNumber, requestBuffer, ref resultBuffer);
            }
            else
            {
                Res = m_S7DWDebug.CreateTestContract(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, de2class, functionId, ref requestNumber, requestBuffer, ref resultBuffer);
            }
            return Res;
        }

        /// <summary>
        /// Deletes a Test Contract.
        /// </summary>
        /// <param name="userId">User-contract ID for contract to be deleted.</param>
        /// <returns></returns>
        public int DeleteTestContract(uint userId)
        {
            m_Trace.Trace("S7Debug::DeleteTestContract()");
            // Deleting by user-contract ID takes no dynamic-mode parameters. This call always runs
            // in the default mode.
            IntPtr handle = S7MessageLoopManager.HWnd;
            return m_S7DWDebug.DeleteTestContract(handle, userId);
        }

        /// <summary>
        /// Recreates a Test Contract.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="requestId">ID returned by the CPU from a successful call to Format RecreateContract.</param>
        /// <param name="resultBuffer">Pointer to the result buffer where the result, consisting of a response overlay, is returned.</param>
        /// <returns></returns>
        public int RecreateContract(DynamicModeManager dynamicMode, ref byte requestId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7Debug::RecreateContract()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.RecreateContract(handle, 0, 0, 0, ref requestId, ref resultBuffer);
            }
            else
            {
                Res = m_S7DWDebug.RecreateContract(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref requestId, ref resultBuffer);
            }
            return Res;
        }

        /// <summary>
        /// Starts or stops monitor cycles for a number of Test Contracts. Monitor cycles executed everytime the user program calls Monitor FB  
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="type">Start\Stop</param>
        /// <param name="Requests">Number of requests</param>
        /// <returns></returns>
        public int CpuManageTestContract(DynamicModeManager dynamicMode, OperationType type, byte[] Requests)
        {
            m_Trace.Trace("S7Debug::CpuManageTestContract()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            bool bStart;
            // Any operation type other than StartCommand counts as stop. An unknown value stops
            // the test contracts instead of being rejected.
            if (type == OperationType.StartCommand) bStart = true;
            else bStart = false;
            // A null list is rejected, but an empty one is passed on to the wrapper unchanged.
            if (Requests == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.CpuManageTestContract(handle, 0, 0, 0, bStart, Requests);
            }
            else
            {
                Res = m_S7DWDebug.CpuManageTestContract(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, bStart, Requests);
            }
            return Res;
        }

        /// <summary>
        /// Deletes a number of Test Contracts. 
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="Requests">Number of requests</param>
        /// <returns></returns>
        public int CpuDeleteTestContract(DynamicModeManager dynamicMode, byte[] Requests)
        {
            m_Trace.Trace("S7Debug::CpuDeleteTestContract()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // The same rule as for start and stop: null returns WrongParameter, and an empty array
            // is not checked.
            if (Requests == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.CpuDeleteTestContract(handle, 0, 0, 0, Requests);
            }
            else
            {
                Res = m_S7DWDebug.CpuDeleteTestContract(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, Requests);
            }
            return Res;
        }

        /// <summary>
        /// Returns a directory listing of all Test Contracts on the CPU. The results buffer contains pairs of T_BYTE values, one pair for each Test Contract returned on the CPU: 
        /// first byte contains the total number of Test Contracts; 
        /// second byte is the CPU-provided ID of the Test Contract. 
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="resultBuffer">Pointer to the result buffer where the result is returned.</param>
        /// <returns></returns>                
        public int DirAllTestContracts(DynamicModeManager dynamicMode, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7Debug::DirAllTestContracts()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.DirAllTestContracts(handle, 0, 0, 0, ref resultBuffer);
            }
            else
            {
                Res = m_S7DWDebug.DirAllTestContracts(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref resultBuffer);
            }
            return Res;
        }

        /// <summary>
        /// Reads detailed information about an existing Test Contract. 
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="requestType">Request type
        /// Request Types:
        ///  1 = general information
        ///  2 = UserProgram description
        ///  3 = EA list
        ///  4 = CPU resources
        ///  5 = monitor cycle time list
        ///  6 = diagnostic date
        /// </param>
        /// <param name="requestId">Unique identifier of the Test Contract obtained from an AtoContractDirRead call. The requested information is read back using a succeeding AtoContractDirRead-request.</param>
        /// <param name="resultBuffer">Pointer to the result buffer which contains the result of the read operation.</param>
        /// <returns></returns>
        public int ReadTestContract(DynamicModeManager dynamicMode, byte requestType, byte requestId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7Debug::ReadTestContract()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // The request type is forwarded without a range check. Values outside 1 to 6 reach the
            // wrapper unchanged.
            if (dynamicMode == null)
            {
                Res = m_S7DWDebug.ReadTestContract(handle, 0, 0, 0, requestType, requestId, ref resultBuffer);
            }
            else
            {
                Res = m_S7DWDebug.ReadTestContract(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestType, requestId, ref resultBuffer);
            }
            return Res;
        }


    }
}
