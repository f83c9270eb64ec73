using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Parameter for CyclicRead
    /// </summary>
    public class CyclicInfo
    {
        /// <summary>
        /// gets or sets number of the variable to read
        /// </summary>
		public byte VarNr { get; set; }
			
		/// <summary>
		/// Base time unit for cyclic reads; the effective period is this base multiplied by
		/// MultipleTime.
		/// </summary>
		public byte TimeBase { get; set; }

		public byte MultipleTime { get; set; }
 
		/// <summary>
		/// Standard constructor of CyclicInfo
		/// </summary>
		/// <param name="varNr">Variable number</param>
		/// <param name="timeBase">Factor for multiple of Base time</param>
		/// <param name="multipleTime">multiple of base time</param>
		public CyclicInfo(byte varNr, byte timeBase, byte multipleTime)
		{
			this.VarNr = varNr;
			this.TimeBase = timeBase;
			this.MultipleTime = multipleTime;
		}
    }

	//We need shorter Names for the Delegate.
	public delegate void S7ConnAsyncCallback(S7Conn s7conn, Int32 requestId, Int32 confirmId);

    /// <summary>
    ///Helper Class to support asynchronous variable calls 
    /// </summary>
    public class S7Variable
    {
        readonly S7Trace                        m_Trace;
        readonly S7DWVariable                   m_S7DWVariable;

        /// <summary>
        /// Builds a wrapper with no connection; only the connection-bound constructor ties native
        /// calls to an S7Conn.
        /// </summary>
        public S7Variable() 
        {
            m_Trace = new S7Trace();
            m_S7DWVariable = new S7DWVariable();

        }

        /// <summary>
        ///  Constructor of S7Variables 
        /// </summary>
        /// <param name="Connection"></param>
        public S7Variable(S7Conn Connection)
        {    
            // Connection must be non-null; its DWConn is used directly.
            S7DWConn dwconn = Connection.DWConn;
            m_Trace = new S7Trace();
            m_S7DWVariable = new S7DWVariable(dwconn);

        }


		/// <summary>
		/// Read Variable
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="useSegmentation">Flag if segmentation is used</param>
		/// <param name="requestBuffer"> request buffer for USB read data </param>
		/// <param name="resultBuffer">result buffer for USB read data </param>
		/// <param name="numberOfVariables"> number of variables for acyclic read</param> 
		/// <returns> 0 or error code </returns>
		public int ReadVariable(DynamicModeManager dynamicMode, bool useSegmentation,
				byte[] requestBuffer, ref byte[] resultBuffer, byte numberOfVariables)
		{
			m_Trace.Trace("S7Variable::ReadVariable");
			// An empty request is rejected before the native call, so resultBuffer keeps its
			// incoming value.
			if ( requestBuffer == null || requestBuffer.Length == 0)
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			}
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;

			if ( dynamicMode == null) 
			{
				// A null dynamicMode sends a synchronous read, with all dynamic ids zero.
				er = m_S7DWVariable.ReadVariable(dialogHwnd, 0, 0, 0 , useSegmentation, 
				requestBuffer, out resultBuffer, numberOfVariables);
			} 
			else 
			{
				er = m_S7DWVariable.ReadVariable(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, 
				useSegmentation, requestBuffer, out resultBuffer, numberOfVariables) ;
			}

			return er;
		}


		/// <summary>
		/// Write Variable
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="useSegmentation">Flag if segmentation is used</param>
		/// <param name="requestBuffer"> request buffer for USB write data </param>
		/// <param name="resultBuffer">result buffer for USB write data </param>
		/// <param name="numberOfVariables"> number of variables for acyclic write</param> 
		/// <returns> 0 or error code </returns>
		public int WriteVariable(DynamicModeManager dynamicMode, bool useSegmentation, 
								byte[] requestBuffer, ref byte[] resultBuffer, byte numberOfVariables)
		{
			if ( requestBuffer == null || requestBuffer.Length == 0)
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			}
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;

			if ( dynamicMode == null) 
			{
				er = m_S7DWVariable.WriteVariable(dialogHwnd, 0, 0, 0 , useSegmentation,
				requestBuffer, out resultBuffer, numberOfVariables);
			} 
			else 
			{
				er = m_S7DWVariable.WriteVariable(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, 
				useSegmentation, requestBuffer, out resultBuffer, numberOfVariables);
			}

			return er;
		}


		/// <summary>
		/// Creates a cyclic read of variables
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="contractId">Contract Id</param>
		/// <param name="cyclData">Cyclic parameters</param>
		/// <param name="requestBuffer">request buffer for USB write data </param>
		/// <param name="resultBuffer">result buffer for USB write data </param>
		/// <param name="flags">Additional parameter to start directly</param>
		/// <returns>0 or error code </returns>
		public int CyclicReadCreate(DynamicModeManager dynamicMode, ref int contractId, CyclicInfo cyclData, 
			byte[] requestBuffer, ref byte[] resultBuffer, uint flags)
		{
			// Every cyclic operation requires a dynamicMode; unlike read and write, there is no
			// synchronous zero-id form.
			if (cyclData == null || requestBuffer == null || requestBuffer.Length == 0)
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			}
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
			if (dynamicMode == null) 
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			} 
			else 
			{
				// contractId is overwritten with the id the native layer assigns. Pass that id to
				// Start, Stop and Delete, which take it as a ushort.
				er = m_S7DWVariable.CyclicReadCreate(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, 
									   out contractId, cyclData.VarNr, cyclData.TimeBase, cyclData.MultipleTime, 
									   requestBuffer, out resultBuffer , flags);
			}

			return er;
		}


		/// <summary>
		/// Enables the Cyclic update if it was disabled.
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="contractId">Contract Id</param>
		/// <returns>0 or error code </returns>
		public int CyclicReadStart(DynamicModeManager dynamicMode, ushort contractId)
		{
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
			if (dynamicMode == null) 
			{
 				return ((int) OamGenericErrorCode.InvalidParameterData);
			} 
			else 
			{
				er = m_S7DWVariable.CyclicReadStart(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, contractId);
			}

			return er;
		}


		/// <summary>
		/// Disables the Cyclic update if it was enabled.
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="contractId">Contract Id</param>
		/// <returns>0 or error code </returns>
		public int CyclicReadStop(DynamicModeManager dynamicMode, ushort contractId)
		{
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
			if (dynamicMode == null) 
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			} 
			else 
			{
				er = m_S7DWVariable.CyclicReadStop(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, contractId);
			}

			return er;
		}


		/// <summary>
		/// Stop and delete the cyclic update.
		/// </summary>
		/// <param name="dynamicMode">Dynamic parameters</param>
		/// <param name="contractId">Contract Id</param>
		/// <returns>0 or error code </returns>
		public int CyclicReadDelete(DynamicModeManager dynamicMode, ushort contractId)
		{
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
			if (dynamicMode == null) 
			{
				return ((int) OamGenericErrorCode.InvalidParameterData);
			} 
			else 
			{
				er = m_S7DWVariable.CyclicReadDelete(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, contractId);
			}

			return er;
		}


        /// <summary>
        /// Processes the Timer Jobs
        /// </summary>
        /// <param name="controlVar">A JobItem</param>
        /// <param name="startTime">start time of the job</param>
        /// <returns>error value of the executed job</returns>
        public int ProcessJobItem(IOamControlVariables controlVar, DateTime startTime)
        {
            if (controlVar == null)
            {
                return (int) OamGenericErrorCode.InvalidParameterData;
            }
            // The cast result is used unchecked, so controlVar must also implement
            // IOamJobItemBase.
            IOamJobItemBase jobItemBase =  controlVar as IOamJobItemBase;
            byte [] result;
            int error = jobItemBase.ExecuteJobItem(out result);
            // Measured after the item has executed, using UtcNow, so startTime must be a UTC time
            // for the duration to be correct.
            TimeSpan duration = DateTime.UtcNow - startTime;
            // The poll event fires after every execution, as Error when the code is nonzero and as
            // Result otherwise.
            if (controlVar.ClientInfo.OnlinePoll.Handler != null)
            {
                IOamInfoEventInternal ev = controlVar.ClientInfo.OnlinePoll as IOamInfoEventInternal;
                OamCallbackMessage msg = OamCallbackMessage.Result;
                if (error != 0)
                {
                    msg = OamCallbackMessage.Error;
                }
                ev.Fire(msg, error, 0, result, startTime, duration, this, null, OamEventFlags.None);
            }
            if (controlVar.ClientInfo.OnlineChange.Handler != null)
            {
                // The change event fires only when the item reports a difference from its previous
                // result for this error and data.
                if (jobItemBase.HasChanged(error, result))
                {
                    (controlVar.ClientInfo.OnlineChange as IOamInfoEventInternal).Fire(OamCallbackMessage.OnlineChange, error, 0, result, startTime, duration, this, null, OamEventFlags.None);
                }
            }
            // Returned whether or not any handler was attached.
            return error;
        }
    }
}
