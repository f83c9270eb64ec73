// Stand-in for the driver wrapper assembly: connection services (password, legitimation,
// domains, user program, PI service, message registration, endpoint map, counters).
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWConn
    {
        public void AddBytes(int value)
        {
        }
        public int DirEndpointMap_first(ref IntPtr walkHandle, int targetType, bool deviceType, byte[] ipAddress)
        {
            return default;
        }
        public int DirEndpointMap_next(IntPtr walkHandle, ref int deviceId, ref int manuId, ref int localIndex, ref string ipAddressFound, ref bool walkEnd)
        {
            return default;
        }
        public int DirEndpointMap_end(IntPtr walkHandle)
        {
            return default;
        }
        public int DownloadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, byte[] domainBuffer, byte[] detailBuffer, long flags)
        {
            return default;
        }
        public bool GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            return default;
        }
        public bool SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            return default;
        }
        public bool HasResources()
        {
            return default;
        }
        public int LoadUserProgrammInit(long programmLength, long blockNumber, ref IntPtr programmHandle)
        {
            return default;
        }
        public int LoadUserProgrammBlock(ref byte[] loadableBinary, long flags, IntPtr programmHandle)
        {
            return default;
        }
        public int LoadUserProgrammEnd(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, long flags, IntPtr programmHandle)
        {
            return default;
        }
        public int PiService(IntPtr hWnd, ushort dynMode, uint requestId, byte serviceId, string piName, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            return default;
        }
        public void ResetLegitimationState()
        {
        }
        public int RegisterMsgMode(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string userName, int flags)
        {
            return default;
        }
        public int UnregisterMsgMode(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string userName)
        {
            return default;
        }
        public void SetAddress_Pnio(int pnioApi, int targetType, int deviceId, int manufactureId, int localIndex)
        {
        }
        public int SetPassword(IntPtr hWnd, string password, uint flag)
        {
            return default;
        }
        public int SetTargetPassword(string password, bool defaultPassword)
        {
            return default;
        }
        public int GetTargetPassword(byte[] passwordBuffer, bool defaultPassword)
        {
            return default;
        }
        public int ClearTargetPassword(string password, uint flag, bool clearDefault)
        {
            return default;
        }
        public void SetTransferedBytesNull()
        {
        }
        public int UploadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, string fileName, int maxFileLength, long flags, ref long readBytes)
        {
            return default;
        }
        public int UploadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, byte[] domainBuffer, long flags, ref long readBytes)
        {
            return default;
        }
        public bool WatchDog { get; set; }
        public int DptAdditionalDetail { get; set; }
        public int DptErrorCode1 { get; set; }
        public int DptErrorDecode { get; set; }
        public int DptFeaturesSupported { get; set; }
        public int DptInstanceAndReasonCode { get; set; }
        public int DptPollTimeOut { get; set; }
        public int DptProfileFeatures { get; set; }
        public int DptProfileIdentNumber { get; set; }
        public int DptStationType { get; set; }
        public int TransferedBytes { get; set; }
    }
}
