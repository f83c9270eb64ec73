/*
 * Wraps one S7DWConn connection object behind a set of int-returning operations: address setup,
 * open and close, domain upload and download, user program loading, SZL reads, message mode
 * registration and passwords. Most methods check their arguments, fetch the shared window handle
 * from S7MessageLoopManager and forward to the wrapper. They pass the mode, request id and confirm
 * id of a DynamicModeManager, or zeros when none is given. The constructor builds the wrapper and
 * then runs SetAddress, which turns an OAM address object into an S7DWAddress with a remote
 * station and, for routed addresses, a first router, and stores it in the wrapper. Helper objects
 * such as Block, Plc and Variables are created on first access and receive this connection, while
 * Dispose closes an open handle and disposes the wrapper under a lock.
 */
namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    using Siemens.Automation.OnlineAccess.OnlineInterface;
    using Siemens.Automation.OnlineAccess.S7DosWrapper;
    using System;

    public partial class S7Conn : IDisposable
    {
        /// <summary>
        /// Window message numbers built on the Win32 WM_USER base for private messages: 0x401 is
        /// WM_USER+1, 0x405 is WM_USER+5, 0x40a is WM_USER+10 and 0x40f is WM_USER+15.
        /// </summary>
        public const int WM_USER = 0x400;
        public const int JOB_CALL = 0x401;
        private const int PBK_BRECEIVE = 0x405;
        public const int BLOCK_WM_PROGRESS = 0x40a;
        public const int SIMULATION_RECEIVE = 0x40f;
        /// <summary>
        /// The helper objects from here to m_Node, apart from m_Trace, are made on first read of
        /// their property and receive this connection. m_Block is also dropped by Close when the
        /// wrapper reports that all block references are gone, and by Dispose, so the next Block
        /// read builds a new one.
        /// </summary>
        private S7Block m_Block;
        private S7Variable m_Variables;
        private S7Dataset m_Dataset;
        private S7Pmc m_Pmc;
        private S7Plc m_Plc;
        private S7Debug m_Debug;
        private S7NetIe m_NetIe;
        private S7Trace m_Trace;
        private S7Node m_Node;
        /// <summary>
        /// Wrapper that does the real work; nearly every method and property of this class forwards
        /// to it. It is made only in the constructor, and Dispose disposes it and sets it to null,
        /// after which DWConn returns null.
        /// </summary>
        private S7DWConn m_S7DWConn;
        /// <summary>
        /// ReadSzl and ReadSzlObject test this for the two async lock bits and return 0x5005
        /// without contacting the target when either bit is set.
        /// </summary>
        private OamConnectionOpenModes m_OpenMode;
        /// <summary>
        /// Held by Dispose and by the endpoint walk in DirEndpointMap, so a dispose cannot run in
        /// the middle of a first/next/end walk on the same wrapper.
        /// </summary>
        private object m_S7DWConnLock = new object();
        /// <summary>
        /// Set by SetAddress from a DP slave address that carries DpV1Info and read through the
        /// DpV1Info property. A later SetAddress whose address has no DpV1Info leaves the earlier
        /// value in place.
        /// </summary>
        private IOamDpv1Info m_DpV1Info;
        /// <summary>
        /// Upper bound on the number of calls, the first call included, in both SZL retry loops.
        /// With 10, a target that keeps answering with a resource error is asked 10 times, and the
        /// tenth result is returned.
        /// </summary>
        private const int MAXCPURESOURCEERRORS = 10;
        private bool m_Disposed;
        /// <summary>
        /// Records the medium address last accepted by the S7 and DP slave branches of SetAddress.
        /// The routing, dataset gateway, PNIO and discover paths do not touch it.
        /// </summary>
        private IMediumAddress m_MediumAddress;
        /// <summary>
        /// KillMessageHandler unloads the shared message handler only while this is true, and
        /// clears it when it does.
        /// </summary>
        private bool m_MsgLoopActive;

        /// <summary>
        /// The trace object is made first so the constructor's own trace lines work. Only when both
        /// localDevice and iAddress are non-null is the wrapper created and the address applied.
        /// SetAddress must run after the wrapper exists, because it stores the node address inside
        /// it.
        /// </summary>
        public S7Conn(string localDevice, IOamAddress iAddress)
        {
            this.m_Trace = new S7Trace();
            this.m_Trace.Trace("S7Conn::S7Conn() >");
            this.m_Disposed = false;
            this.LastState = OamRemoteCondition.STATE_UNKNOWN;
            this.m_DpV1Info = null;
            if (localDevice != null)
            {
                if (iAddress != null)
                {
                    this.m_S7DWConn = new S7DWConn(localDevice);
                    this.SetAddress(iAddress);
                    this.m_MsgLoopActive = false;
                    this.m_Trace.Trace("S7Conn::S7Conn() <");
                }
            }
        }

        public void Dispose()
        {
            // The flag is set inside the lock, before Close runs, so a second Dispose call does
            // nothing. Close is skipped when no s7dos handle is open or no wrapper was made.
            if (!this.m_Disposed)
            {
                lock (this.m_S7DWConnLock)
                {
                    this.m_Disposed = true;
                    if ((this.m_S7DWConn != null) && (this.hs7dos != IntPtr.Zero))
                    {
                        this.Close(null);
                    }
                    // The wrapper is disposed and dropped even when Close was skipped because no
                    // handle was open.
                    if (this.m_S7DWConn != null)
                    {
                        this.m_S7DWConn.Dispose();
                        this.m_S7DWConn = null;
                    }
                    this.m_Block = null;
                }
            }
            // Suppressing finalization keeps the finalizer, whose only work is KillMessageHandler,
            // from running for an object that has already been disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only for an object that was never disposed, because Dispose suppresses
        /// finalization. It tears down the message handler but neither closes the connection nor
        /// disposes the wrapper.
        /// </summary>
        ~S7Conn()
        {
            if (this.m_S7DWConn != null)
            {
                this.KillMessageHandler();
            }
        }

        /// <summary>
        /// A DynamicModeManager is required because the request to abort is named by its RequestId;
        /// null gives 20754 before the wrapper is called. The wrapper reports the operation kind as
        /// an int, which is cast straight to S7FunctionType. The target's request id and the byte
        /// count come back through the ref parameters.
        /// </summary>
        public int AbortAsyncRequest(DynamicModeManager dynamicMode, ref S7FunctionType functionType, ref ushort plcRequestId, ref uint readBytes)
        {
            this.m_Trace.Trace("S7Conn::AbortAsyncRequest()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynamicMode == null)
            {
                return 20754;
            }
            int operationId = 0;
            int retVal = this.m_S7DWConn.AbortAsyncRequest(hWnd, dynamicMode.RequestId, ref operationId, ref plcRequestId, ref readBytes);
            functionType = (S7FunctionType)operationId;
            return retVal;
        }

        /// <summary>
        /// The long is narrowed to int under C#'s default unchecked conversion, so a value of
        /// 4294967301 (2^32 + 5) reaches the wrapper as 5.
        /// </summary>
        public void AddBytes(long value)
        {
            this.m_Trace.Trace("S7Conn::AddBytes()");
            this.m_S7DWConn.AddBytes((int)value);
        }

        /// <summary>
        /// Without a DynamicModeManager the wrapper gets zeros for mode, request id and confirm id,
        /// which Dispose relies on by passing null. The wrapper answers through two out flags. The
        /// first drops m_Block so that Block rebuilds it on the next read. The second calls
        /// KillMessageHandler, which also unloads the shared message loop handler when this
        /// connection had it active.
        /// </summary>
        public int Close(DynamicModeManager dynamicMode)
        {
            this.m_Trace.Trace("S7Conn::Close()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            bool noMsgHandler = this.NoMsgHandler;
            bool deleteAllBlockRef = false;
            bool unregisterMessageHandler = false;
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.Close(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, noMsgHandler, out deleteAllBlockRef, out unregisterMessageHandler);
            }
            else
            {
                retVal = this.m_S7DWConn.Close(hWnd, 0, 0, 0, noMsgHandler, out deleteAllBlockRef, out unregisterMessageHandler);
            }
            if (deleteAllBlockRef)
            {
                this.m_Block = null;
            }
            if (unregisterMessageHandler)
            {
                this.KillMessageHandler();
            }
            return retVal;
        }

        /// <summary>
        /// Refuses a null collection, device or IP address, and the Device target type, with 20754.
        /// Multidevice sets the flag passed to the first call; any other target type walks without
        /// it. The walk runs under m_S7DWConnLock so that Dispose cannot tear the wrapper down
        /// between the first, next and end calls.
        /// </summary>
        public int DirEndpointMap(IOamPnioEndpointCollection EndPointCollection, string Device, byte[] IpAddress, OamPnioTargetType TargetType)
        {
            this.m_Trace.Trace("S7Conn::DirEndpointMap()");
            int retVal = 0;
            IntPtr walkHandle = IntPtr.Zero;
            int DeviceId = 0;
            int ManuId = 0;
            int LocalIndex = 0;
            string IpAddressFound = "";
            if (((EndPointCollection == null) || (Device == null)) || (IpAddress == null))
            {
                return 20754;
            }
            if (TargetType == OamPnioTargetType.Device)
            {
                return 20754;
            }
            bool deviceType = false;
            if (TargetType == OamPnioTargetType.Multidevice)
            {
                deviceType = true;
                this.m_Trace.Trace("S7Conn::DirEndpointMap() Multidevice -> ");
            }
            else
            {
                this.m_Trace.Trace("S7Conn::DirEndpointMap() Take what I get -> ");
            }
            lock (this.m_S7DWConnLock)
            {
                // A failing first call returns here before any walk exists, so end is not called
                // for it.
                retVal = this.m_S7DWConn.DirEndpointMap_first(ref walkHandle, (int) TargetType, deviceType, IpAddress);
                if (retVal != 0)
                {
                    return retVal;
                }
                bool walkEnd = false;
                do
                {
                    retVal = this.m_S7DWConn.DirEndpointMap_next(walkHandle, ref DeviceId, ref ManuId, ref LocalIndex, ref IpAddressFound, ref walkEnd);
                    if (retVal == 0)
                    {
                        // An entry is added for every next call that returns 0, including the one
                        // that ends the walk. A record whose device id, manufacturer id and local
                        // index are all zero is still added, and then stops the loop.
                        EndPointCollection.Create(DeviceId, ManuId, LocalIndex, new string(IpAddressFound.ToCharArray()));
                        if (((DeviceId == 0) && (ManuId == 0)) && (LocalIndex == 0))
                        {
                            walkEnd = true;
                        }
                    }
                }
                while (!walkEnd && (retVal == 0));
                // End is called on both exits once first has succeeded, so the walk handle is
                // released either way. Its result becomes the return value only after a normal
                // end; when a next call failed, that call's error code is returned instead.
                if (walkEnd)
                {
                    retVal = this.m_S7DWConn.DirEndpointMap_end(walkHandle);
                }
                else
                {
                    this.m_S7DWConn.DirEndpointMap_end(walkHandle);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sends the file name string itself, ASCII-encoded, as the domain buffer; ASCIIEncoding
        /// turns characters outside ASCII into '?'. An empty fileName passes this check but gives
        /// an empty buffer, which the byte overload then refuses with 20754.
        /// </summary>
        public int DownloadDomain(DynamicModeManager dynamicMode, string domainName, string fileName, byte[] detailBuffer, long Flags)
        {
            if ((domainName == null) || (fileName == null))
            {
                return 20754;
            }
            byte[] domainBuffer = new System.Text.ASCIIEncoding().GetBytes(fileName);
            return this.DownloadDomain(dynamicMode, domainName, domainBuffer, detailBuffer, Flags);
        }

        /// <summary>
        /// Refuses a null or empty domainName or domainBuffer with 20754. detailBuffer is not
        /// checked here and is forwarded as given, together with the flags.
        /// </summary>
        public int DownloadDomain(DynamicModeManager dynamicMode, string domainName, byte[] domainBuffer, byte[] detailBuffer, long flags)
        {
            this.m_Trace.Trace("S7Conn::DownloadDomain()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if ((((domainName == null) || (domainBuffer == null)) || (domainName.Length == 0)) || (domainBuffer.Length == 0))
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.DownloadDomain(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, domainName, domainBuffer, detailBuffer, flags);
            }
            else
            {
                retVal = this.m_S7DWConn.DownloadDomain(hWnd, 0, 0, 0, domainName, domainBuffer, detailBuffer, flags);
            }
            return retVal;
        }

        /// <summary>
        /// Requires a DynamicModeManager, since the result is looked up by its RequestId. A wrapper
        /// result of -1 is returned as 0 before functionType is assigned, so in that case
        /// functionType keeps the caller's value. plcRequestId, resultBuffer and readBytes hold
        /// whatever the wrapper left in them.
        /// </summary>
        public int GetAsyncResult(DynamicModeManager dynamicMode, ref S7FunctionType functionType, ref ushort plcRequestId, ref byte[] resultBuffer, ref uint readBytes)
        {
            this.m_Trace.Trace("S7Conn::GetAsyncResult()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynamicMode == null)
            {
                return 20754;
            }
            int intFunctionType = 0;
            int retVal = this.m_S7DWConn.GetAsyncResult(hWnd, dynamicMode.RequestId, ref intFunctionType, ref plcRequestId, ref resultBuffer, ref readBytes);
            if (retVal == -1)
            {
                return 0;
            }
            functionType = (S7FunctionType)intFunctionType;
            return retVal;
        }

        /// <summary>
        /// Turns the wrapper's bool into a code: true gives 0 and false gives 0x5000. The wrapper
        /// may replace the caller's buffer through the ref parameter.
        /// </summary>
        public int GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            this.m_Trace.Trace("S7Conn::GetDbInfoBlock");
            int retVal = 0;
            if (!this.m_S7DWConn.GetDbInfoBlock(ref infoBlockBuffer))
            {
                retVal = 0x5000;
            }
            return retVal;
        }

        public bool HasResources()
        {
            return this.m_S7DWConn.HasResources();
        }

        /// <summary>
        /// Called by Close, by the finalizer and directly. The shared message loop handler is
        /// unloaded only when this connection uses a message handler and had marked its loop
        /// active. The wrapper's own KillMessageHandler runs in every case, and the method always
        /// returns 0.
        /// </summary>
        public int KillMessageHandler()
        {
            this.m_Trace.Trace("S7Conn::KillMessageHandler()");
            if (!this.NoMsgHandler && this.m_MsgLoopActive)
            {
                S7MessageLoopManager.UnloadMessageHandler();
                this.m_MsgLoopActive = false;
            }
            this.m_S7DWConn.KillMessageHandler();
            return 0;
        }

        /// <summary>
        /// Works in three phases. It first adds up the header lengths of all blocks, then calls
        /// Init with that total and the block count to get a program handle, loads each block with
        /// that handle, and finally calls End. Example: blocks of 100, 250 and 50 bytes give
        /// Init(400, 3). A block without a Header stops the method with 20754 before Init. An empty
        /// collection gives Init(0, 0), which Init refuses with 20754.
        /// </summary>
        public int LoadUserProgramm(DynamicModeManager dynamicMode, IOamBlockCollection blockCollection, long Flags)
        {
            this.m_Trace.Trace("S7Conn::LoadUserProgramm()");
            int retVal = 0;
            ulong overallLength = 0UL;
            ulong numberOfBlocks = 0UL;
            long blockFlags = 0L;
            IntPtr programHandle = IntPtr.Zero;
            if (blockCollection == null)
            {
                return 20754;
            }
            // The count comes from the non-generic ICollection view of the block collection.
            numberOfBlocks = (ulong) ((System.Collections.ICollection) blockCollection).Count;
            for (int i = 0; i < ((int) numberOfBlocks); i++)
            {
                if (blockCollection[i].Header == null)
                {
                    return 20754;
                }
                overallLength += (ulong) blockCollection[i].Header.TotalLength;
            }
            retVal = this.LoadUserProgrammInit((long) overallLength, (long) numberOfBlocks, ref programHandle);
            if (retVal == 0)
            {
                for (uint i = 0; i < numberOfBlocks; i++)
                {
                    // Each block is loaded with flags 0; the caller's Flags only reach the End
                    // phase. A failing block returns its code at once, and End is not called.
                    blockFlags = 0L;
                    retVal = this.LoadUserProgrammBlock(blockCollection[(int) i], blockFlags, programHandle);
                    if (retVal != 0)
                    {
                        return retVal;
                    }
                }
                retVal = this.LoadUserProgrammEnd(dynamicMode, Flags, programHandle);
            }
            return retVal;
        }

        /// <summary>
        /// Refuses a null block or a null LoadableBinary with 20754. The wrapper may replace the
        /// buffer through ref, and the result is written back into the block's LoadableBinary
        /// before the parameter check. So the block is updated even when InvalidParameters then
        /// replaces the wrapper's code with 20754.
        /// </summary>
        public int LoadUserProgrammBlock(IOamBlock blockObj, long flags, IntPtr programmHandle)
        {
            this.m_Trace.Trace("S7Conn::LoadUserProgrammBlock()");
            int ret = 0;
            if (blockObj == null)
            {
                return 20754;
            }
            if (blockObj.LoadableBinary == null)
            {
                return 20754;
            }
            byte[] resultBuf = blockObj.LoadableBinary;
            ret = this.m_S7DWConn.LoadUserProgrammBlock(ref resultBuf, flags, programmHandle);
            blockObj.LoadableBinary = resultBuf;
            if (this.m_S7DWConn.Results.InvalidParameters)
            {
                return 20754;
            }
            return ret;
        }

        /// <summary>
        /// Ends the loading started by LoadUserProgrammInit for the given handle, passing zeros for
        /// mode, request id and confirm id when no DynamicModeManager is given.
        /// </summary>
        public int LoadUserProgrammEnd(DynamicModeManager dynamicMode, long flags, IntPtr programmHandle)
        {
            this.m_Trace.Trace("S7Conn::LoadUserProgrammEnd()");
            IntPtr hwnd = S7MessageLoopManager.HWnd;
            if (dynamicMode != null)
            {
                return this.m_S7DWConn.LoadUserProgrammEnd(hwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, flags, programmHandle);
            }
            return this.m_S7DWConn.LoadUserProgrammEnd(hwnd, 0, 0, 0, flags, programmHandle);
        }

        /// <summary>
        /// Both the total length and the block count must be positive. Zero or a negative value
        /// gives 20754 and leaves programmHandle untouched.
        /// </summary>
        public int LoadUserProgrammInit(long programmLength, long blockNumber, ref IntPtr programmHandle)
        {
            this.m_Trace.Trace("S7Conn::InitLoadUserProgramm()");
            if ((programmLength <= 0L) || (blockNumber <= 0L))
            {
                return 20754;
            }
            return this.m_S7DWConn.LoadUserProgrammInit(programmLength, blockNumber, ref programmHandle);
        }

        /// <summary>
        /// Passes the dynamic mode and request id but no confirm id, or zeros without a
        /// DynamicModeManager. piName and both buffers go to the wrapper unchecked.
        /// </summary>
        public int PiService(DynamicModeManager dynamicMode, byte serviceId, string piName, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            this.m_Trace.Trace("S7Conn::PiService()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.PiService(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, serviceId, piName, requestBuffer, ref resultBuffer);
            }
            else
            {
                retVal = this.m_S7DWConn.PiService(hWnd, 0, 0, serviceId, piName, requestBuffer, ref resultBuffer);
            }
            return retVal;
        }

        /// <summary>
        /// Reads SZL id 0x132, index 4, into a 512-byte buffer without a dynamic mode. 0x5005,
        /// which ReadSzl returns when the open mode carries an async lock bit, is reported as 0 and
        /// leaves IsLegitimated as it was. Otherwise bytes 12 and 13 decide: both zero sets
        /// IsLegitimated true and any other pair sets it false. This test runs on whatever the
        /// buffer holds, whatever the read returned, and the read's own code is returned.
        /// </summary>
        public int ReadLegitimationFromSzl()
        {
            this.m_Trace.Trace("S7Conn::ReadLegitimationFromSzl()");
            int retVal = 0;
            ushort szlIndex = 4;
            ushort szl_ID = 0x132;
            long readBytes = 0L;
            byte[] resultBuffer = new byte[0x200];
            retVal = this.ReadSzl(null, szl_ID, szlIndex, ref resultBuffer, ref readBytes);
            if (retVal == 0x5005)
            {
                return 0;
            }
            if ((resultBuffer[12] == 0) && (resultBuffer[13] == 0))
            {
                this.m_S7DWConn.IsLegitimated = true;
                return retVal;
            }
            this.m_S7DWConn.IsLegitimated = false;
            return retVal;
        }

        /// <summary>
        /// Returns 0x5005 without any read when m_OpenMode has OamOpenAsyncLockReadWrite_IND or
        /// OamOpenAsyncLockRead_IND set. ReadLegitimationFromSzl and StartStateWatch treat that
        /// code as success.
        /// </summary>
        public int ReadSzl(DynamicModeManager dynamicMode, ushort szlId, ushort szlIndex, ref byte[] resultBuffer, ref long readBytes)
        {
            this.m_Trace.Trace("S7Conn::ReadSzl()");
            if (((this.m_OpenMode & OamConnectionOpenModes.OamOpenAsyncLockReadWrite_IND) != ((OamConnectionOpenModes) 0)) || ((this.m_OpenMode & OamConnectionOpenModes.OamOpenAsyncLockRead_IND) != ((OamConnectionOpenModes) 0)))
            {
                return 0x5005;
            }
            return this.ReadSzlWithRetryOnResourceError(dynamicMode, szlId, szlIndex, ref resultBuffer, ref readBytes);
        }

        /// <summary>
        /// Repeats the same read, with no pause, while IsCpuResourceError holds, for at most
        /// MAXCPURESOURCEERRORS calls in all. resultBuffer and readBytes are passed by ref on every
        /// attempt, so each retry starts from what the previous attempt left in them.
        /// </summary>
        private int ReadSzlWithRetryOnResourceError(DynamicModeManager dynamicMode, ushort id, ushort index, ref byte[] resultBuffer, ref long readBytes)
        {
            int retVal;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            int numRetries = 0;
            do
            {
                if (dynamicMode != null)
                {
                    retVal = this.m_S7DWConn.ReadSzl(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, id, index, ref resultBuffer, ref readBytes);
                }
                else
                {
                    retVal = this.m_S7DWConn.ReadSzl(hWnd, 0, 0, 0, id, index, ref resultBuffer, ref readBytes);
                }
            }
            while ((IsCpuResourceError(retVal) && (++numRetries < MAXCPURESOURCEERRORS)));
            return retVal;
        }

        public int ReadSzlObject(DynamicModeManager dynamicMode, IOamSystemStateRecord szlCommand, ref byte[] resultBuffer)
        {
            this.m_Trace.Trace("S7Conn::ReadSzlObject()");
            if (((this.m_OpenMode & OamConnectionOpenModes.OamOpenAsyncLockReadWrite_IND) != ((OamConnectionOpenModes) 0)) || ((this.m_OpenMode & OamConnectionOpenModes.OamOpenAsyncLockRead_IND) != ((OamConnectionOpenModes) 0)))
            {
                return 0x5005;
            }
            if (szlCommand == null)
            {
                return 20754;
            }
            return this.ReadSzlObjectWithRetryOnResourceError(dynamicMode, szlCommand.SzlId, szlCommand.Index, ref resultBuffer);
        }

        /// <summary>
        /// Same retry rule as ReadSzlWithRetryOnResourceError, with the SZL id and index taken as
        /// int from the IOamSystemStateRecord and no byte count returned.
        /// </summary>
        private int ReadSzlObjectWithRetryOnResourceError(DynamicModeManager dynamicMode, int id, int index, ref byte[] resultBuffer)
        {
            int retVal;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            int numRetries = 0;
            do
            {
                if (dynamicMode != null)
                {
                    retVal = this.m_S7DWConn.ReadSzlObject(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, id, index, ref resultBuffer);
                }
                else
                {
                    retVal = this.m_S7DWConn.ReadSzlObject(hWnd, 0, 0, 0, id, index, ref resultBuffer);
                }
            }
            while ((IsCpuResourceError(retVal) && (++numRetries < MAXCPURESOURCEERRORS)));
            return retVal;
        }

        /// <summary>
        /// The two result codes that both SZL read loops retry. The method is internal, so other
        /// classes in the assembly can apply the same test.
        /// </summary>
        internal static bool IsCpuResourceError(int s7dosResult)
        {
            return (s7dosResult == 33540) || (s7dosResult == 54278);
        }

        private void SetLegitimation(int openRetVal)
        {
            this.m_S7DWConn.SetLegitimation(openRetVal);
        }

        public void ResetLegitimationState()
        {
            this.m_S7DWConn.ResetLegitimationState();
        }

        /// <summary>
        /// Requires a DynamicModeManager whose DynamicMode is 3 or 4. Null, or any other mode such
        /// as 2 or 5, gives 20754 before the wrapper is called. userName and flags are passed
        /// through, with the flags cast to int.
        /// </summary>
        public int RegisterMsgMode(DynamicModeManager dynMng, string userName, OamSystemNotificationTypes flags)
        {
            this.m_Trace.Trace("S7Conn::RegisterMsgMode()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynMng == null)
            {
                return 20754;
            }
            ushort modeRequested;
            if ((dynMng.DynamicMode >= 3) && (dynMng.DynamicMode <= 4))
            {
                modeRequested = dynMng.DynamicMode;
            }
            else
            {
                return 20754;
            }
            return this.m_S7DWConn.RegisterMsgMode(hWnd, modeRequested, dynMng.RequestId, dynMng.ConfirmId, userName, (int) flags);
        }

        /// <summary>
        /// Converts the OAM address into an S7DWAddress and stores it as the wrapper's NodeAddress,
        /// returning 0 or 20755. ConnType is set from the family before any other check, so it
        /// changes even when the address is then refused. Each branch assigns NodeAddress last, so
        /// a refused address leaves the previously stored node address in place.
        /// </summary>
        public int SetAddress(IOamAddress iAddress)
        {
            this.m_Trace.Trace("S7Conn::SetAddress()");
            if (iAddress == null)
            {
                return 20755;
            }
            this.ConnType = iAddress.Family;
            this.m_Trace.Trace("S7Conn::SetAddress(): switch (iAddress->Family)");
            switch (iAddress.Family)
            {
                case OamAddressFamily.OamAddressFamilyS7Sps7:
                {
                    this.m_Trace.Trace("S7Conn::SetAddress(): S7Sps7");
                    ISPS7Address s7Address = iAddress as ISPS7Address;
                    if (s7Address == null)
                    {
                        this.m_Trace.Trace("Invalid cast!!! NullRef");
                    }
                    // An S7 address with a next gateway is built and stored by SetRoutingAddress.
                    // This method returns 0 after that branch, whatever the helper reported.
                    if (s7Address.NextS7GatewayAddress != null)
                    {
                        this.SetRoutingAddress(s7Address);
                        break;
                    }
                    IMediumAddress mediumAddress = null;
                    S7DWAddress nodeAddr = null;
                    // For a VMD-id address, the resource id goes as int into the two-argument
                    // constructor and is then set again as a byte. Without a remote station
                    // address, the VMD id itself, cut to its low byte, becomes an MPI station
                    // address.
                    if (s7Address.IsVmdidAddress)
                    {
                        int ResourceId = ((IOamS7Address) s7Address).ResourceId;
                        this.m_Trace.Trace("S7Conn::SetAddress(): new S7DWAddress(with vmdId)");
                        nodeAddr = new S7DWAddress(ResourceId, (byte) s7Address.VmdId);
                        nodeAddr.ResourceId = (byte) ResourceId;
                        if (s7Address.RemoteStationAddress != null)
                        {
                            mediumAddress = s7Address.RemoteStationAddress;
                        }
                        else
                        {
                            mediumAddress = null;
                            nodeAddr.RemStationAddress = new InternalMpiAddress((byte) s7Address.VmdId);
                        }
                    }
                    else
                    {
                        // Otherwise resource id, rack and slot are each narrowed to a byte, and
                        // the remote station comes only from the medium switch below.
                        this.m_Trace.Trace("S7Conn::SetAddress(): new S7DWAddress");
                        nodeAddr = new S7DWAddress((byte) ((IOamS7Address) s7Address).ResourceId, (byte) s7Address.Rack, (byte) s7Address.Slot);
                        mediumAddress = s7Address.RemoteStationAddress;
                    }
                    // When there is no medium address, RemStationAddress is not assigned here,
                    // apart from the VMD-id case above, and m_MediumAddress keeps its previous
                    // value.
                    if (mediumAddress != null)
                    {
                        this.m_Trace.Trace("S7Conn::SetAddress(): (mediumAddress != nullptr)");
                        this.m_MediumAddress = mediumAddress;
                        // Profibus and the virtual multipoint interface both become an
                        // InternalPbAddress here, while SetNodeAddress maps the virtual interface
                        // to an InternalMpiAddress. No subnet id is copied in this switch except
                        // in the IP case.
                        switch (mediumAddress.ProtocolType)
                        {
                            case OamProtocolType.OamProtocolMpi:
                            {
                                IOamMpiAddress oamMpiAddress = mediumAddress as IOamMpiAddress;
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalMpiAddress");
                                nodeAddr.RemStationAddress = new InternalMpiAddress((byte) oamMpiAddress.MpiAddress);
                                break;
                            }
                            case OamProtocolType.OamProtocolProfibus:
                            {
                                IOamProfibusAddress oamProfibusAddress = mediumAddress as IOamProfibusAddress;
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalPbAddress");
                                nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamProfibusAddress.ProfibusAddress);
                                break;
                            }
                            case OamProtocolType.OamProtocolVirtualS7MultipointInterface:
                            {
                                IOamSoftbusAddress oamSoftbusAddress = mediumAddress as IOamSoftbusAddress;
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalPbAddress for VirtualS7RackBackplaneBus");
                                nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamSoftbusAddress.SoftbusAddress);
                                break;
                            }
                            case OamProtocolType.OamProtocolInternetProtocol:
                            {
                                byte[] ipAddress = new byte[0];
                                byte[] ipMask = new byte[0];
                                IOamInternetProtocolAddress oamIpAddress = mediumAddress as IOamInternetProtocolAddress;
                                if (oamIpAddress.InternetProtocolAddress == null)
                                {
                                    return 20755;
                                }
                                ipAddress = oamIpAddress.InternetProtocolAddress.GetAddressBytes();
                                // A missing subnet mask leaves the mask empty. The only
                                // difference between the branches is whether the subnet id goes
                                // into the internal address.
                                if (oamIpAddress.LocalIpv4SubnetMask != null)
                                {
                                    ipMask = oamIpAddress.LocalIpv4SubnetMask.GetAddressBytes();
                                }
                                if ((((IMediumAddress) oamIpAddress).SubnetId == null) || (((IMediumAddress) oamIpAddress).SubnetId.Length == 0))
                                {
                                    nodeAddr.RemStationAddress = new InternalIpAddress(ipAddress, ipMask);
                                }
                                else
                                {
                                    nodeAddr.RemStationAddress = new InternalIpAddress(ipAddress, ipMask, ((IMediumAddress) oamIpAddress).SubnetId);
                                }
                                break;
                            }
                            // Only a null MAC address is refused here. SetNodeAddress also refuses
                            // an empty one.
                            case OamProtocolType.OamProtocolEthernet:
                            {
                                IOamMacAddress oamMacAddress = mediumAddress as IOamMacAddress;
                                if (oamMacAddress.MacAddress != null)
                                {
                                    nodeAddr.RemStationAddress = new InternalMacAddress(oamMacAddress.MacAddress);
                                }
                                else
                                {
                                    return 20755;
                                }
                                break;
                            }
                            // USB stations are named by vendor id, product id and serial number,
                            // passed through as they are.
                            case OamProtocolType.OamProtocolUsb:
                            {
                                IOamS7USBAddress oamS7USBAddr = mediumAddress as IOamS7USBAddress;
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalUsbAddress");
                                nodeAddr.RemStationAddress = new InternalUsbAddress(oamS7USBAddr.VendorId, oamS7USBAddr.ProductId, oamS7USBAddr.SerialNumber);
                                break;
                            }
                            case OamProtocolType.OamProtocolSinautWan:
                            {
                                IOamSinautWanAddress oamSinaWan = mediumAddress as IOamSinautWanAddress;
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalSinautWanAddress");
                                nodeAddr.RemStationAddress = new InternalSinautWanAddress((byte) oamSinaWan.WanAddress);
                                break;
                            }
                            default:
                                this.m_Trace.Trace("S7Conn::SetAddress(): Error - Invalid mediumAddress->ProtocolType");
                                return 20755;
                        }
                    }
                    this.m_S7DWConn.NodeAddress = nodeAddr;
                    break;
                }
                // DP slave and remote S7 DP addresses share this branch. DpV1Info is taken first,
                // so it is kept even when the address is handed to a routing or gateway helper
                // below. A next gateway takes priority over a dataset gateway when both are set,
                // and either hand-off ends with a return of 0.
                case OamAddressFamily.OamAddressFamilyDpSlave:
                case OamAddressFamily.OamAddressFamilyRemoteS7DP:
                {
                    this.m_Trace.Trace("S7Conn::SetAddress(): DpSlave");
                    IDpSlaveAddress slaveAddress = iAddress as IDpSlaveAddress;
                    if (slaveAddress == null)
                    {
                        this.m_Trace.Trace("Invalid cast!!! NullRef");
                    }
                    if (slaveAddress.DpV1Info != null)
                    {
                        this.m_DpV1Info = slaveAddress.DpV1Info;
                    }
                    if (slaveAddress.NextS7GatewayAddress != null)
                    {
                        this.SetDpSlaveRoutingAddress(slaveAddress);
                        break;
                    }
                    if (slaveAddress.RemoteDatasetGateway != null)
                    {
                        this.SetDatasetGatewayAddress(slaveAddress);
                        break;
                    }
                    this.m_Trace.Trace("S7Conn::SetAddress(): slaveAddress->RemoteStationAddress");
                    IMediumAddress medAddress = slaveAddress.RemoteStationAddress;
                    S7DWAddress nodeAddr = null;
                    // Two layouts: an S7 address gives resource id, rack and slot, and otherwise
                    // the node is built from Api and Scl alone. In both, only Profibus, the
                    // virtual multipoint interface and USB media are accepted; MPI, IP, Ethernet
                    // or SinautWan give 20755.
                    if (slaveAddress.IsS7Address)
                    {
                        this.m_Trace.Trace("S7Conn::SetAddress(): new S7DWAddress(Rack u. Slot)");
                        nodeAddr = new S7DWAddress((byte) ((IOamS7Address) slaveAddress).ResourceId, (byte) slaveAddress.Rack, (byte) slaveAddress.Slot);
                        if (medAddress != null)
                        {
                            this.m_MediumAddress = medAddress;
                            switch (medAddress.ProtocolType)
                            {
                                case OamProtocolType.OamProtocolProfibus:
                                {
                                    IOamProfibusAddress oamProfibusAddress = medAddress as IOamProfibusAddress;
                                    nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamProfibusAddress.ProfibusAddress);
                                    break;
                                }
                                case OamProtocolType.OamProtocolVirtualS7MultipointInterface:
                                {
                                    IOamSoftbusAddress oamSoftbusAddress = medAddress as IOamSoftbusAddress;
                                    nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamSoftbusAddress.SoftbusAddress);
                                    break;
                                }
                                case OamProtocolType.OamProtocolUsb:
                                {
                                    IOamS7USBAddress oamS7USBAddr = medAddress as IOamS7USBAddress;
                                    nodeAddr.RemStationAddress = new InternalUsbAddress(oamS7USBAddr.VendorId, oamS7USBAddr.ProductId, oamS7USBAddr.SerialNumber);
                                    break;
                                }
                                default:
                                    this.m_Trace.Trace("S7Conn::SetAddress(): Error - Invalid mediumAddress->ProtocolType");
                                    return 20755;
                            }
                        }
                    }
                    else
                    {
                        this.m_Trace.Trace("S7Conn::SetAddress(): new S7DWAddress(API u. SCL)");
                        nodeAddr = new S7DWAddress((byte) slaveAddress.Api, (byte) slaveAddress.Scl);
                        if (medAddress != null)
                        {
                            this.m_MediumAddress = medAddress;
                            switch (medAddress.ProtocolType)
                            {
                                case OamProtocolType.OamProtocolProfibus:
                                {
                                    IOamProfibusAddress oamProfibusAddress = medAddress as IOamProfibusAddress;
                                    nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamProfibusAddress.ProfibusAddress);
                                    break;
                                }
                                case OamProtocolType.OamProtocolUsb:
                                {
                                    IOamS7USBAddress oamS7USBAddr = medAddress as IOamS7USBAddress;
                                    nodeAddr.RemStationAddress = new InternalUsbAddress(oamS7USBAddr.VendorId, oamS7USBAddr.ProductId, oamS7USBAddr.SerialNumber);
                                    break;
                                }
                                case OamProtocolType.OamProtocolVirtualS7MultipointInterface:
                                {
                                    IOamSoftbusAddress oamSoftbusAddress = medAddress as IOamSoftbusAddress;
                                    nodeAddr.RemStationAddress = new InternalPbAddress((byte) oamSoftbusAddress.SoftbusAddress);
                                    break;
                                }
                                default:
                                    this.m_Trace.Trace("S7Conn::SetAddress(): Error - Invalid mediumAddress->ProtocolType");
                                    return 20755;
                            }
                        }
                    }
                    this.m_S7DWConn.NodeAddress = nodeAddr;
                    break;
                }
                // Only an IP medium that has an address and an endpoint is accepted; every other
                // case returns 20755. SetAddress_Pnio receives the PNIO API, target type and
                // endpoint ids only after those checks pass. The node uses rack and slot 0, and no
                // subnet id is copied.
                case OamAddressFamily.OamAddressFamilyPnioC2:
                {
                    this.m_Trace.Trace("S7Conn::SetAddress(): PnioC2");
                    IPnioAddress pnioAddress = iAddress as IPnioAddress;
                    if (pnioAddress == null)
                    {
                        this.m_Trace.Trace("Invalid cast!!! NullRef");
                    }
                    IMediumAddress medAddress = pnioAddress.RemoteStationAddress;
                    S7DWAddress nodeAddr = new S7DWAddress((byte) ((IOamS7Address) pnioAddress).ResourceId, 0, 0);
                    byte[] ipAddress = new byte[0];
                    if (medAddress.ProtocolType == OamProtocolType.OamProtocolInternetProtocol)
                    {
                        IOamInternetProtocolAddress oamIpAddress = medAddress as IOamInternetProtocolAddress;
                        if (oamIpAddress.InternetProtocolAddress != null)
                        {
                            ipAddress = oamIpAddress.InternetProtocolAddress.GetAddressBytes();
                            this.m_Trace.Trace("S7Conn::SetAddress(): Endpoint???");
                            if (pnioAddress.Endpoint == null)
                            {
                                this.m_Trace.Trace("S7Conn::SetAddress(): Error Endpoint == NULL !!!!");
                                return 20755;
                            }
                            this.m_S7DWConn.SetAddress_Pnio(pnioAddress.PnioApi, (int) pnioAddress.TargetType, pnioAddress.Endpoint.DeviceId, pnioAddress.Endpoint.ManufactureId, pnioAddress.Endpoint.LocalIndex);
                            this.m_Trace.Trace("S7Conn::SetAddress(): new InternalIpAddress");
                            // A missing subnet mask leaves the mask empty, as for an S7 address.
                            byte[] ipMask = new byte[0];
                            if (oamIpAddress.LocalIpv4SubnetMask != null)
                            {
                                ipMask = oamIpAddress.LocalIpv4SubnetMask.GetAddressBytes();
                            }
                            nodeAddr.RemStationAddress = new InternalIpAddress(ipAddress, ipMask);
                        }
                        else
                        {
                            return 20755;
                        }
                    }
                    else
                    {
                        return 20755;
                    }
                    this.m_S7DWConn.NodeAddress = nodeAddr;
                    break;
                }
                // Rack and slot are 0. A missing remote station address is allowed and leaves
                // RemStationAddress unassigned. One that is present must be Ethernet with a
                // non-null MAC, or the result is 20755.
                case OamAddressFamily.OamAddressFamilyEthernetDiscover:
                {
                    this.m_Trace.Trace("S7Conn::SetAddress(): EthernetDiscover");
                    IEthernetDiscoverAddress ethernetDiscoverAddress = iAddress as IEthernetDiscoverAddress;
                    if (ethernetDiscoverAddress == null)
                    {
                        this.m_Trace.Trace("Invalid cast!!! NullRef");
                    }
                    S7DWAddress nodeAddr = new S7DWAddress((byte) ((IOamS7Address) ethernetDiscoverAddress).ResourceId, 0, 0);
                    if (ethernetDiscoverAddress.RemoteStationAddress != null)
                    {
                        IMediumAddress medAddress = ethernetDiscoverAddress.RemoteStationAddress;
                        if (medAddress.ProtocolType == OamProtocolType.OamProtocolEthernet)
                        {
                            IOamMacAddress oamMacAddress = medAddress as IOamMacAddress;
                            if (oamMacAddress.MacAddress != null)
                            {
                                this.m_Trace.Trace("S7Conn::SetAddress(): new InternalMacAddress");
                                nodeAddr.RemStationAddress = new InternalMacAddress(oamMacAddress.MacAddress);
                            }
                            else
                            {
                                return 20755;
                            }
                        }
                        else
                        {
                            return 20755;
                        }
                    }
                    this.m_S7DWConn.NodeAddress = nodeAddr;
                    break;
                }
                default:
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): Error - Invalid ProtocolType");
                    return 20755;
            }
            return 0;
        }

        /// <summary>
        /// Stores two addresses. The DP slave (resource id, API, SCL, on its own medium) becomes
        /// NodeAddress, and the dataset gateway becomes DSGWNodeAddr. With a next gateway, the
        /// gateway node gets that medium as first router and may be addressed by VMD id; without
        /// one, rack and slot are used. The codes from SetNodeAddress and SetRouting are not
        /// checked, so once the argument check passes the result is 0.
        /// </summary>
        public int SetDatasetGatewayAddress(IDpSlaveAddress slaveAddress)
        {
            this.m_Trace.Trace("S7Conn::SetDatasetGatewayAddress()");
            S7DWAddress destNodeAddr = null;
            S7DWAddress nodeAddr = null;
            if ((slaveAddress == null) || (slaveAddress.RemoteDatasetGateway == null))
            {
                this.m_Trace.Trace("S7Conn::SetDatasetGatewayAddress(): Error: OamInvalidGatewayAddress");
                return 20756;
            }
            ISPS7Address sourceGateway = slaveAddress.RemoteDatasetGateway;
            IMediumAddress medAddress = slaveAddress.RemoteStationAddress;
            nodeAddr = new S7DWAddress((byte) ((IOamS7Address) slaveAddress).ResourceId, (byte) slaveAddress.Api, (byte) slaveAddress.Scl);
            this.SetNodeAddress(nodeAddr, medAddress);
            this.m_S7DWConn.NodeAddress = nodeAddr;
            if (sourceGateway.NextS7GatewayAddress != null)
            {
                this.m_Trace.Trace("S7Conn::SetDatasetGatewayAddress(): NextS7GatewayAddress = true");
                IMediumAddress nextMedAddress = sourceGateway.NextS7GatewayAddress;
                medAddress = sourceGateway.RemoteStationAddress;
                if (sourceGateway.IsVmdidAddress)
                {
                    destNodeAddr = new S7DWAddress(((IOamS7Address) sourceGateway).ResourceId, (byte) sourceGateway.VmdId);
                }
                else
                {
                    destNodeAddr = new S7DWAddress((byte) ((IOamS7Address) sourceGateway).ResourceId, (byte) sourceGateway.Rack, (byte) sourceGateway.Slot);
                }
                this.SetNodeAddress(destNodeAddr, medAddress);
                this.SetRouting(destNodeAddr, nextMedAddress);
            }
            else
            {
                this.m_Trace.Trace("S7Conn::SetDatasetGatewayAddress(): NextS7GatewayAddress = false");
                medAddress = sourceGateway.RemoteStationAddress;
                destNodeAddr = new S7DWAddress((byte) ((IOamS7Address) sourceGateway).ResourceId, (byte) sourceGateway.Rack, (byte) sourceGateway.Slot);
                this.SetNodeAddress(destNodeAddr, medAddress);
            }
            this.m_S7DWConn.DSGWNodeAddr = destNodeAddr;
            return 0;
        }

        /// <summary>
        /// Refuses a null or empty buffer, and a buffer the wrapper does not accept, with 20754.
        /// </summary>
        public int SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            this.m_Trace.Trace("S7Conn::SetDbInfoBlock");
            if ((infoBlockBuffer == null) || (infoBlockBuffer.Length == 0))
            {
                return 20754;
            }
            if (!this.m_S7DWConn.SetDbInfoBlock(infoBlockBuffer))
            {
                return 20754;
            }
            return 0;
        }

        /// <summary>
        /// Builds the slave node from resource id, API and SCL, attaches the slave's own medium as
        /// remote station and the next gateway medium as first router, and stores the node. Without
        /// NextS7GatewayAddress it returns 20756. Helper codes are dropped: for example, a null
        /// RemoteStationAddress still ends in 0, with no remote station set.
        /// </summary>
        public int SetDpSlaveRoutingAddress(IDpSlaveAddress slaveAddress)
        {
            this.m_Trace.Trace("S7Conn::SetDPSlaveRoutingAddress()");
            S7DWAddress destNodeAddr = null;
            if ((slaveAddress == null) || (slaveAddress.NextS7GatewayAddress == null))
            {
                return 20756;
            }
            IMediumAddress nextMedAddress = slaveAddress.NextS7GatewayAddress;
            IMediumAddress medAddress = slaveAddress.RemoteStationAddress;
            destNodeAddr = new S7DWAddress((byte) ((IOamS7Address) slaveAddress).ResourceId, (byte) slaveAddress.Api, (byte) slaveAddress.Scl);
            this.SetNodeAddress(destNodeAddr, medAddress);
            this.SetRouting(destNodeAddr, nextMedAddress);
            this.m_S7DWConn.NodeAddress = destNodeAddr;
            return 0;
        }

        /// <summary>
        /// This copies the subnet id into the internal address only when it is non-empty, for every
        /// medium.
        /// </summary>
        public int SetNodeAddress(S7DWAddress nodeAddr, IMediumAddress mediumAddress)
        {
            this.m_Trace.Trace("S7Conn::SetNodeAddress()");
            // RemStationAddress is replaced only after a protocol case has built its internal
            // address, so a refused medium leaves the node's previous remote station untouched.
            if ((mediumAddress == null) || (nodeAddr == null))
            {
                return 20755;
            }
            switch (mediumAddress.ProtocolType)
            {
                case OamProtocolType.OamProtocolMpi:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): MPI");
                    IOamMpiAddress oamMpiAddress = mediumAddress as IOamMpiAddress;
                    InternalMpiAddress intMpiAddress = new InternalMpiAddress((byte) oamMpiAddress.MpiAddress);
                    if (((IMediumAddress) oamMpiAddress).SubnetId != null)
                    {
                        if (((IMediumAddress) oamMpiAddress).SubnetId.Length != 0)
                        {
                            intMpiAddress.SetByteSubnetId(((IMediumAddress) oamMpiAddress).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intMpiAddress;
                    break;
                }
                case OamProtocolType.OamProtocolProfibus:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): Profibus");
                    IOamProfibusAddress oamProfibusAddress = mediumAddress as IOamProfibusAddress;
                    InternalPbAddress intPbAddress = new InternalPbAddress((byte) oamProfibusAddress.ProfibusAddress);
                    if (((IMediumAddress) oamProfibusAddress).SubnetId != null)
                    {
                        if (((IMediumAddress) oamProfibusAddress).SubnetId.Length != 0)
                        {
                            intPbAddress.SetByteSubnetId(((IMediumAddress) oamProfibusAddress).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intPbAddress;
                    break;
                }
                // Here the virtual multipoint interface becomes an InternalMpiAddress, unlike in
                // SetAddress and SetRouting, which build an InternalPbAddress for it.
                case OamProtocolType.OamProtocolVirtualS7MultipointInterface:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): VirtualS7RackBackplaneBus");
                    IOamSoftbusAddress oamSoftbusAddress = mediumAddress as IOamSoftbusAddress;
                    InternalMpiAddress intMpiAddress = new InternalMpiAddress((byte) oamSoftbusAddress.SoftbusAddress);
                    if (((IMediumAddress) oamSoftbusAddress).SubnetId != null)
                    {
                        if (((IMediumAddress) oamSoftbusAddress).SubnetId.Length != 0)
                        {
                            intMpiAddress.SetByteSubnetId(((IMediumAddress) oamSoftbusAddress).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intMpiAddress;
                    break;
                }
                case OamProtocolType.OamProtocolInternetProtocol:
                {
                    byte[] ipAddress;
                    byte[] ipMask;
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): InternetProtocol");
                    ipAddress = new byte[0];
                    ipMask = new byte[0];
                    IOamInternetProtocolAddress oamIpAddress = mediumAddress as IOamInternetProtocolAddress;
                    if (oamIpAddress.InternetProtocolAddress == null)
                    {
                        this.m_Trace.Trace("S7Conn::SetNodeAddress(): Error - OamInvalidAddress");
                        return 20755;
                    }
                    ipAddress = oamIpAddress.InternetProtocolAddress.GetAddressBytes();
                    InternalAddress intIpAddress = null;
                    // Without a mask the one-argument InternalIpAddress is built, whereas
                    // SetAddress passes an empty mask instead.
                    if (oamIpAddress.LocalIpv4SubnetMask == null)
                    {
                        intIpAddress = new InternalIpAddress(ipAddress);
                    }
                    else
                    {
                        ipMask = oamIpAddress.LocalIpv4SubnetMask.GetAddressBytes();
                        intIpAddress = new InternalIpAddress(ipAddress, ipMask);
                    }
                    if (((IMediumAddress) oamIpAddress).SubnetId != null)
                    {
                        if (((IMediumAddress) oamIpAddress).SubnetId.Length != 0)
                        {
                            intIpAddress.SetByteSubnetId(((IMediumAddress) oamIpAddress).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intIpAddress;
                    break;
                }
                case OamProtocolType.OamProtocolEthernet:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): Ethernet");
                    IOamMacAddress oamMacAddress = mediumAddress as IOamMacAddress;
                    // Both a null and an empty MAC address give 20755.
                    if ((oamMacAddress.MacAddress == null) || (oamMacAddress.MacAddress.Length == 0))
                    {
                        this.m_Trace.Trace("S7Conn::SetNodeAddress(): Error - OamInvalidAddress");
                        return 20755;
                    }
                    InternalAddress intMacAddress = new InternalMacAddress(oamMacAddress.MacAddress);
                    if (((IMediumAddress) oamMacAddress).SubnetId != null)
                    {
                        if (((IMediumAddress) oamMacAddress).SubnetId.Length != 0)
                        {
                            intMacAddress.SetByteSubnetId(((IMediumAddress) oamMacAddress).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intMacAddress;
                    break;
                }
                case OamProtocolType.OamProtocolUsb:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): USB");
                    IOamS7USBAddress oamS7USBAddr = mediumAddress as IOamS7USBAddress;
                    InternalAddress intS7USBAddress = new InternalUsbAddress(oamS7USBAddr.VendorId, oamS7USBAddr.ProductId, oamS7USBAddr.SerialNumber);
                    if (((IMediumAddress) oamS7USBAddr).SubnetId != null)
                    {
                        if (((IMediumAddress) oamS7USBAddr).SubnetId.Length != 0)
                        {
                            intS7USBAddress.SetByteSubnetId(((IMediumAddress) oamS7USBAddr).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intS7USBAddress;
                    break;
                }
                case OamProtocolType.OamProtocolSinautWan:
                {
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): SinautWan");
                    IOamSinautWanAddress oamSinaWan = mediumAddress as IOamSinautWanAddress;
                    InternalAddress intSinaWan = new InternalSinautWanAddress((byte) oamSinaWan.WanAddress);
                    if (((IMediumAddress) oamSinaWan).SubnetId != null)
                    {
                        if (((IMediumAddress) oamSinaWan).SubnetId.Length != 0)
                        {
                            intSinaWan.SetByteSubnetId(((IMediumAddress) oamSinaWan).SubnetId);
                        }
                    }
                    nodeAddr.RemStationAddress = intSinaWan;
                    break;
                }
                default:
                    this.m_Trace.Trace("S7Conn::SetNodeAddress(): Error - Invalid ProtocolType");
                    return 20755;
            }
            return 0;
        }

        /// <summary>
        /// With a non-zero flag the password must have 1 to 8 characters: "abc" passes, while "" or
        /// a 9-character password gives 20754. With flag 0 the password goes to the wrapper
        /// unchecked, null included.
        /// </summary>
        public int SetPassword(string password, uint flag)
        {
            this.m_Trace.Trace("S7Conn::SetPassword()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (flag != 0)
            {
                if (((password == null) || (password.Length == 0)) || (password.Length > 8))
                {
                    return 20754;
                }
            }
            return this.m_S7DWConn.SetPassword(hWnd, password, flag);
        }

        /// <summary>
        /// Sets the node's FirstRouterAddress from the next gateway medium. Unlike SetNodeAddress,
        /// no subnet id is copied, an IP router gets no mask, and the virtual multipoint interface
        /// becomes an InternalPbAddress. Null arguments, an unknown protocol, a missing IP address
        /// or a null MAC give 20755.
        /// </summary>
        public int SetRouting(S7DWAddress nodeAddr, IMediumAddress mediumAddress)
        {
            if ((mediumAddress == null) || (nodeAddr == null))
            {
                return 20755;
            }
            switch (mediumAddress.ProtocolType)
            {
                case OamProtocolType.OamProtocolMpi:
                {
                    IOamMpiAddress oamMpiAddr = mediumAddress as IOamMpiAddress;
                    nodeAddr.FirstRouterAddress = new InternalMpiAddress((byte) oamMpiAddr.MpiAddress);
                    break;
                }
                case OamProtocolType.OamProtocolProfibus:
                {
                    IOamProfibusAddress oamProfibusAddr = mediumAddress as IOamProfibusAddress;
                    nodeAddr.FirstRouterAddress = new InternalPbAddress((byte) oamProfibusAddr.ProfibusAddress);
                    break;
                }
                case OamProtocolType.OamProtocolVirtualS7MultipointInterface:
                {
                    IOamSoftbusAddress oamSoftbusAddress = mediumAddress as IOamSoftbusAddress;
                    nodeAddr.FirstRouterAddress = new InternalPbAddress((byte) oamSoftbusAddress.SoftbusAddress);
                    break;
                }
                case OamProtocolType.OamProtocolInternetProtocol:
                {
                    byte[] ipAddress = new byte[0];
                    IOamInternetProtocolAddress oamIpAddress = mediumAddress as IOamInternetProtocolAddress;
                    if (oamIpAddress.InternetProtocolAddress == null)
                    {
                        return 20755;
                    }
                    ipAddress = oamIpAddress.InternetProtocolAddress.GetAddressBytes();
                    nodeAddr.FirstRouterAddress = new InternalIpAddress(ipAddress);
                    break;
                }
                case OamProtocolType.OamProtocolEthernet:
                {
                    IOamMacAddress oamMacAddress = mediumAddress as IOamMacAddress;
                    if (oamMacAddress.MacAddress != null)
                    {
                        nodeAddr.FirstRouterAddress = new InternalMacAddress(oamMacAddress.MacAddress);
                        break;
                    }
                    return 20755;
                }
                case OamProtocolType.OamProtocolUsb:
                {
                    IOamS7USBAddress oamS7USBAddr = mediumAddress as IOamS7USBAddress;
                    nodeAddr.FirstRouterAddress = new InternalUsbAddress(oamS7USBAddr.VendorId, oamS7USBAddr.ProductId, oamS7USBAddr.SerialNumber);
                    break;
                }
                case OamProtocolType.OamProtocolSinautWan:
                {
                    IOamSinautWanAddress oamSinaWan = mediumAddress as IOamSinautWanAddress;
                    nodeAddr.FirstRouterAddress = new InternalSinautWanAddress((byte) oamSinaWan.WanAddress);
                    break;
                }
                default:
                    this.m_Trace.Trace("S7Conn::SetRouting(): Error - Invalid mediumAddress->ProtocolType");
                    return 20755;
            }
            return 0;
        }

        /// <summary>
        /// Builds the destination by VMD id or by resource id, rack and slot. It takes the remote
        /// station from the address's own medium and the first router from the next gateway, then
        /// stores the result as NodeAddress. Once NextS7GatewayAddress is present it returns 0,
        /// whatever the two helpers reported.
        /// </summary>
        public int SetRoutingAddress(ISPS7Address sps7Address)
        {
            this.m_Trace.Trace("S7Conn::SetRoutingAddress()");
            S7DWAddress destNodeAddr = null;
            if ((sps7Address == null) || (sps7Address.NextS7GatewayAddress == null))
            {
                return 20756;
            }
            IMediumAddress nextMedAddr = sps7Address.NextS7GatewayAddress;
            IMediumAddress destMedAddr = sps7Address.RemoteStationAddress;
            if (sps7Address.IsVmdidAddress)
            {
                destNodeAddr = new S7DWAddress(((IOamS7Address) sps7Address).ResourceId, (byte) sps7Address.VmdId);
            }
            else
            {
                destNodeAddr = new S7DWAddress((byte) ((IOamS7Address) sps7Address).ResourceId, (byte) sps7Address.Rack, (byte) sps7Address.Slot);
            }
            this.SetNodeAddress(destNodeAddr, destMedAddr);
            this.SetRouting(destNodeAddr, nextMedAddr);
            this.m_S7DWConn.NodeAddress = destNodeAddr;
            return 0;
        }

        /// <summary>
        /// Needs a non-empty password; unlike SetPassword there is no 8-character limit here.
        /// </summary>
        public int SetTargetPassword(string password, bool defaultPasswort)
        {
            this.m_Trace.Trace("S7Conn::SetTargetPassword()");
            if ((password == null) || (password.Length == 0))
            {
                return 20754;
            }
            return this.m_S7DWConn.SetTargetPassword(password, defaultPasswort);
        }

        /// <summary>
        /// The caller supplies a non-empty buffer for the wrapper to fill; null or empty gives
        /// 20754.
        /// </summary>
        public int GetTargetPassword(byte[] passwordBuffer, bool defaultPasswort)
        {
            this.m_Trace.Trace("S7Conn::GetTargetPassword()");
            if ((passwordBuffer == null) || (passwordBuffer.Length == 0))
            {
                return 20754;
            }
            return this.m_S7DWConn.GetTargetPassword(passwordBuffer, defaultPasswort);
        }

        public void SetTransferedBytesNull()
        {
            this.m_S7DWConn.SetTransferedBytesNull();
        }

        /// <summary>
        /// Reads SZL id 0x424, index 4, into a 256-byte buffer without a dynamic mode. 0x5005 is
        /// reported as 0, and a failed read leaves LastState and LastStateOrg unchanged. The code
        /// returned keeps only its low 16 bits, so a result of 0x12345 comes back as 0x2345.
        /// </summary>
        public int StartStateWatch()
        {
            this.m_Trace.Trace("S7Conn::StartStateWatch()");
            int retVal = 0;
            long readBytes = 0L;
            byte[] resultBuffer = new byte[0x100];
            retVal = this.ReadSzl(null, 0x424, 4, ref resultBuffer, ref readBytes);
            if (retVal == 0x5005)
            {
                return 0;
            }
            if (retVal == 0)
            {
                // The operating state is the low nibble of byte 11 of the record: a byte of 0x48
                // gives 8, which maps to STATE_RUN. The raw nibble is stored before it is mapped,
                // so LastStateOrg keeps values such as 11 or 12 that fall through to
                // STATE_UNKNOWN.
                this.m_S7DWConn.LastStateOrg = (byte) (resultBuffer[11] & 15);
                switch ((resultBuffer[11] & 15))
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        this.LastState = OamRemoteCondition.STATE_STOP;
                        break;

                    case 5:
                    case 6:
                    case 7:
                        this.LastState = OamRemoteCondition.STATE_RESTART;
                        break;

                    case 8:
                    case 9:
                        this.LastState = OamRemoteCondition.STATE_RUN;
                        break;

                    case 10:
                        this.LastState = OamRemoteCondition.STATE_HALT;
                        break;

                    case 13:
                    case 14:
                    case 15:
                        this.LastState = OamRemoteCondition.STATE_ERROR;
                        break;

                    default:
                        this.LastState = OamRemoteCondition.STATE_UNKNOWN;
                        break;
                }
            }
            return (retVal & 0xffff);
        }

        /// <summary>
        /// Unlike RegisterMsgMode, a null DynamicModeManager is allowed and zeros are passed. When
        /// the wrapper's Results report InvalidParameters, 20754 replaces its return code.
        /// </summary>
        public int UnregisterMsgMode(DynamicModeManager dynMng, string userName)
        {
            this.m_Trace.Trace("S7Conn::UnregisterMsgMode()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (dynMng != null)
            {
                retVal = this.m_S7DWConn.UnregisterMsgMode(hWnd, dynMng.DynamicMode, dynMng.RequestId, dynMng.ConfirmId, userName);
            }
            else
            {
                retVal = this.m_S7DWConn.UnregisterMsgMode(hWnd, 0, 0, 0, userName);
            }
            if (this.m_S7DWConn.Results.InvalidParameters)
            {
                return 20754;
            }
            return retVal;
        }

        /// <summary>
        /// Only null names are refused; an empty domainName or fileName, and any maxFileLength, go
        /// to the wrapper as given. The byte count comes back through readBytes.
        /// </summary>
        public int UploadDomain(DynamicModeManager dynamicMode, string domainName, string fileName, int maxFileLength, long flags, ref long readBytes)
        {
            this.m_Trace.Trace("S7Conn::UploadDomain()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if ((domainName == null) || (fileName == null))
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.UploadDomain(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, domainName, fileName, maxFileLength, flags, ref readBytes);
            }
            else
            {
                retVal = this.m_S7DWConn.UploadDomain(hWnd, 0, 0, 0, domainName, fileName, maxFileLength, flags, ref readBytes);
            }
            return retVal;
        }

        /// <summary>
        /// domainBuffer must be non-null and non-empty, but an empty domainName passes this check.
        /// </summary>
        public int UploadDomain(DynamicModeManager dynamicMode, string domainName, byte[] domainBuffer, long flags, ref long readBytes)
        {
            this.m_Trace.Trace("S7Conn::UploadDomain()");
            int retVal = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (((domainName == null) || (domainBuffer == null)) || (domainBuffer.Length == 0))
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                retVal = this.m_S7DWConn.UploadDomain(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, domainName, domainBuffer, flags, ref readBytes);
            }
            else
            {
                retVal = this.m_S7DWConn.UploadDomain(hWnd, 0, 0, 0, domainName, domainBuffer, flags, ref readBytes);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a DynamicModeManager from requestId and confirmId without setting DynamicMode,
        /// and calls the four-argument Open with no further argument. requestId is cast to uint, so
        /// -1 becomes 4294967295. The error index that Open returns is discarded.
        /// </summary>
        public int Open(int requestId, ushort confirmId, OamConnectionOpenModes openMode)
        {
            DynamicModeManager dynMng = new DynamicModeManager {
                RequestId = (uint) requestId,
                ConfirmId = confirmId
            };
            uint errorIndex = 0;
            return this.Open(dynMng, openMode, null, ref errorIndex);
        }

        /// <summary>
        /// Needs a non-empty password. A WrongPassword flag in the wrapper's Results replaces the
        /// wrapper's code with 20504.
        /// </summary>
        public int ClearTargetPassword(string password, uint flag, bool clearDefault)
        {
            this.m_Trace.Trace("S7Conn::ClearTargetPassword()");
            int retVal = 0;
            if ((password == null) || (password.Length == 0))
            {
                return 20754;
            }
            retVal = this.m_S7DWConn.ClearTargetPassword(password, flag, clearDefault);
            if (this.m_S7DWConn.Results.WrongPassword)
            {
                return 20504;
            }
            return retVal;
        }

        /// <summary>
        /// Stored in the wrapper; ReadLegitimationFromSzl sets it from the SZL bytes.
        /// </summary>
        public bool IsLegitimated
        {
            get
            {
                return this.m_S7DWConn.IsLegitimated;
            }
            set
            {
                this.m_S7DWConn.IsLegitimated = value;
            }
        }

        public bool WatchDog
        {
            get
            {
                return this.m_S7DWConn.WatchDog;
            }
            set
            {
                this.m_S7DWConn.WatchDog = value;
            }
        }

        /// <summary>
        /// Made on first read; Close (when the wrapper reports that block references are gone) and
        /// Dispose drop it, so a read after them builds a new S7Block.
        /// </summary>
        public S7Block Block
        {
            get
            {
                if (this.m_Block == null)
                {
                    this.m_Block = new S7Block(this);
                }
                return this.m_Block;
            }
        }

        public S7Debug Debug
        {
            get
            {
                if (this.m_Debug == null)
                {
                    this.m_Debug = new S7Debug(this);
                }
                return this.m_Debug;
            }
        }

        public S7Dataset Dataset
        {
            get
            {
                if (this.m_Dataset == null)
                {
                    this.m_Dataset = new S7Dataset(this);
                }
                return this.m_Dataset;
            }
        }

        public string Device
        {
            get
            {
                return this.m_S7DWConn.Device;
            }
            set
            {
                this.m_S7DWConn.Device = value;
            }
        }

        /// <summary>
        /// Returns the wrapper, or null once Dispose has run.
        /// </summary>
        public S7DWConn DWConn
        {
            get
            {
                if (this.m_S7DWConn == null)
                {
                    return null;
                }
                return this.m_S7DWConn;
            }
        }

        public IOamDpv1Info DpV1Info
        {
            get
            {
                return this.m_DpV1Info;
            }
        }

        /// <summary>
        /// Each Dpt property narrows the wrapper's value to short under unchecked conversion, so a
        /// value of 0xFFFF reads as -1.
        /// </summary>
        public short DptAdditionalDetail
        {
            get
            {
                return (short) this.m_S7DWConn.DptAdditionalDetail;
            }
        }

        public short DptErrorCode1
        {
            get
            {
                return (short) this.m_S7DWConn.DptErrorCode1;
            }
        }

        public short DptErrorCode2
        {
            get
            {
                return (short) this.m_S7DWConn.DptErrorCode2;
            }
        }

        public short DptErrorDecode
        {
            get
            {
                return (short) this.m_S7DWConn.DptErrorDecode;
            }
        }

        public short DptFeaturesSupported
        {
            get
            {
                return (short) this.m_S7DWConn.DptFeaturesSupported;
            }
        }

        public short DptInstanceAndReasonCode
        {
            get
            {
                return (short) this.m_S7DWConn.DptInstanceAndReasonCode;
            }
        }

        public short DptPollTimeOut
        {
            get
            {
                return (short) this.m_S7DWConn.DptPollTimeOut;
            }
        }

        public short DptProfileFeatures
        {
            get
            {
                return (short) this.m_S7DWConn.DptProfileFeatures;
            }
        }

        public short DptProfileIdentNumber
        {
            get
            {
                return (short) this.m_S7DWConn.DptProfileIdentNumber;
            }
        }

        public short DptStationType
        {
            get
            {
                return (short) this.m_S7DWConn.DptStationType;
            }
        }

        public short DptSubnet
        {
            get
            {
                return (short) this.m_S7DWConn.DptSubnet;
            }
        }

        /// <summary>
        /// Dispose tests this handle against zero to decide whether Close is needed.
        /// </summary>
        public IntPtr hs7dos
        {
            get
            {
                return this.m_S7DWConn.Hs7dosPtr;
            }
            set
            {
                this.m_S7DWConn.Hs7dosPtr = value;
            }
        }

        public IntPtr HWnd
        {
            get
            {
                return this.m_S7DWConn.HWnd;
            }
            set
            {
                this.m_S7DWConn.HWnd = value;
            }
        }

        public byte LastStateOrg
        {
            get
            {
                return this.m_S7DWConn.LastStateOrg;
            }
            set
            {
                this.m_S7DWConn.LastStateOrg = value;
            }
        }

        public S7Node Node
        {
            get
            {
                if (this.m_Node == null)
                {
                    this.m_Node = new S7Node(this);
                }
                return this.m_Node;
            }
        }

        public S7NetIe NetIe
        {
            get
            {
                if (this.m_NetIe == null)
                {
                    this.m_NetIe = new S7NetIe(this);
                }
                return this.m_NetIe;
            }
        }

        /// <summary>
        /// Read by Close, which passes it to the wrapper, and by KillMessageHandler, which skips
        /// unloading the shared handler while it is true.
        /// </summary>
        public bool NoMsgHandler
        {
            get
            {
                return this.m_S7DWConn.NoMsgHandler;
            }
            set
            {
                this.m_S7DWConn.NoMsgHandler = value;
            }
        }

        public S7Pmc Pmc
        {
            get
            {
                if (this.m_Pmc == null)
                {
                    this.m_Pmc = new S7Pmc(this);
                }
                return this.m_Pmc;
            }
        }

        public S7Plc Plc
        {
            get
            {
                if (this.m_Plc == null)
                {
                    this.m_Plc = new S7Plc(this);
                }
                return this.m_Plc;
            }
        }

        public S7Variable Variables
        {
            get
            {
                if (this.m_Variables == null)
                {
                    this.m_Variables = new S7Variable(this);
                }
                return this.m_Variables;
            }
        }

        /// <summary>
        /// Set to STATE_UNKNOWN by the constructor and mapped from the operating state nibble by
        /// StartStateWatch.
        /// </summary>
        public OamRemoteCondition LastState { get; set; }

        /// <summary>
        /// Set by SetAddress from the address family, even when the address is then refused.
        /// </summary>
        public OamAddressFamily ConnType { get; set; }

        public int ConnectionHandle
        {
            get
            {
                return this.m_S7DWConn.ConnectionHandle;
            }
        }

        public int RequestId
        {
            get
            {
                return this.m_S7DWConn.RequestId;
            }
            set
            {
                this.m_S7DWConn.RequestId = value;
            }
        }

        public int StateWatchRequestID
        {
            get
            {
                return this.m_S7DWConn.StateWatchRequestID;
            }
            set
            {
                this.m_S7DWConn.StateWatchRequestID = value;
            }
        }

        /// <summary>
        /// The setter narrows the long to int, so values outside the int range wrap.
        /// </summary>
        public long TransferedBytes
        {
            get
            {
                return this.m_S7DWConn.TransferedBytes;
            }
            set
            {
                this.m_S7DWConn.TransferedBytes = (int) value;
            }
        }

        public ushort PduSize
        {
            get
            {
                return this.m_S7DWConn.PduSize;
            }
        }
    }
}
