// Stand-in for the driver wrapper assembly: DWEthernetBoard.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class DWEthernetBoard
    {
        public DWEthernetBoard()
        {
        }
        public bool IsAutomaticPrivateAddressingActive { get; set; }
        public bool IsDhcpEnabled { get; set; }
        public uint OperationStatus { get; set; }
        public uint Flags { get; set; }
        public string MacAddress { get; set; }
        public List<string> DhcpServerAddresses { get; set; }
        public List<string> DnsAddresses { get; set; }
        public List<string> IpAddresses { get; set; }
        public List<string> SubNetMasks { get; set; }
        public int ReadNetworkCardInformation(string boardName, string boardMap, string hardwareInstanceId)
        {
            return default;
        }
    }
}
