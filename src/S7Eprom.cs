/*
 *  - This file contains all functionalities which are specific to the
 *      EPROM component of the S7SDDnet class library 
 */

using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// S7Eprom wraps one S7DWEprom instance and adds tracing, argument checks and return-code
    /// mapping to each call. Most members treat a nonzero Hs7dosIntPtr on the wrapper as an open
    /// handle: Open refuses to run when it is set, and most other operations refuse to run when it
    /// is zero. After each native call, flags in the wrapper's Results object can replace the raw
    /// return value.
    /// </summary>
    public class S7Eprom : IDisposable
    {
 
        /// <summary>
        /// Created on first access through Block and cleared by a successful Close. A later access
        /// after Close therefore builds a fresh S7Block bound to this instance.
        /// </summary>
        S7Block m_Block;
        /// <summary>
        /// Both constructors assign this field. Every traced member dereferences it without a null
        /// check.
        /// </summary>
        S7Trace m_Trace = null;

        /*
         * Internal flag to be use with MsgLoop set to false until Open()
         */
        bool m_MsgLoopActive = false;
        /// <summary>
        /// Both constructors create this wrapper, and this class disposes it in Dispose. All state
        /// about the connection and the last call's result flags lives in this object, not in
        /// S7Eprom.
        /// </summary>
        S7DWEprom m_S7DwEprom = null;

        /// <summary>
        /// Exposes the wrapped object directly, so callers can reach members this class does not
        /// forward. Both branches return the field's current value.
        /// </summary>
        public S7DWEprom DwEprom
        {
            get
            {
                if (m_S7DwEprom == null)
                {
                    return null;
                }
                return m_S7DwEprom;
            }
        }

        /// <summary>
        /// Mlfb, ApplicationId and MemoryType pass straight through to the wrapper without checking
        /// the handle. Their values are whatever the wrapper currently holds.
        /// </summary>
        public string Mlfb
        {
            get
            {
                return m_S7DwEprom.Mlfb;
            }
        }

        public string ApplicationId
        {
            get
            {
                return m_S7DwEprom.ApplicationId;
            }
        }

        public string MemoryType
        {
            get
            {
                return m_S7DwEprom.MemoryType;
            }
        }

        /// <summary>
        /// When the wrapper reports ConnectionNotEstablished, the result is the enum value 0.
        /// Otherwise the raw Int16 memory type is cast to OamMemoryCardType unchanged, so a value
        /// with no named member still comes through as a number.
        /// </summary>
        public OamMemoryCardType MemType
        {
            get
            {
                if (m_S7DwEprom.Results.ConnectionNotEstablished != true)
                {
                    return (OamMemoryCardType)m_S7DwEprom.MemoryTypeInt16;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns ERROR_NO_OBJECT in place of a size when no handle is open. A caller must compare
        /// against that code before using the result as a byte count. UsedSpace and NrOfBlocks
        /// below follow the same rule.
        /// </summary>
        public int FreeSpace
        {
            get
            {
                m_Trace.Trace("S7Eprom::Property::FreeSpace");
                if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
                {
                    return m_S7DwEprom.FreeSpace;
                }
                else
                {
                    return S7DWDefines.ERROR_NO_OBJECT;
                }
            }
        }

        public int UsedSpace
        {
            get
            {
                m_Trace.Trace("S7Eprom::Property::UsedSpace");
                if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
                {
                    return m_S7DwEprom.UsedSpace;
                }
                else
                {
                    return S7DWDefines.ERROR_NO_OBJECT;
                }
            }
        }

        public int NrOfBlocks
        {
            get
            {
                m_Trace.Trace("S7Eprom::Property::NrOfBlocks");
                if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
                {
                    return m_S7DwEprom.NrOfBlocks;
                }
                else
                {
                    return S7DWDefines.ERROR_NO_OBJECT;
                }
            }
        }

        /// <summary>
        /// Lazy creation means a single S7Block is shared by all callers, including
        /// ReadDiagnosticData, until Close drops it.
        /// </summary>
        public S7Block Block
        {
            get
            {
                if (m_Block == null)
                {
                    m_Block = new S7Block(this);
                }
                return m_Block;
            }
        }


        #region Ctor

        /// <summary>
        /// Leaves the wrapper without a device or EPROM string. Open then returns ERROR_NO_CONNECT
        /// if the wrapper's Device is still null.
        /// </summary>
        public S7Eprom()
        {
            m_MsgLoopActive = false;
            m_Trace = new S7Trace();
            m_S7DwEprom = new S7DWEprom();
        }

        /// <summary>
        /// Passes both strings to the wrapper, which uses them to set up the target that Open later
        /// connects to.
        /// </summary>
        public S7Eprom(string localDevice, string epromString)
        {
            m_MsgLoopActive = false;
            m_Trace = new S7Trace();
            m_S7DwEprom = new S7DWEprom(localDevice, epromString);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Only the wrapper is disposed. A message handler loaded through ActivateMsgLoop stays
        /// loaded unless DeactivateMsgLoop is called first.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)m_S7DwEprom).Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Builds a DynamicModeManager with the default DynamicMode of 1 and casts requestId to
        /// uint. A negative id wraps, so -1 becomes 4294967295. No result buffer is passed, and
        /// readBytes is a local that the caller never sees.
        /// </summary>
        public int Open(int requestId, ushort confirmId, S7EpromOpenMode openMode)
        {
            DynamicModeManager dynamicMode = new DynamicModeManager();
            dynamicMode.RequestId = (uint)requestId;
			dynamicMode.ConfirmId = confirmId;
            uint readBytes = 0;
            return Open(dynamicMode, openMode, null, ref readBytes);
        }

        /// <summary>
        /// The checks run in a fixed order: an already-open handle gives ERROR_COMMAND_ACTIVE, a
        /// null Device gives ERROR_NO_CONNECT, and only then is the native Open called. Afterwards
        /// the Results flags take priority over the native return value. Only DynamicMode is
        /// forwarded from dynamicMode; RequestId and ConfirmId are not passed to the wrapper here.
        /// </summary>
        public int Open(DynamicModeManager dynamicMode, S7EpromOpenMode openMode, byte[] resultBuffer, ref uint readBytes)
        {
            m_Trace.Trace("==> S7Eprom::Open()");
            // A second Open on an instance whose handle is already set is rejected before any
            // native call is made.
            if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
            {
                return S7DWDefines.ERROR_COMMAND_ACTIVE;
            }
            int result = 0;

            // avoid Object reference not set to an instance of an object exception
            if (m_S7DwEprom.Device == null)
            {
                return S7DWDefines.ERROR_NO_CONNECT;
            }
            // The enum's numeric value is passed unchanged as the mode word.
            ushort oamMode = (ushort)openMode;

            // A null dynamicMode sends mode 0. This differs from the value 1 that the
            // parameterless DynamicModeManager constructor would supply.
            if (dynamicMode == null)
            {
                result = m_S7DwEprom.Open(0, oamMode, resultBuffer, ref readBytes);
            }
            else
            {
                result = m_S7DwEprom.Open(dynamicMode.DynamicMode, oamMode, resultBuffer, ref readBytes);
            }

            // Returning here skips the closing trace line. The ResultBufferTooSmall check below is
            // also not reached.
            if (m_S7DwEprom.Results.CommandAlreadyActive)
            {
                return S7DWDefines.ERROR_COMMAND_ACTIVE;
            }

            // Overrides whatever the native call returned, even a success code. readBytes keeps
            // the value the wrapper set, so the caller can learn the size it needs.
            if (m_S7DwEprom.Results.ResultBufferTooSmall)
            {
                result = S7DWDefines.ERROR_READBUFFER_TOO_SMALL;
            }
            m_Trace.Trace("<== S7Eprom::Open()");
            return result;
        }

        /// <summary>
        /// Reports RET_OK straight away if a handle is already open, without contacting the target.
        /// Otherwise it makes the same Device check and applies the same DynamicMode and
        /// CommandAlreadyActive handling as Open.
        /// </summary>
        public int Ping(DynamicModeManager dynamicMode)
        {
            m_Trace.Trace("S7Eprom::Ping");
            int result = 0;
            if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
            {
                return S7DWDefines.RET_OK;
            }

            // avoid Object reference not set to an instance of an object exception
            if (m_S7DwEprom.Device == null)
            {
                return S7DWDefines.ERROR_NO_CONNECT;
            }

            if (dynamicMode == null)
            {
                result = m_S7DwEprom.Ping(0);
            }
            else
            {
                result = m_S7DwEprom.Ping(dynamicMode.DynamicMode);
            }
            if (m_S7DwEprom.Results.CommandAlreadyActive)
            {
                return S7DWDefines.ERROR_COMMAND_ACTIVE;
            }
            return result;
        }

        /// <summary>
        /// Follows exactly the same sequence as Ping, but calls the wrapper's InfoPing instead.
        /// </summary>
        public int InfoPing(DynamicModeManager dynamicMode)
        {
            m_Trace.Trace("S7Eprom::InfoPing");
            int result = 0;
            if (m_S7DwEprom.Hs7dosIntPtr != IntPtr.Zero)
            {
                return S7DWDefines.RET_OK;
            }

            // avoid Object reference not set to an instance of an object exception
            if (m_S7DwEprom.Device == null)
            {
                return S7DWDefines.ERROR_NO_CONNECT;
            }

            if (dynamicMode == null)
            {
                result = m_S7DwEprom.InfoPing(0);
            }
            else
            {
                result = m_S7DwEprom.InfoPing(dynamicMode.DynamicMode);
            }
            if (m_S7DwEprom.Results.CommandAlreadyActive)
            {
                return S7DWDefines.ERROR_COMMAND_ACTIVE;
            }
            return result;
        }

        /// <summary>
        ///   Read diagnosedata from target and fill use data structure
        /// </summary>
        /// <param name="diagPtr">Structure of type OamMemorycardDiagnostics to be filled</param>
        public int ReadDiagnosticData(IOamMemoryCardDiagnostics diagPtr)
        {
            m_Trace.Trace("S7Eprom::ReadDiagnosticData");
            int result = 0;
            // Rejects a null target before the native call with the fixed code 20754, not with an
            // S7DWDefines constant.
            if (diagPtr == null)
            {
               return 20754; //FMEA_413_table119-WR
            }

            // The internal interface exposes the setters ending in Int, which this method uses to
            // write the results into the caller's object.
            IOamMemoryCardDiagnosticsInternal diagData = diagPtr as IOamMemoryCardDiagnosticsInternal;
            string serialNumber;
            Int64 dataState;
            Int16 dataType;
            string orderNumber;
            string applicationId;
            Int16 hardwareVersion;
            Int64 ramBoundary;
            Int64 checksum;
            Int16 applicationIdAdress;
            Int16 regionCount;
            int numberOfRegions;
            Int16[] regionType;
            Int64[] regionOffset;
            Int64[] regionSize;
            Int64[] regionFreeSpace;
            int[] regionCheckLevel;
            Int16[] regionAffiliation;

            Int64 usedSpace;
            Int64 freeSpace;
            Int64 blockChecksum;
            Int64 plcOsLength;
            Int16 compCount;
            Int16 plcType;
            Int16 plcHardwareVersion;
            Int16 plcSoftwareVersion;
            Int64 hardwareEdition;
            Int16 softwareEdition;
            Int64 lastObjectEdition;
            Int64 currentObjectEdition;
            string plcOrderNumber;
            int numberOfComponents;
            string[] compName;
            Int64[] compSize;
            Int64[] compOffset;
            // One native call fills every output at once. They are copied into the caller's
            // structures only when this call returns 0; on any other code the structures are left
            // untouched.
            result = m_S7DwEprom.ReadDiagnosticData(
                                        out serialNumber, out dataState, out dataType,
                                        out orderNumber, out applicationId, out hardwareVersion,
                                        out ramBoundary, out checksum, out applicationIdAdress,
                                        out regionCount, out numberOfRegions, out regionType, out regionOffset,
                                        out regionSize, out regionFreeSpace, out regionCheckLevel,
                                        out regionAffiliation,
                                        out usedSpace, out freeSpace, out blockChecksum,
                                        out plcOsLength, out compCount,
                                        out plcType, out plcHardwareVersion,
                                        out plcSoftwareVersion, out hardwareEdition, out softwareEdition,
                                        out lastObjectEdition, out currentObjectEdition, out plcOrderNumber,
                                        out numberOfComponents, out compName, out compSize, out compOffset);


            if (result == 0)
            {
                diagData.SerialNumberInt = serialNumber;
                diagData.DataStateInt = dataState;
                diagData.DataTypeInt = dataType;

                // The Information part is filled only if it implements the internal interface.
                // Content is also decided only inside this branch.
                IOamMemoryCardInformationInternal info = diagPtr.Information as IOamMemoryCardInformationInternal;
                if (info != null)
                {
                    info.OrdernumberInt = orderNumber;
                    info.ApplicationIdInt = applicationId;
                    // The comparison is case-sensitive. Any other application id, including an
                    // empty one, marks the card as holding BLOCK content. If info is null,
                    // ContentInt keeps whatever value it had before this call, and the two
                    // branches below test that value.
                    if (String.Compare(info.ApplicationIdInt, "FW_UPDAT") == 0)
                    {
                        diagData.ContentInt = OamEpromContent.PLC;
                    }
                    else
                    {
                        diagData.ContentInt = OamEpromContent.BLOCK;
                    }
                    info.HardwareVersionInt = hardwareVersion;
                    info.RamBoundaryInt = ramBoundary;
                    info.ChecksumInt = checksum;
                    info.ApplicationIdAddressInt = applicationIdAdress;
                    info.RegionCountInt = regionCount;
                    // The loop bound is numberOfRegions, not regionCount. The region arrays are
                    // indexed from 0 up to that count.
                    for (int i = 0; i < numberOfRegions; i++)
                    {
                        info.CreateRegionData(regionType[i], regionOffset[i], regionSize[i],
                                              regionFreeSpace[i], regionCheckLevel[i], regionAffiliation[i]);
                    }
                }

                IOamEpromBlockDataInternal blkData = diagPtr.BlockData as IOamEpromBlockDataInternal;
                // Block statistics are gathered only for block content. For PLC content the block
                // data object is left unchanged.
                if (diagData.ContentInt == OamEpromContent.BLOCK && blkData != null)
                {
                    UInt32 blockCount = 0;
                    UInt32 systemCount = 0;
                    // The buffer is passed by ref, so DirAllBlocksEprom may replace the 1024-byte
                    // array. GetBlockInfo then reads whichever array it ends up holding.
                    byte[] buf = new byte[1024];
                    int retn = 0;
                    UInt32 readedBytes = 0, numberOfBlocks = 0;
                    OamBlockType type;
                    int blockNumber;
                    OamBlockBitmaps attribute;
                    OamBlockLanguage language;

                    // Reaching Block here creates the shared S7Block if none exists yet.
                    retn = Block.DirAllBlocksEprom(ref buf, ref readedBytes, ref numberOfBlocks);
                    if (retn == S7DWDefines.RET_OK)
                    {
                        m_Trace.Trace("S7Eprom::ReadDiagnosticData DirAllBlocks <readedBytes>=" + readedBytes + " <numberOfBlocks>=" + numberOfBlocks);
                        for (UInt32 blkIndex = 0; blkIndex < numberOfBlocks; blkIndex++)
                        {
                            // These locals are reset on every pass, so a failed GetBlockInfo does
                            // not count the previous block's type again.
                            type = default(OamBlockType);
                            blockNumber = -1;
                            attribute = default(OamBlockBitmaps);
                            language = OamBlockLanguage.unknown;
                            retn = S7Block.GetBlockInfo(buf, blkIndex, ref type, ref blockNumber, ref attribute, ref language);

                            if (retn == S7DWDefines.RET_OK)
                                m_Trace.Trace("S7Eprom::ReadDiagnosticData blkIndex="+ blkIndex + " type="+ type + " number="+ blockNumber);
                            else
                                m_Trace.Trace("S7Eprom::ReadDiagnosticData blkIndex=" + blkIndex + " GetBlockInfo failed result=" + retn);
                            // User program blocks and system blocks are counted separately, and
                            // other types are ignored. For example, a directory holding OB1, DB10,
                            // FC5 and SFC20 gives blockCount 3 and systemCount 1.
                            switch (type)
                            {
                                case OamBlockType.OB:
                                case OamBlockType.DB:
                                case OamBlockType.FC:
                                case OamBlockType.FB:
                                    blockCount++;
                                    break;
                                case OamBlockType.SDB:
                                case OamBlockType.SFC:
                                case OamBlockType.SFB:
                                    systemCount++;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        m_Trace.Trace("S7Eprom::ReadDiagnosticData DirAllBlocks failed res=" + retn);
                    }

                    // These assignments also run when DirAllBlocksEprom fails; both counts are
                    // then stored as 0. The space and checksum values come from the native
                    // diagnostic call, not from the directory.
                    blkData.BlockCountProgramInt = blockCount;
                    blkData.BlockCountSystemInt = systemCount;
                    blkData.UsedSpaceInt = usedSpace;
                    blkData.FreeSpaceInt = freeSpace;
                    blkData.ChecksumInt = blockChecksum;
                }

                IOamEpromPlcOsDataInternal plcOs = diagPtr.PlcOsData as IOamEpromPlcOsDataInternal;
                // PLC operating-system data is written only when Content was set to PLC above,
                // that is, when the application id matched.
                if (diagData.ContentInt == OamEpromContent.PLC && plcOs != null)
                {
                    plcOs.PlcOsLengthInt = plcOsLength;
                    plcOs.CompCountInt = compCount;
                    plcOs.PlcTypeInt = plcType;
                    plcOs.HardwareVersionInt = plcHardwareVersion;
                    plcOs.SoftwareVersionInt = plcSoftwareVersion;
                    plcOs.HardwareEditionInt = hardwareEdition;
                    plcOs.SoftwareEditionInt = softwareEdition;
                    plcOs.LastObjectEditionInt = lastObjectEdition;
                    plcOs.CurrentObjectEditionInt = currentObjectEdition;
                    plcOs.OrdernumberInt = plcOrderNumber;

                    // numberOfComponents bounds the indexes into the three component arrays.
                    // compCount is stored separately, as reported.
                    for (int i = 0; i < numberOfComponents; i++)
                    {
                        plcOs.CreateComponent(compName[i], compSize[i], compOffset[i]);
                    }
                }
            }
            // This is the native diagnostic call's result, even when the directory read or
            // GetBlockInfo failed.
            return result;
        }

        /// <summary>
        ///   Check is PG/PC has intelligent Prommer
        /// </summary>
        /// <returns>Integer with return code</returns>
        public static int IsPgWithIntPrommer()
        {
            // Do not call m_S7DwEprom as creating it might require a valid port...
            return S7DWEprom.IsPgWithIntPrommer();
        }

        /// <summary>
        ///   Retrieve hardware and firmware equipment data
        /// </summary>
        /// <param name="epromBuffer">Buffer to store the data</param>
        /// <returns>Integer with return code</returns>
        public int GetHardwareData(ref byte[] epromBuffer)
        {
            // GetHardwareData, GetBesyInfo and CheckEprom need only an open handle and then return
            // the wrapper's result unchanged. The buffer overloads pass the array by ref, so the
            // wrapper may replace it.
            m_Trace.Trace("S7Eprom::GetHardwareData");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            return m_S7DwEprom.GetHardwareData(ref epromBuffer);
        }

        /// <summary>
        ///   Retrieve BESY information
        /// </summary>
        /// <param name="epromBuffer">Buffer to store the data</param>
        /// <returns>Integer with return code</returns>
        public int GetBesyInfo(ref byte[] epromBuffer)
        {
            m_Trace.Trace("S7Eprom::GetBesyInfo");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            return m_S7DwEprom.GetBesyInfo(ref epromBuffer);
        }

        /// <summary>
        ///   case 0x48 Main bit and trailer bit of the EPROM check, check of Eprom
        /// </summary>
        /// <returns>Integer with return code</returns>
        public int CheckEprom()
        {
            m_Trace.Trace("S7Eprom::CheckEprom");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {   //FMEA_24_NoteS7WrapperDLL
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            return m_S7DwEprom.CheckEprom();
        }

        /// <summary>
        ///   Case 0x106/0x108, check trailer bit
        /// </summary>
        /// <param name="applicationBuffer">Buffer to store application string</param>
        /// <param name="checksum">Checksum value</param>
        /// <param name="border">Check border value</param>
        /// <param name="propertyFlag">Check with checksum or not</param>
        /// <returns>Integer with return code</returns>
        public int CheckBit(ref byte[] applicationBuffer, ref uint checksum, ref uint border, uint propertyFlag)
        {           
            // propertyFlag values 0 and 1 are refused before the native call. Any value of 2 or
            // more reaches the wrapper.
            m_Trace.Trace("S7Eprom::CheckBit");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT; //FMEA_24_NoteS7WrapperDLL  
            }
            if (propertyFlag < 2)
            { 
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL  
            }
            // The InvalidParameters flag gives ERROR_PARAMETER; otherwise the native return
            // value is returned.
            int result = m_S7DwEprom.CheckBit(ref applicationBuffer, ref checksum, ref border, propertyFlag);
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL  
            }
            return result;
        }

        /// <summary>
        /// Uses the same handle, flag and InvalidParameters rules as the byte-array overload, but
        /// the application data comes back as a string.
        /// </summary>
        public int CheckBit(ref string applicationString, ref uint checksum, ref uint border, uint propertyFlag)
        {         
            m_Trace.Trace("S7Eprom::CheckBit");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT; //FMEA_24_NoteS7WrapperDLL  
            }
            if (propertyFlag < 2)
            {
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL  
            }
            int result = m_S7DwEprom.CheckBit(ref applicationString, ref checksum, ref border, propertyFlag);
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL 
            }
            return result;
        }

        /// <summary>
        /// Adds a null or empty buffer check to the flag check. It does not consult
        /// InvalidParameters afterwards, so the wrapper's return value always passes through.
        /// </summary>
        public int CheckBit(byte[] buffer, uint propertyFlag)
        {
            m_Trace.Trace("S7Eprom::CheckBit");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT; //FMEA_24_NoteS7WrapperDLL  
            }
            if (buffer == null || buffer.Length == 0 || propertyFlag < 2)
            {
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL  
            }
            return m_S7DwEprom.CheckBit(buffer, propertyFlag);
        }

        /// <summary>
        /// No handle check is made. The wrapper's boolean result maps true to RET_OK and false to
        /// ERROR_PARAMETER, so every failure shows up as a parameter error.
        /// </summary>
        public int SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7Eprom::SetDbInfoBlock");

            if (m_S7DwEprom.SetDbInfoBlock(infoBlockBuffer))
                return S7DWDefines.RET_OK;
            else
                return S7DWDefines.ERROR_PARAMETER;
        }

        /// <summary>
        /// Uses the same true/false mapping as SetDbInfoBlock. The buffer is passed by ref, so the
        /// wrapper may replace the array.
        /// </summary>
        public int GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7Eprom::GetDbInfoBlock");

            if (m_S7DwEprom.GetDbInfoBlock(ref infoBlockBuffer))
                return S7DWDefines.RET_OK;
            else
                return S7DWDefines.ERROR_PARAMETER;
        }
      

        /// <summary>
        ///   Case 0x500 Restart from EPROM/MC card
        /// </summary>
        /// <returns>Integer with return code</returns>
        public int Boot()
        {
            // Calls the wrapper without checking the handle, so a missing connection has to be
            // reported by the wrapper's own return code.
            m_Trace.Trace("S7Eprom::Boot");
            return m_S7DwEprom.Boot();
        }

        /// <summary>
        ///   Read bytes from MC
        /// </summary>
        /// <param name="targetAddress">Address to read from</param>
        /// <param name="amount">Amount of bytes to read</param>
        /// <param name="epromBuffer">Buffer to store</param>
        /// <returns>Integer with return code</returns>
        public int ReadMemoryCardBytes(UInt32 targetAddress, UInt32 amount, ref byte[] epromBuffer, UInt32 flags)
        {
            // amount is unsigned, so this check rejects only 0. The buffer is not checked against
            // amount here, and null is passed through by ref.
            m_Trace.Trace("S7Eprom::ReadMemoryCardBytes");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            else
            {
                if (amount <= 0)
                {
                    return S7DWDefines.ERROR_PARAMETER;
                }

                return m_S7DwEprom.ReadMemoryCardBytes(targetAddress, amount, ref epromBuffer, flags);
            }
        }

        /// <summary>
        ///   Write bytes from MC
        /// </summary>
        /// <param name="targetAddress">Address to write</param>
        /// <param name="amount">Amount of bytes to write</param>
        /// <param name="epromBuffer">Buffer to store</param>
        /// <returns>Integer with return code</returns>
        public int WriteMemoryCardBytes(UInt32 targetAddress, UInt32 amount, byte[] epromBuffer, UInt32 flags)
        {
            // Rejects a zero amount and a null or empty buffer. It does not check that amount fits
            // within epromBuffer.Length.
            m_Trace.Trace("S7Eprom::WriteMemoryCardBytes");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            else
            {
                if (amount <= 0)
                {
                    return S7DWDefines.ERROR_PARAMETER;
                }
                
                if (epromBuffer == null || epromBuffer.Length == 0)
                {
                    return S7DWDefines.ERROR_PARAMETER;
                }

                return m_S7DwEprom.WriteMemoryCardBytes(targetAddress, amount, epromBuffer, flags);
            }
        }

        /// <summary>
        ///   Read bytes from MC
        /// </summary>
        /// <param name="targetAddress">Address to read from</param>
        /// <param name="amount">Amount of bytes to read</param>
        /// <param name="epromBuffer">Buffer to store</param>
        /// <returns>Integer with return code</returns>
        public int ReadImage(UInt32 targetAddress, UInt32 amount, ref byte[] epromBuffer, UInt32 flags)
        {
            // Unlike ReadMemoryCardBytes, this method does no amount or buffer check of its own.
            // Bad arguments are detected only through the wrapper's InvalidParameters flag.
            m_Trace.Trace("S7Eprom::ReadImage");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;    
            }

            int result = 0;
            result = m_S7DwEprom.ReadImage(targetAddress, amount, ref epromBuffer, flags);
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER;
            }
            return result;
        }

        /// <summary>
        ///   Write bytes from MC
        /// </summary>
        /// <param name="targetAddress">Address to write</param>
        /// <param name="amount">Amount of bytes to write</param>
        /// <param name="epromBuffer">Buffer to store</param>
        /// <returns>Integer with return code</returns>
        public int WriteImage(UInt32 targetAddress, UInt32 amount, byte[] epromBuffer, UInt32 flags)
        {
            // Like ReadImage, argument errors are detected only after the call, through
            // InvalidParameters.
            m_Trace.Trace("S7Eprom::WriteImage");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }

            int result = 0;
            result = m_S7DwEprom.WriteImage(targetAddress, amount, epromBuffer, flags);
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER;
            }
            return result;
        }

        /// <summary>
        /// Applies the same flag rule as CheckBit: values below 2 are refused. After the call,
        /// InvalidParameters turns the result into ERROR_PARAMETER.
        /// </summary>
        public int KBmemory(ref string applicationString, ref uint checksum, uint propertyFlag)
        {
            m_Trace.Trace("S7Eprom::KBmemory");
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT; //FMEA_20_NoteS7WrapperDLL  
            }
            if (propertyFlag < 2)
            {
                  return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL  
            }

            int result = 0;
            result = m_S7DwEprom.KBmemory(ref applicationString, ref checksum, propertyFlag);
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER; //FMEA_6_NoteS7WrapperDLL 
            }
            return result;
        }
        /// <summary>
        ///   Case 0x604 Update BESY update file
        /// </summary>
        /// <param name="dynamicMode">Parameters for asynchronous mechanism; handovered in this newly introduced structure</param>
        /// <param name="besyFileName">Name of the BESY update file </param>
        /// <param name="appKenn">App1, or App2, or FWUpdate</param>
        /// <param name="storageFormat">Destination memory media: EPROM or RAM</param>
        /// <param name="componentFormat">Component stored as disk file, RAM block, EPROM file</param>
        /// <returns>Integer with return code</returns>
        public int BesyUpdate(DynamicModeManager dynamicMode, string besyFileName, String appKenn, OamPlcOsRepresentation storageFormat, OamPlcOsStorageFormat componentFormat)
        {
            m_Trace.Trace("S7Eprom::BesyUpdate");

            // Only besyFileName is checked for null here. appKenn is passed on as given.
            if (m_S7DwEprom.Hs7dosIntPtr == IntPtr.Zero)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }

            if (besyFileName == null)
            {
                return S7DWDefines.ERROR_PARAMETER;
            }

            int result = 0;
            // The message-loop window handle is read at the time of the call. It is passed
            // together with the dynamic parameters, and here RequestId and ConfirmId are forwarded
            // too.
            IntPtr hwnd = S7MessageLoopManager.HWnd;
            int ldStorageFormat = (int)storageFormat;
            int ldComponentFormat = (int)componentFormat;

            // With no dynamicMode, the mode, request id and confirm id are all sent as 0.
            if (dynamicMode == null)
            {
                result = m_S7DwEprom.BesyUpdate(hwnd, 0, 0, 0,
                    besyFileName, appKenn, ldStorageFormat, ldComponentFormat);
            }
            else
            {
                result = m_S7DwEprom.BesyUpdate(hwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId,
                    besyFileName, appKenn, ldStorageFormat, ldComponentFormat);
            }
            if (m_S7DwEprom.Results.InvalidParameters)
            {
                return S7DWDefines.ERROR_PARAMETER;
            }
            return result;
        }

        /// <summary>
        /// Load the message handler, if it was not already done
        /// </summary>
        public void ActivateMsgLoop()
        {
            // The flag makes repeated calls on one instance load the handler only once. A
            // different S7Eprom instance keeps its own flag and loads the handler again.
            m_Trace.Trace("S7Eprom::ActivateMsgLoop");
            if (m_MsgLoopActive == false)
            {
                S7MessageLoopManager.LoadMessageHandler();
                m_MsgLoopActive = true;
            }
        }
        /*
         * Unload the dscom message handler, if here the user has loaded it
         */
        public int DeactivateMsgLoop()
        {
            m_Trace.Trace("S7Eprom::DeactivateMsgLoop");
            // Unloads only what this instance loaded, so calling it without ActivateMsgLoop does
            // nothing. The result is always 0.
            if (m_MsgLoopActive == true)
            {
                S7MessageLoopManager.UnloadMessageHandler();
                m_MsgLoopActive = false;
            }
            return 0;
        }

        /// <summary>
        ///   Close communication
        /// </summary>
        /// <returns>Integer with return code</returns>
        public int Close(DynamicModeManager dynamicMode)
        {
            // No handle check is made before the native call. With a null dynamicMode, the mode,
            // request id and confirm id are all sent as 0, together with the message-loop window
            // handle.
            m_Trace.Trace("S7Eprom::Close");

            int result = 0;
            IntPtr hwnd = S7MessageLoopManager.HWnd;

            if (dynamicMode == null)
            {
                result = m_S7DwEprom.Close(hwnd, 0, 0, 0);
            }
            else
            {
                result = m_S7DwEprom.Close(hwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId);
            }
            // When the connection was never established, m_Block is kept. Only a Close that gets
            // past this check drops the cached S7Block.
            if (m_S7DwEprom.Results.ConnectionNotEstablished)
            {
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            m_Block = null;
            return result;
        }

    }
}
