// Stand-in for the driver wrapper assembly: connection services (password, legitimation,
// domains, user program, PI service, message registration, endpoint map, counters).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWConn
    {
        public const byte PI_START = 0x28;
        public const byte PI_STOP = 0x29;

        private string m_GivenPassword;
        private bool m_WatchDog;
        private readonly Dictionary<IntPtr, S7DWUserProgram> m_Programs = new Dictionary<IntPtr, S7DWUserProgram>();
        private readonly Dictionary<IntPtr, Queue<S7DWPnioEndpoint>> m_Walks = new Dictionary<IntPtr, Queue<S7DWPnioEndpoint>>();

        /// <summary>
        /// A user program being loaded: the announced block count, and the blocks so far.
        /// </summary>
        private class S7DWUserProgram
        {
            public long Count;
            public readonly List<byte[]> Blocks = new List<byte[]>();
        }

        private int NoConnectionError()
        {
            m_Results.NoConnection = true;
            return 20480;
        }

        private int InvalidParameter()
        {
            m_Results.InvalidParameters = true;
            return 20754;
        }

        private static IntPtr NewHandle()
        {
            lock (S7DWPlant.Sync)
            {
                return (IntPtr) S7DWPlant.Data.NextHandle++;
            }
        }

        /// <summary>
        /// True when the station has no password or this connection gave the right one.
        /// </summary>
        private bool PasswordAccepted(S7DWStation station)
        {
            return station.Password == null || station.Password == m_GivenPassword;
        }

        public void AddBytes(int value)
        {
            m_Trace.Trace("S7DWConn::AddBytes()", value);
            TransferedBytes += value;
        }

        public void SetTransferedBytesNull()
        {
            m_Trace.Trace("S7DWConn::SetTransferedBytesNull()");
            TransferedBytes = 0;
        }

        public int TransferedBytes { get; set; }

        /// <summary>
        /// Starts a walk over the PNIO endpoints of the station at the IP address; deviceType
        /// keeps device-type endpoints only.
        /// </summary>
        public int DirEndpointMap_first(ref IntPtr walkHandle, int targetType, bool deviceType, byte[] ipAddress)
        {
            m_Trace.Trace("S7DWConn::DirEndpointMap_first()");
            m_Results.Clear();
            if (ipAddress == null || ipAddress.Length != 4)
            {
                m_Results.InvalidAddress = true;
                return 20755;
            }
            S7DWStation station = S7DWPlant.FindStation(new InternalIpAddress(ipAddress));
            if (station == null)
            {
                return 276;
            }
            Queue<S7DWPnioEndpoint> walk = new Queue<S7DWPnioEndpoint>();
            lock (S7DWPlant.Sync)
            {
                foreach (S7DWPnioEndpoint endpoint in station.PnioEndpoints)
                {
                    if (!deviceType || endpoint.DeviceType)
                    {
                        walk.Enqueue(endpoint);
                    }
                }
            }
            if (walk.Count == 0)
            {
                return 276;
            }
            walkHandle = NewHandle();
            m_Walks[walkHandle] = walk;
            return 0;
        }

        /// <summary>
        /// Hands out the next endpoint of the walk; walkEnd is set with the last one.
        /// </summary>
        public int DirEndpointMap_next(IntPtr walkHandle, ref int deviceId, ref int manuId, ref int localIndex, ref string ipAddressFound, ref bool walkEnd)
        {
            m_Trace.Trace("S7DWConn::DirEndpointMap_next()");
            m_Results.Clear();
            Queue<S7DWPnioEndpoint> walk;
            if (!m_Walks.TryGetValue(walkHandle, out walk))
            {
                return InvalidParameter();
            }
            if (walk.Count == 0)
            {
                return 276;
            }
            S7DWPnioEndpoint endpoint = walk.Dequeue();
            deviceId = endpoint.DeviceId;
            manuId = endpoint.ManufactureId;
            localIndex = endpoint.LocalIndex;
            ipAddressFound = endpoint.IpAddress;
            walkEnd = walk.Count == 0;
            return 0;
        }

        public int DirEndpointMap_end(IntPtr walkHandle)
        {
            m_Trace.Trace("S7DWConn::DirEndpointMap_end()");
            m_Results.Clear();
            return m_Walks.Remove(walkHandle) ? 0 : InvalidParameter();
        }

        /// <summary>
        /// Keeps the bytes on the station under the domain name.
        /// </summary>
        public int DownloadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, byte[] domainBuffer, byte[] detailBuffer, long flags)
        {
            m_Trace.Trace("S7DWConn::DownloadDomain()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (string.IsNullOrEmpty(domainName) || domainBuffer == null)
            {
                return InvalidParameter();
            }
            lock (S7DWPlant.Sync)
            {
                m_Station.Domains[domainName] = (byte[]) domainBuffer.Clone();
            }
            return 0;
        }

        private int FindDomain(string domainName, out byte[] domain)
        {
            domain = null;
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (string.IsNullOrEmpty(domainName))
            {
                return InvalidParameter();
            }
            lock (S7DWPlant.Sync)
            {
                return m_Station.Domains.TryGetValue(domainName, out domain) ? 0 : 276;
            }
        }

        /// <summary>
        /// Writes the domain into the file (at most maxFileLength bytes).
        /// </summary>
        public int UploadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, string fileName, int maxFileLength, long flags, ref long readBytes)
        {
            m_Trace.Trace("S7DWConn::UploadDomain()");
            m_Results.Clear();
            byte[] domain;
            int ret = FindDomain(domainName, out domain);
            if (ret != 0)
            {
                return ret;
            }
            if (domain.Length > maxFileLength)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            File.WriteAllBytes(fileName, domain);
            readBytes = domain.Length;
            return 0;
        }

        public int UploadDomain(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string domainName, byte[] domainBuffer, long flags, ref long readBytes)
        {
            m_Trace.Trace("S7DWConn::UploadDomain()");
            m_Results.Clear();
            byte[] domain;
            int ret = FindDomain(domainName, out domain);
            if (ret != 0)
            {
                return ret;
            }
            if (domainBuffer == null || domainBuffer.Length < domain.Length)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            Array.Copy(domain, domainBuffer, domain.Length);
            readBytes = domain.Length;
            return 0;
        }

        public bool SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7DWConn::SetDbInfoBlock()");
            m_Results.Clear();
            if (m_Station == null)
            {
                NoConnectionError();
                return false;
            }
            if (infoBlockBuffer == null || infoBlockBuffer.Length == 0)
            {
                InvalidParameter();
                return false;
            }
            m_Station.DbInfoBlock = (byte[]) infoBlockBuffer.Clone();
            return true;
        }

        public bool GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7DWConn::GetDbInfoBlock()");
            m_Results.Clear();
            if (m_Station == null)
            {
                NoConnectionError();
                return false;
            }
            byte[] kept = m_Station.DbInfoBlock;
            if (kept == null)
            {
                m_Results.ItemNotAvailable = true;
                return false;
            }
            infoBlockBuffer = (byte[]) kept.Clone();
            return true;
        }

        public bool HasResources()
        {
            m_Trace.Trace("S7DWConn::HasResources()");
            return m_Station != null && m_Station.HasResources;
        }

        public int LoadUserProgrammInit(long programmLength, long blockNumber, ref IntPtr programmHandle)
        {
            m_Trace.Trace("S7DWConn::LoadUserProgrammInit()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (programmLength <= 0 || blockNumber <= 0)
            {
                return InvalidParameter();
            }
            programmHandle = NewHandle();
            m_Programs[programmHandle] = new S7DWUserProgram { Count = blockNumber };
            return 0;
        }

        /// <summary>
        /// Adds one loadable block (MC7 header first) to the program being loaded.
        /// </summary>
        public int LoadUserProgrammBlock(ref byte[] loadableBinary, long flags, IntPtr programmHandle)
        {
            m_Trace.Trace("S7DWConn::LoadUserProgrammBlock()");
            m_Results.Clear();
            S7DWUserProgram program;
            if (!m_Programs.TryGetValue(programmHandle, out program) || program.Blocks.Count >= program.Count)
            {
                return InvalidParameter();
            }
            byte[] b = loadableBinary;
            if (b == null || b.Length < S7DWStoredBlock.HEADER_LENGTH || b[0] != 0x70 || b[1] != 0x70)
            {
                return InvalidParameter();
            }
            if (b[5] < 8 || b[5] > 15 || b[5] == 9)
            {
                return 20503;
            }
            program.Blocks.Add((byte[]) b.Clone());
            return 0;
        }

        /// <summary>
        /// Puts every block of a complete program onto the station as online blocks.
        /// </summary>
        public int LoadUserProgrammEnd(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, long flags, IntPtr programmHandle)
        {
            m_Trace.Trace("S7DWConn::LoadUserProgrammEnd()");
            m_Results.Clear();
            S7DWUserProgram program;
            if (!m_Programs.TryGetValue(programmHandle, out program))
            {
                return InvalidParameter();
            }
            m_Programs.Remove(programmHandle);
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (program.Blocks.Count != program.Count)
            {
                return InvalidParameter();
            }
            foreach (byte[] b in program.Blocks)
            {
                m_Station.Blocks.Put(new S7DWStoredBlock { Type = b[5], Number = (b[6] << 8) | b[7], Binary = b, Bitmap = S7DWStoredBlock.BITMAP_ONLINE });
            }
            return 0;
        }

        /// <summary>
        /// Runs a program-invocation service on the station. "P_PROGRAM": service id PI_START
        /// puts the station in RUN, PI_STOP in STOP; result: the new state. "_INSE" links in,
        /// "_DELE" deletes the blocks listed in requestBuffer (3 bytes each: type code, number
        /// u16 big-endian); result: the block count. Other names fail.
        /// </summary>
        public int PiService(IntPtr hWnd, ushort dynMode, uint requestId, byte serviceId, string piName, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWConn::PiService()");
            m_Results.Clear();
            S7DWStation station = m_Station;
            if (station == null)
            {
                return NoConnectionError();
            }
            byte result;
            if (piName == "P_PROGRAM" && (serviceId == PI_START || serviceId == PI_STOP))
            {
                station.OperatingState = serviceId == PI_START ? S7DWStation.STATE_RUN : S7DWStation.STATE_STOP;
                result = station.OperatingState;
            }
            else if (piName == "_INSE" || piName == "_DELE")
            {
                if (requestBuffer == null || requestBuffer.Length == 0 || requestBuffer.Length % 3 != 0)
                {
                    return InvalidParameter();
                }
                for (int i = 0; i < requestBuffer.Length; i += 3)
                {
                    int type = requestBuffer[i];
                    int number = (requestBuffer[i + 1] << 8) | requestBuffer[i + 2];
                    S7DWStoredBlock block = station.Blocks.Get(type, number);
                    if (block == null)
                    {
                        return 276;
                    }
                    if (piName == "_DELE")
                    {
                        station.Blocks.Remove(type, number);
                    }
                    else
                    {
                        block.Bitmap |= S7DWStoredBlock.BITMAP_ONLINE;
                    }
                }
                result = (byte) (requestBuffer.Length / 3);
            }
            else
            {
                return InvalidParameter();
            }
            if (resultBuffer == null || resultBuffer.Length == 0)
            {
                resultBuffer = new byte[1];
            }
            resultBuffer[0] = result;
            return 0;
        }

        /// <summary>
        /// Gives the password to the station: the right one legitimates the connection.
        /// </summary>
        public int SetPassword(IntPtr hWnd, string password, uint flag)
        {
            m_Trace.Trace("S7DWConn::SetPassword()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (m_Station.Password != null && m_Station.Password != password)
            {
                IsLegitimated = false;
                m_Results.WrongPassword = true;
                return 20504;
            }
            m_GivenPassword = password;
            IsLegitimated = true;
            return 0;
        }

        public void ResetLegitimationState()
        {
            m_Trace.Trace("S7DWConn::ResetLegitimationState()");
            IsLegitimated = false;
        }

        public int SetTargetPassword(string password, bool defaultPassword)
        {
            m_Trace.Trace("S7DWConn::SetTargetPassword()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (string.IsNullOrEmpty(password))
            {
                return InvalidParameter();
            }
            if (defaultPassword)
            {
                m_Station.DefaultTargetPassword = password;
            }
            else
            {
                m_Station.TargetPassword = password;
            }
            return 0;
        }

        /// <summary>
        /// Copies the kept target password (ASCII) into the buffer.
        /// </summary>
        public int GetTargetPassword(byte[] passwordBuffer, bool defaultPassword)
        {
            m_Trace.Trace("S7DWConn::GetTargetPassword()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            string kept = defaultPassword ? m_Station.DefaultTargetPassword : m_Station.TargetPassword;
            if (kept == null)
            {
                return 276;
            }
            byte[] bytes = Encoding.ASCII.GetBytes(kept);
            if (passwordBuffer == null || passwordBuffer.Length < bytes.Length)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            Array.Clear(passwordBuffer, 0, passwordBuffer.Length);
            Array.Copy(bytes, passwordBuffer, bytes.Length);
            return 0;
        }

        /// <summary>
        /// Clears the kept target password when the given password matches it.
        /// </summary>
        public int ClearTargetPassword(string password, uint flag, bool clearDefault)
        {
            m_Trace.Trace("S7DWConn::ClearTargetPassword()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            string kept = clearDefault ? m_Station.DefaultTargetPassword : m_Station.TargetPassword;
            if (kept == null || kept != password)
            {
                m_Results.WrongPassword = true;
                return 20504;
            }
            if (clearDefault)
            {
                m_Station.DefaultTargetPassword = null;
            }
            else
            {
                m_Station.TargetPassword = null;
            }
            return 0;
        }

        /// <summary>
        /// Registers a user for messages on the station (dynamic mode 3 or 4).
        /// </summary>
        public int RegisterMsgMode(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string userName, int flags)
        {
            m_Trace.Trace("S7DWConn::RegisterMsgMode()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            if (string.IsNullOrEmpty(userName) || dynMode < 3 || dynMode > 4)
            {
                return InvalidParameter();
            }
            lock (S7DWPlant.Sync)
            {
                m_Station.MessageUsers[userName] = dynMode;
            }
            return 0;
        }

        public int UnregisterMsgMode(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string userName)
        {
            m_Trace.Trace("S7DWConn::UnregisterMsgMode()");
            m_Results.Clear();
            if (m_Station == null)
            {
                return NoConnectionError();
            }
            lock (S7DWPlant.Sync)
            {
                if (dynMode < 3 || dynMode > 4 || userName == null || !m_Station.MessageUsers.Remove(userName))
                {
                    return InvalidParameter();
                }
            }
            return 0;
        }

        public void SetAddress_Pnio(int pnioApi, int targetType, int deviceId, int manufactureId, int localIndex)
        {
            m_Trace.Trace("S7DWConn::SetAddress_Pnio()");
        }

        /// <summary>
        /// The station's watchdog while connected; kept here while not.
        /// </summary>
        public bool WatchDog
        {
            get { return m_Station != null ? m_Station.WatchDog : m_WatchDog; }
            set
            {
                m_WatchDog = value;
                if (m_Station != null)
                {
                    m_Station.WatchDog = value;
                }
            }
        }

        public int DptAdditionalDetail { get { return m_Station == null ? 0 : m_Station.DptAdditionalDetail; } }
        public int DptErrorCode1 { get { return m_Station == null ? 0 : m_Station.DptErrorCode1; } }
        public int DptErrorDecode { get { return m_Station == null ? 0 : m_Station.DptErrorDecode; } }
        public int DptFeaturesSupported { get { return m_Station == null ? 0 : m_Station.DptFeaturesSupported; } }
        public int DptInstanceAndReasonCode { get { return m_Station == null ? 0 : m_Station.DptInstanceAndReasonCode; } }
        public int DptPollTimeOut { get { return m_Station == null ? 0 : m_Station.DptPollTimeOut; } }
        public int DptProfileFeatures { get { return m_Station == null ? 0 : m_Station.DptProfileFeatures; } }
        public int DptProfileIdentNumber { get { return m_Station == null ? 0 : m_Station.DptProfileIdentNumber; } }
        public int DptStationType { get { return m_Station == null ? 0 : m_Station.DptStationType; } }
    }
}
