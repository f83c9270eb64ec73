// Stand-in for the devices behind the driver wrapper: an Ethernet node of the simulated plant.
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
        /// IE datasets of the node, keyed by (slot, index).
        /// </summary>
        public Dictionary<Tuple<int, int>, byte[]> Datasets { get; } = new Dictionary<Tuple<int, int>, byte[]>();
    }

    internal partial class S7DWPlantData
    {
        internal readonly List<S7DWIeNode> EthernetNodes = new List<S7DWIeNode>();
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
