// Stand-in for the driver wrapper assembly: DWEthernetBoard, the network card data of a board of
// the PG/PC as the plant's parameter store holds it.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class DWEthernetBoard
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();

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

        /// <summary>
        /// Fills the properties from section "Boards\boardName" (values MacAddress, Dhcp, Apipa,
        /// OperationStatus, Flags and the lists IpAddresses, SubNetMasks, DnsAddresses,
        /// DhcpServerAddresses) when its BoardMap and HardwareInstanceId match; otherwise 20500
        /// for an unknown board, 20754 for a map or instance id that does not match.
        /// </summary>
        public int ReadNetworkCardInformation(string boardName, string boardMap, string hardwareInstanceId)
        {
            m_Trace.Trace("DWEthernetBoard::ReadNetworkCardInformation()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = S7DWPlant.Section("Boards\\" + boardName, false);
                if (board == null)
                {
                    return 20500;
                }
                if (board.Get("BoardMap") != boardMap || board.Get("HardwareInstanceId") != hardwareInstanceId)
                {
                    return 20754;
                }
                uint number;
                MacAddress = board.Get("MacAddress");
                IsDhcpEnabled = board.Get("Dhcp") == "1";
                IsAutomaticPrivateAddressingActive = board.Get("Apipa") == "1";
                OperationStatus = uint.TryParse(board.Get("OperationStatus"), out number) ? number : 0;
                Flags = uint.TryParse(board.Get("Flags"), out number) ? number : 0;
                IpAddresses = List(board, "IpAddresses");
                SubNetMasks = List(board, "SubNetMasks");
                DnsAddresses = List(board, "DnsAddresses");
                DhcpServerAddresses = List(board, "DhcpServerAddresses");
                return 0;
            }
        }

        private static List<string> List(S7DWParamSection board, string name)
        {
            string value = board.Get(name);
            return string.IsNullOrEmpty(value) ? new List<string>() : new List<string>(value.Split(';'));
        }
    }
}
