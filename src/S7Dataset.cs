using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.OnlineInterface;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Wrapper for the S7 CC component Datasets
    /// </summary>
    public class S7Dataset
    {
        /// <summary>
        /// Contains a reference to a s7 tracer.
        /// </summary>
        private S7Trace m_Trace;

        /// <summary>
        /// Contains the Datasets wrapper.
        /// </summary>
        private S7DWDataset m_S7DWDataset;

        /// <summary>
        /// Creates a new instance of the S7Dataset class
        /// </summary>
        public S7Dataset()
        {
            // Without a connection the wrapper is built unbound. Every request from this instance
            // still goes out through the same message-loop window handle that is read at call
            // time.
            m_Trace = new S7Trace();
            m_S7DWDataset = new S7DWDataset();
        }

        /// <summary>
        /// Constructs an instance of S7Dataset with a connection
        /// </summary>
        /// <param name="Connection">Connection handle</param>
        public S7Dataset(S7Conn Connection)
        {
            // A null connection fails fast with an exception here. Later failures in this class
            // come back as error codes, never as exceptions.
            if (Connection == null)
            {
                throw new ArgumentNullException("Connection", "Could not be null");
            }
            // The connection's wrapper handle is taken once at construction. A later change to the
            // connection object is not seen by this instance.
            S7DWConn handle = Connection.DWConn;

            m_Trace = new S7Trace();
            m_S7DWDataset = new S7DWDataset(handle);
        }

        /// <summary>
        /// Reads a DPT dataset from PROFIBUS-DP - slave with dedicated address.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="resBuffer">Pointer to the buffer where the result will be returned</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <returns></returns>
        public int ReadDptDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 index, byte[] resBuffer, ref Int64 readBytes)
        {
            m_Trace.Trace("S7Dataset::ReadDptDataset()");
            int Res = 0;
            // The message-loop window handle is read fresh on every call, so each request goes to
            // whichever window is current at that moment.
            IntPtr handle = S7MessageLoopManager.HWnd;
            // An empty buffer is rejected before any device access. The read needs at least one
            // byte of room for the result.
            if (resBuffer == null || resBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // Slot and index are typed as 16-bit values, but the DP path only accepts 0 to 255.
            // For example, slot 256 returns WrongParameter without reaching the device.
            if (slot > 255 || index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // A null dynamic mode sends zeros for mode, request ID and confirm ID. Every method in
            // this class follows this pattern.
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadDptDataset(handle, 0, 0, 0, slot, index, ref resBuffer, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, index, ref resBuffer, ref readBytes);
            }
            return Res;
        }

        /// <summary>
        /// Reads a DPT dataset from PROFIBUS-DP - slave with dedicated address.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="dtpDataset">IOamDptDataset typed object containing the dataset information</param>
        /// <returns></returns>
        public int ReadDptDataset(DynamicModeManager dynamicMode, IOamDptDataset dtpDataset)
        {
            m_Trace.Trace("S7Dataset::ReadDptDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // Record is checked through the public interface. The cast below is not checked for
            // null, so a dataset that does not implement the internal interface throws
            // NullReferenceException instead of returning an error code.
            if (dtpDataset == null || dtpDataset.Record == null || dtpDataset.Record.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            IOamDptDatasetInternal oamDptDataset = dtpDataset as IOamDptDatasetInternal;
            if (oamDptDataset.Slot > 255 || oamDptDataset.Index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            Int64 readBytes = 0;
            // RecordInt is passed by ref, and the wrapper may replace it. The value written back
            // below is the one that must be kept.
            byte[] resBuffer = oamDptDataset.RecordInt;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadDptDataset(handle, 0, 0, 0, ref resBuffer, oamDptDataset.Slot, oamDptDataset.Index, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref resBuffer, oamDptDataset.Slot, oamDptDataset.Index, ref readBytes);
            }
            oamDptDataset.RecordInt = resBuffer;
            // The byte count is copied back also when it is zero, so no earlier read's count stays.
            oamDptDataset.ReadBytesInt = readBytes;
            return Res;
        }

        /// <summary>
        /// Writes a DPT dataset to PROFIBUS-DP
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="requestBuffer">Contains the content to be written</param>
        /// <param name="writeFlags">Contains the write flags (none, or write block); Possible values are from WriteFlags enum</param>
        /// <returns></returns>
        public int WriteDptDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 index, byte[] requestBuffer, int writeFlags)
        {
            m_Trace.Trace("S7Dataset::WriteDptDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // The slot and index limits are the same 0 to 255 as for DP reads. A null request
            // buffer is rejected, but an empty one goes through.
            if (requestBuffer == null || slot > 255 || index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // Requests longer than 240 bytes are refused before sending. For example, 241 bytes
            // returns BufferTooSmall even though the buffer is too large, not too small.
            if (requestBuffer.Length > 240)
            {
                return (int)ErrorCode.BufferTooSmall;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, 0, 0, 0, slot, index, ref requestBuffer, writeFlags);
            }
            else
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, index, ref requestBuffer, writeFlags);
            }
            return Res;
        }

        /// <summary>
        /// Writes a DPT dataset to PROFIBUS-DP
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="dtpDataset">IOamDptDataset typed object containing the dataset content</param>
        /// <param name="writeFlags">Contains the write flags (none, or write block); Possible values are from WriteFlags enum</param>
        /// <returns></returns>
        public int WriteDptDataset(DynamicModeManager dynamicMode, IOamDptDataset dtpDataset, int writeFlags)
        {
            m_Trace.Trace("S7Dataset::WriteDptDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (dtpDataset == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            IOamDptDatasetInternal oamDptDataset = dtpDataset as IOamDptDatasetInternal;
            // This overload checks the cast result for null, unlike the DP read overload. So a
            // foreign implementation returns WrongParameter here.
            if (oamDptDataset == null || oamDptDataset.Record == null
                || oamDptDataset.Slot > 255 || oamDptDataset.Index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The length limit is checked on RecordInt, but the bytes actually sent come from
            // Record on the next lines.
            if (oamDptDataset.RecordInt.Length > 240)
            {
                return (int)ErrorCode.BufferTooSmall;
            }
            // The DPV1 error codes come back through an out parameter. They are copied to the
            // dataset only when the wrapper filled them, so an earlier value survives a call that
            // returns none.
            byte[] dpv1ErrorCodes;
            byte[] requestBuffer = oamDptDataset.Record;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, 0, 0, 0, requestBuffer, oamDptDataset.Slot, oamDptDataset.Index, out dpv1ErrorCodes, writeFlags);
            }
            else
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, oamDptDataset.Slot, oamDptDataset.Index, out dpv1ErrorCodes, writeFlags);
            }
            if (dpv1ErrorCodes != null)
            {
                oamDptDataset.Dpv1ErrorCodes = dpv1ErrorCodes;
            }
            return Res;
        }

        /// <summary>
        /// Writes a DPT dataset to PROFIBUS-DP
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="requestBuffer">Contains the content to be written</param>
        /// <param name="resultBuffer">Pointer to the buffer that will contain an additional dpv1 error code field in the case of error (caller memory management)</param>
        /// <param name="writeFlags">Contains the write flags (none, write block); Possible values are from WriteFlags enum</param>
        /// <returns></returns>
        public int WriteDptDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 index, byte[] requestBuffer, ref byte[] resultBuffer, int writeFlags)
        {
            m_Trace.Trace("S7Dataset::WriteDptDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || slot > 255 || index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (requestBuffer.Length > 240)
            {
                return (int)ErrorCode.BufferTooSmall;
            }
            if (dynamicMode == null)
            {
                // The caller owns resultBuffer. The wrapper may fill it with extra DPV1 error data
                // when the write fails.
                Res = m_S7DWDataset.WriteDptDataset(handle, 0, 0, 0, slot, index, ref requestBuffer, ref resultBuffer, writeFlags);
            }
            else
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, index, ref requestBuffer, ref resultBuffer, writeFlags);
            }
            return Res;
        }

        /// <summary>
        /// Writes a DPT dataset to PROFIBUS-DP
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="dtpDataset">IOamDptDataset typed object containing the dataset content</param>
        /// <param name="resultBuffer">Pointer to the buffer that will contain an additional dpv1 error code field in the case of error (caller memory management)</param>
        /// <param name="writeFlags">Contains the write flags (none, write block); Possible values are from WriteFlags enum</param>
        /// <returns></returns>
        public int WriteDptDataset(DynamicModeManager dynamicMode, IOamDptDataset dtpDataset, ref byte[] resultBuffer, int writeFlags)
        {
            m_Trace.Trace("S7Dataset::WriteDptDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (dtpDataset == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            IOamDptDatasetInternal oamDptDataset = dtpDataset as IOamDptDatasetInternal;
            if (oamDptDataset == null || oamDptDataset.Record == null
                || oamDptDataset.Slot > 255 || oamDptDataset.Index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (oamDptDataset.RecordInt.Length > 240)
            {
                return (int)ErrorCode.BufferTooSmall;
            }
            // This must start as null because it is passed by ref. After the call, only a non-null
            // result overwrites the dataset's stored codes.
            byte[] dpv1ErrorCodes = null;
            byte[] requestBuffer = oamDptDataset.Record;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, 0, 0, 0, requestBuffer, oamDptDataset.Slot, oamDptDataset.Index, ref dpv1ErrorCodes, ref resultBuffer, writeFlags);
            }
            else
            {
                Res = m_S7DWDataset.WriteDptDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, oamDptDataset.Slot, oamDptDataset.Index, ref dpv1ErrorCodes, ref resultBuffer, writeFlags);
            }
            if (dpv1ErrorCodes != null)
            {
                oamDptDataset.Dpv1ErrorCodes = dpv1ErrorCodes;
            }
            return Res;
        }

        /// <summary>
        /// Reads a PNIO dataset from PROFINET - IO device or component.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="subslot">Contains the subslot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="resBuffer">Pointer to the buffer where the result will be returned</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <returns></returns>
        public int ReadPnioDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 subslot, UInt16 index, byte[] resBuffer, ref Int64 readBytes)
        {
            m_Trace.Trace("S7Dataset::ReadPnioDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (resBuffer == null || resBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The PNIO paths put no 0 to 255 limit on slot, subslot or index. The full 16-bit
            // range is handed to the wrapper.
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadPnioDataset(handle, 0, 0, 0, slot, subslot, index, resBuffer, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadPnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, subslot, index, resBuffer, ref readBytes);
            }
            // The wrapper's too-small flag takes priority over its return code. The caller gets
            // ResultBufferTooSmall even if Res reported something else.
            if (m_S7DWDataset.Results.ResultBufferTooSmall)
            {
                return (int)ErrorCode.ResultBufferTooSmall;
            }
            return Res;
        }

        /// <summary>
        /// Reads a PNIO dataset from PROFINET - IO device or component.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="subslot">Contains the subslot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="resBuffer">Pointer to the buffer where the result will be returned</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <param name="pnioErrorCodes">PNIO error codes</param>
        /// <returns></returns>
        public int ReadPnioDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 subslot, UInt16 index, byte[] resBuffer, ref Int64 readBytes, ref byte[] pnioErrorCodes)
        {
            m_Trace.Trace("S7Dataset::ReadPnioDataset() with pnioErrorCodes");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (resBuffer == null || resBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The overload that takes error codes does not check the too-small flag. Only Res
            // comes back to the caller.
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadPnioDataset(handle, 0, 0, 0, slot, subslot, index, resBuffer, ref readBytes, ref pnioErrorCodes);
            }
            else
            {
                Res = m_S7DWDataset.ReadPnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, subslot, index, resBuffer, ref readBytes, ref pnioErrorCodes);
            }
            return Res;
        }

        /// <summary>
        /// Reads a PNIO dataset from PROFINET - IO device or component.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="pnioDataset">IOamPnioDataset typed object containing the dataset information</param>
        /// <returns></returns>
        public int ReadPnioDataset(DynamicModeManager dynamicMode, IOamPnioDataset pnioDataset)
        {
            m_Trace.Trace("S7Dataset::ReadPnioDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (pnioDataset == null || pnioDataset.Record == null || pnioDataset.Record.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The cast is not checked for null. A dataset that does not implement the internal
            // interface throws NullReferenceException.
            IOamPnioDatasetInternal oamPnioDataset = pnioDataset as IOamPnioDatasetInternal;
            // -1 marks that no count was reported. Only a changed value is copied into
            // ReadBytesInt.
            Int64 readBytes = -1;
            if (dynamicMode == null)
            {
                // The capacity passed in is the length of Record, while the bytes land in
                // RecordInt. The two are assumed to be the same size.
                Res = m_S7DWDataset.ReadPnioDataset(handle, 0, 0, 0, pnioDataset.Record.Length, oamPnioDataset.RecordInt, oamPnioDataset.Slot, oamPnioDataset.SubSlot, oamPnioDataset.Index, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadPnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, pnioDataset.Record.Length, oamPnioDataset.RecordInt, oamPnioDataset.Slot, oamPnioDataset.SubSlot, oamPnioDataset.Index, ref readBytes);
            }
            // The byte count is stored before the too-small check, so a partial count is still
            // kept when ResultBufferTooSmall is returned.
            if (readBytes != -1)
            {
                oamPnioDataset.ReadBytesInt = readBytes;
            }
            if (m_S7DWDataset.Results.ResultBufferTooSmall)
            {
                return (int)ErrorCode.ResultBufferTooSmall;
            }
            return Res;
        }


        /// <summary>
        /// Reads a PNIO dataset from PROFINET - IO device or component.
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="subslot">Contains the subslot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="arUuId">AR UUID field  must be of size 32 * sizeof(char) + 1 (null-terminated)</param>
        /// <param name="resBuffer">Pointer to the buffer where the result will be returned</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <returns></returns>
        public int ReadPnioDatasetARUUID(DynamicModeManager dynamicMode, UInt16 slot, UInt16 subslot, UInt16 index, byte[] arUuId, byte[] resBuffer, ref Int64 readBytes)
        {
            m_Trace.Trace("S7Dataset::ReadPnioDatasetARUUID()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // The AR UUID is only checked for null. Its length is not checked here, even though
            // the doc comment asks for 32 characters plus a terminator.
            if (arUuId == null || resBuffer == null || resBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadPnioDatasetARUUID(handle, 0, 0, 0, slot, subslot, index, arUuId, resBuffer, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadPnioDatasetARUUID(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, subslot, index, arUuId, resBuffer, ref readBytes);
            }
            if (m_S7DWDataset.Results.ResultBufferTooSmall)
            {
                return (int)ErrorCode.ResultBufferTooSmall;
            }
            return Res;
        }

        /// <summary>
        /// Writes a PNIO dataset to PROFINET - IO device or component
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="subslot">Contains the subslot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="requestBuffer">Contains the request content</param>
        /// <returns></returns>
        public int WritePnioDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 subslot, UInt16 index, byte[] requestBuffer)
        {
            m_Trace.Trace("S7Dataset::WritePnioDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, 0, 0, 0, slot, subslot, index, requestBuffer);
            }
            else
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, subslot, index, requestBuffer);
            }
            return Res;
        }

        /// <summary>
        /// Writes a PNIO dataset to PROFINET - IO device or component
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="subslot">Contains the subslot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="requestBuffer">Contains the request content</param>
        /// <param name="pnioErrorCodes">PNIO error codes</param>
        /// <returns></returns>
        public int WritePnioDataset(DynamicModeManager dynamicMode, UInt16 slot, UInt16 subslot, UInt16 index, byte[] requestBuffer, ref byte[] pnioErrorCodes)
        {
            m_Trace.Trace("S7Dataset::WritePnioDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, 0, 0, 0, slot, subslot, index, requestBuffer, ref pnioErrorCodes);
            }
            else
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, slot, subslot, index, requestBuffer, ref pnioErrorCodes);
            }
            return Res;
        }

        /// <summary>
        /// Writes a PNIO dataset to PROFINET - IO device or component
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="pnioDataset">IOamPnioDataset typed object containing the dataset content</param>
        /// <returns></returns>
        public int WritePnioDataset(DynamicModeManager dynamicMode, IOamPnioDataset pnioDataset)
        {
            m_Trace.Trace("S7Dataset::WritePnioDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (pnioDataset == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The cast is not checked for null before Record is read. A foreign implementation
            // throws NullReferenceException.
            IOamPnioDatasetInternal oamPnioDataset = pnioDataset as IOamPnioDatasetInternal;
            if (oamPnioDataset.Record == null || oamPnioDataset.Record.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            byte[] requestBuffer = oamPnioDataset.Record;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, 0, 0, 0, requestBuffer, oamPnioDataset.Slot, oamPnioDataset.SubSlot, oamPnioDataset.Index);
            }
            else
            {
                Res = m_S7DWDataset.WritePnioDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, oamPnioDataset.Slot, oamPnioDataset.SubSlot, oamPnioDataset.Index);
            }
            return Res;
        }

        /// <summary>
        /// Reads a global data set from a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="macAddress">Contains the MAC address of the PNIO device and the use of the cd7 function</param>
        /// <param name="ieDataset">IOamIeDataset typed object containing the dataset information</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <returns></returns>
        public int ReadIeDataset(DynamicModeManager dynamicMode, IOamMacAddress macAddress, IOamIeDataset ieDataset, UInt32 ieFlags)
        {
            m_Trace.Trace("S7Dataset::ReadIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            // This starts as true, and the wrapper must clear it. If it is left set, the call
            // reports ResourceReadBackFailed whatever Res holds.
            bool resourceReadBack = true;
            if (macAddress == null || ieDataset == null
                || ieDataset.Record == null || ieDataset.Record.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The cast is not checked for null. A foreign IOamIeDataset throws
            // NullReferenceException.
            IOamIeDatasetInternal oamIeDataset = ieDataset as IOamIeDatasetInternal;
            Int64 readBytes = -1;
            byte[] resBuffer = oamIeDataset.RecordInt;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, 0, 0, 0, macAddress.MacAddress, macAddress.UseCd7, ref resBuffer, oamIeDataset.Slot, oamIeDataset.Index, ref readBytes, ieFlags, ref resourceReadBack);
            }
            else
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress.MacAddress, macAddress.UseCd7, ref resBuffer, oamIeDataset.Slot, oamIeDataset.Index, ref readBytes, ieFlags, ref resourceReadBack);
            }
            // The written-back buffer may be a new array from the wrapper. Storing it here keeps
            // the dataset's record in step with what was read.
            oamIeDataset.RecordInt = resBuffer;
            if (readBytes != -1)
            {
                oamIeDataset.ReadBytesInt = readBytes;
            }
            // A read-back failure overrides the return code from the wrapper call.
            if (resourceReadBack)
            {
                return (int)ErrorCode.ResourceReadBackFailed;
            }
            return Res;
        }

        /// <summary>
        /// Reads a global data set from a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="macAddress">Contains the MAC address of the PNIO device and the use of the cd7 function</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <param name="resultBuffer">Buffer for the dataset</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <returns></returns>
        public int ReadIeDataset(DynamicModeManager dynamicMode, IOamMacAddress macAddress, Int16 slot, Int16 index, UInt32 ieFlags, ref byte[] resultBuffer, ref Int64 readBytes)
        {
            m_Trace.Trace("S7Dataset::ReadIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            bool resourceReadBack = true;
            if (macAddress == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // These parameters are signed 16-bit values, so negative numbers are possible and are
            // rejected along with anything above 255.
            if (slot < 0 || slot > 255 || index < 0 || index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, 0, 0, 0, macAddress.MacAddress, macAddress.UseCd7, slot, index, ieFlags, ref resultBuffer, ref readBytes, ref resourceReadBack);
            }
            else
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress.MacAddress, macAddress.UseCd7, slot, index, ieFlags, ref resultBuffer, ref readBytes, ref resourceReadBack);
            }
            if (resourceReadBack)
            {
                return (int)ErrorCode.ResourceReadBackFailed;
            }
            return Res;
        }

        /// <summary>
        /// Reads a global data set from a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="requestBuffer">Pointer to the request overlay structure (macaddress, slot, index).</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <param name="resultBuffer">Buffer for the dataset</param>
        /// <param name="readBytes">Pointer to the variable where the number of read bytes will be returned</param>
        /// <returns></returns>
        public int ReadIeDataset(DynamicModeManager dynamicMode, byte[] requestBuffer,
             UInt32 ieFlags, ref byte[] resultBuffer, ref Int64 readBytes)
        {
            m_Trace.Trace("S7Dataset::ReadIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            // The raw overlay form skips the resource read-back flag. Only the wrapper's return
            // code decides the result.
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, 0, 0, 0, requestBuffer, ieFlags, ref resultBuffer, ref readBytes);
            }
            else
            {
                Res = m_S7DWDataset.ReadIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, ieFlags, ref resultBuffer, ref readBytes);
            }
            return Res;
        }

        /// <summary>
        /// Writes a global data set to a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="macAddress">Contains the MAC address of the PNIO device and the use of the cd7 function</param>
        /// <param name="ieDataset">IOamIeDataset typed object containing the dataset content</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <returns></returns>
        public int WriteIeDataset(DynamicModeManager dynamicMode, IOamMacAddress macAddress, IOamIeDataset ieDataset, UInt32 ieFlags)
        {
            m_Trace.Trace("S7Dataset::WriteIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            bool resourceReadBack = true;
            if (macAddress == null || ieDataset == null)
            {
                return (int)ErrorCode.WrongParameter;
            }
            IOamIeDatasetInternal oamIeDataset = ieDataset as IOamIeDatasetInternal;
            // RecordInt is what gets sent. An empty record returns WrongParameter before the
            // device is contacted.
            if (oamIeDataset.RecordInt == null || oamIeDataset.RecordInt.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            byte[] datasetBuffer = oamIeDataset.RecordInt;
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, 0, 0, 0, macAddress.MacAddress, macAddress.UseCd7, ref datasetBuffer, oamIeDataset.Slot, oamIeDataset.Index, ieFlags, ref resourceReadBack);
            }
            else
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress.MacAddress, macAddress.UseCd7, ref datasetBuffer, oamIeDataset.Slot, oamIeDataset.Index, ieFlags, ref resourceReadBack);
            }
            oamIeDataset.RecordInt = datasetBuffer;
            // The order of checks matters. Missing local memory is reported first, then a failed
            // read-back, and only then the wrapper's own code.
            if (m_S7DWDataset.Results.NoLocalMemoryAvailable)
            {
                return (int)ErrorCode.NoLocalMemoryAvailable;
            }
            if (resourceReadBack)
            {
                return (int)ErrorCode.ResourceReadBackFailed;
            }
            return Res;
        }

        /// <summary>
        /// Writes a global data set to a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="macAddress">Contains the MAC address of the PNIO device and the use of the cd7 function</param>
        /// <param name="slot">Contains the slot number</param>
        /// <param name="index">Contains the index number of the dataset</param>
        /// <param name="datasetBuffer">Buffer for the dataset</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <returns></returns>
        public int WriteIeDataset(DynamicModeManager dynamicMode, IOamMacAddress macAddress, Int16 slot, Int16 index, byte[] datasetBuffer, UInt32 ieFlags)
        {
            m_Trace.Trace("S7Dataset::WriteIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            bool resourceReadBack = true;
            if (macAddress == null || datasetBuffer == null || datasetBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (slot < 0 || slot > 255 || index < 0 || index > 255)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, 0, 0, 0, macAddress.MacAddress, macAddress.UseCd7, slot, index, datasetBuffer, ieFlags, ref resourceReadBack);
            }
            else
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress.MacAddress, macAddress.UseCd7, slot, index, datasetBuffer, ieFlags, ref resourceReadBack);
            }
            // The same order of checks as the dataset overload: memory shortage first, then
            // read-back failure, then Res.
            if (m_S7DWDataset.Results.NoLocalMemoryAvailable)
            {
                return (int)ErrorCode.NoLocalMemoryAvailable;
            }
            if (resourceReadBack)
            {
                return (int)ErrorCode.ResourceReadBackFailed;
            }
            return Res;
        }

        /// <summary>
        /// Writes a global data set to a PROFINET Industrial Ethernet device
        /// </summary>
        /// <param name="dynamicMode">Contains the dynamic mode parameters (ignored if null)</param>
        /// <param name="requestBuffer">Pointer to the request overlay structure (macaddress, slot, index)</param>
        /// <param name="ieFlags">IE flags; Possible values are from IeDatasetFlags enum</param>
        /// <returns></returns>
        public int WriteIeDataset(DynamicModeManager dynamicMode, byte[] requestBuffer, UInt32 ieFlags)
        {
            m_Trace.Trace("S7Dataset::WriteIeDataset()");
            int Res = 0;
            IntPtr handle = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return (int)ErrorCode.WrongParameter;
            }
            if (dynamicMode == null)
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, 0, 0, 0, requestBuffer, ieFlags);
            }
            else
            {
                Res = m_S7DWDataset.WriteIeDataset(handle, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, ieFlags);
            }
            return Res;
        }
    }
}
