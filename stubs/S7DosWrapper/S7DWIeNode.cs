// Stand-in for the devices behind the driver wrapper: an Ethernet node of the simulated plant,
// the PG's own IP address list and the Ethernet network parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWIeNode
    {
        public byte[] Mac { get; set; }
        public IPAddress Ip { get; set; }
        public IPAddress Mask { get; set; }
        public IPAddress Router { get; set; }
        public string StationName { get; set; }
        public string StationType { get; set; }

        /// <summary>
        /// 1 while the node uses its own IP parameters (Ip, Mask, Router).
        /// </summary>
        public int IpActive { get; set; } = 1;

        /// <summary>
        /// Device id the node reports (vendor id u16, device id u16); a scan filter item can ask for it.
        /// </summary>
        public byte[] DeviceId { get; set; } = new byte[0];
        public byte TargetType { get; set; }
        public byte DetailedType { get; set; }

        /// <summary>
        /// True when the node is addressed through CD7; identify reports it.
        /// </summary>
        public bool UseCd7 { get; set; }
        public S7DWIeParam Dhcp { get; } = new S7DWIeParam();
        public S7DWIeParam Dns { get; } = new S7DWIeParam();

        /// <summary>
        /// IE datasets of the node, keyed by (slot, index).
        /// </summary>
        public Dictionary<Tuple<int, int>, byte[]> Datasets { get; } = new Dictionary<Tuple<int, int>, byte[]>();
    }

    /// <summary>
    /// DHCP or DNS settings of a node (DHCP uses the dataset id and option, DNS the host name).
    /// </summary>
    public class S7DWIeParam
    {
        public int IpActive { get; set; }
        public IPAddress Ip { get; set; } = IPAddress.Any;
        public IPAddress Mask { get; set; } = IPAddress.Any;
        public IPAddress Router { get; set; } = IPAddress.Any;
        public int NextDhcpDatasetId { get; set; }
        public byte OptionCode { get; set; }
        public byte[] OptionValues { get; set; } = new byte[0];
        public string Hostname { get; set; } = "";
    }

    /// <summary>
    /// One entry of the PG's own IP address list.
    /// </summary>
    public class S7DWPgIpAddress
    {
        public IPAddress Auto { get; set; }
        public IPAddress Network { get; set; }
        public IPAddress Mask { get; set; }
        public IPAddress Start { get; set; }
        public IPAddress End { get; set; }
    }

    internal partial class S7DWPlantData
    {
        internal readonly List<S7DWIeNode> EthernetNodes = new List<S7DWIeNode>();
        internal readonly List<S7DWPgIpAddress> PgIpAddresses = new List<S7DWPgIpAddress>();
        internal short IeMaximumRepeat = 3;
        internal int IeTimeout = 1000;
        internal int IeDiscoverTime = 2;
        internal bool OpenTcpConnections;
    }

    public static partial class S7DWPlant
    {
        public static S7DWIeNode AddEthernetNode(byte[] mac, IPAddress ip, IPAddress mask, string stationName, string stationType)
        {
            lock (Sync)
            {
                S7DWIeNode node = new S7DWIeNode { Mac = mac, Ip = ip, Mask = mask, Router = IPAddress.Any, StationName = stationName, StationType = stationType };
                s_Data.EthernetNodes.Add(node);
                return node;
            }
        }

        public static S7DWIeNode FindEthernetNode(byte[] mac)
        {
            lock (Sync)
            {
                return mac == null ? null : s_Data.EthernetNodes.FirstOrDefault(n => n.Mac.SequenceEqual(mac));
            }
        }

        public static List<S7DWIeNode> EthernetNodes
        {
            get
            {
                lock (Sync)
                {
                    return new List<S7DWIeNode>(s_Data.EthernetNodes);
                }
            }
        }
    }
}
