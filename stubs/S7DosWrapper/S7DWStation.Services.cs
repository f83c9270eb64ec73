// Stand-in for the devices behind the driver wrapper: the station state the connection services
// use (target passwords, domains, registered message users, DB info block, PNIO endpoints,
// resources, watchdog and DP values) and the plant setup call for PNIO endpoints.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWStation
    {
        /// <summary>
        /// Target passwords kept by SetTargetPassword; null when none is kept.
        /// </summary>
        public string TargetPassword { get; set; }
        public string DefaultTargetPassword { get; set; }

        /// <summary>
        /// Domains downloaded to the station, by domain name.
        /// </summary>
        public Dictionary<string, byte[]> Domains { get; } = new Dictionary<string, byte[]>();

        /// <summary>
        /// Users registered for messages, by user name (value: the dynamic mode they registered with).
        /// </summary>
        public Dictionary<string, ushort> MessageUsers { get; } = new Dictionary<string, ushort>();

        public byte[] DbInfoBlock { get; set; }
        public List<S7DWPnioEndpoint> PnioEndpoints { get; } = new List<S7DWPnioEndpoint>();
        public bool HasResources { get; set; } = true;
        public bool WatchDog { get; set; }

        /// <summary>
        /// DP values the station reports (besides DptErrorCode2 and DptSubnet).
        /// </summary>
        public int DptAdditionalDetail { get; set; }
        public int DptErrorCode1 { get; set; }
        public int DptErrorDecode { get; set; }
        public int DptFeaturesSupported { get; set; }
        public int DptInstanceAndReasonCode { get; set; }
        public int DptPollTimeOut { get; set; }
        public int DptProfileFeatures { get; set; }
        public int DptProfileIdentNumber { get; set; }
        public int DptStationType { get; set; }
    }

    /// <summary>
    /// A PNIO endpoint of a station: device id, manufacturer id, local index, its IP address and
    /// whether it is a device-type endpoint.
    /// </summary>
    public class S7DWPnioEndpoint
    {
        public int DeviceId { get; set; }
        public int ManufactureId { get; set; }
        public int LocalIndex { get; set; }
        public string IpAddress { get; set; }
        public bool DeviceType { get; set; }
    }

    public static partial class S7DWPlant
    {
        /// <summary>
        /// Adds a PNIO endpoint to a station and returns it.
        /// </summary>
        public static S7DWPnioEndpoint AddPnioEndpoint(S7DWStation station, int deviceId, int manufactureId, int localIndex, string ipAddress, bool deviceType)
        {
            lock (Sync)
            {
                S7DWPnioEndpoint endpoint = new S7DWPnioEndpoint { DeviceId = deviceId, ManufactureId = manufactureId, LocalIndex = localIndex, IpAddress = ipAddress, DeviceType = deviceType };
                station.PnioEndpoints.Add(endpoint);
                return endpoint;
            }
        }
    }
}
