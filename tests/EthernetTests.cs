/*
 * Tests S7NetIe against three simulated Ethernet nodes. It covers scans filtered by name, type or
 * MAC, identifying and renaming nodes, IP, DHCP and DNS parameters, per-node datasets, and the
 * search for free IP addresses. ThreeNodes resets S7DWPlant and adds nodes with MACs ending in 1,
 * 2 and 3 and IPs .11 to .13; two share the name plc-b but differ in type. A scan returns one
 * buffer: FillIeAddress extracts node k and FillIeNode then decodes it, so they are called in that
 * order.
 */
using System.Collections.Generic;
using System.Net;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class EthernetTests
    {
        /// <summary>
        /// These are the MACs of the first two nodes in ThreeNodes. The tests compare returned MACs
        /// against them.
        /// </summary>
        private static readonly byte[] MacA = { 8, 0, 6, 1, 2, 1 };
        private static readonly byte[] MacB = { 8, 0, 6, 1, 2, 2 };

        private static S7NetIe ThreeNodes()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddEthernetNode(MacA, IPAddress.Parse("127.0.0.11"), IPAddress.Parse("255.255.255.0"), "plc-a", "cpu");
            S7DWPlant.AddEthernetNode(MacB, IPAddress.Parse("127.0.0.12"), IPAddress.Parse("255.255.255.0"), "plc-b", "cpu");
            S7DWPlant.AddEthernetNode(new byte[] { 8, 0, 6, 1, 2, 3 }, IPAddress.Parse("127.0.0.13"), IPAddress.Parse("255.255.255.0"), "plc-b", "io");
            return new S7NetIe(null);
        }

        /// <summary>
        /// Builds a scan whose filter holds the given items in the order given.
        /// </summary>
        private static IeScan Scan(params IeScanFilterItem[] items)
        {
            return new IeScan { Filter = new IeScanFilter { Items = new List<IOamIeScanFilterItem>(items) } };
        }

        private static IeScanFilterItem Name(string name)
        {
            return new IeScanFilterItem { TypeOfFilter = OamTypeOfIeFilter.OamIeFilterOnStationName, NameOfStation = name };
        }

        /// <summary>
        /// Node k of a scan result as a caller reads it: its MAC, then its decoded record.
        /// </summary>
        private static EthernetDiscoverNode Read(S7NetIe netIe, byte[] buffer, int k, out byte[] mac)
        {
            EthernetDiscoverAddress address = new EthernetDiscoverAddress { RemoteStationAddress = new OamMacAddress() };
            byte[] nodeBuffer = null;
            EthernetDiscoverNode node = new EthernetDiscoverNode();
            // FillIeAddress writes node k's MAC into the address and returns that node's own
            // buffer through nodeBuffer, which FillIeNode then decodes.
            Assert.Equal(0, netIe.FillIeAddress(address, buffer, ref nodeBuffer, k));
            Assert.Equal(0, S7NetIe.FillIeNode(node, nodeBuffer));
            mac = address.RemoteStationAddress.MacAddress;
            return node;
        }

        [Fact]
        public void LifeListFilters()
        {
            S7NetIe netIe = ThreeNodes();
            byte[] buffer = null, mac;
            int count = 0;
            // Unfiltered: every node of the scan is read through FillIeAddress and FillIeNode.
            Assert.Equal(0, netIe.LifeList(null, null, new IeScan(), ref buffer, ref count));
            Assert.Equal(3, count);
            string[] names = { "plc-a", "plc-b", "plc-b" };
            for (int k = 0; k < count; k++)
            {
                Assert.Equal(names[k], Read(netIe, buffer, k, out mac).StationName);
                // The last MAC byte is k + 1: k = 0 gives 1 for MacA, and k = 2 gives 3 for the io
                // node.
                Assert.Equal(new byte[] { 8, 0, 6, 1, 2, (byte) (k + 1) }, mac);
            }
            // Index count, here 3, is one past the last node, so FillIeAddress returns 20754.
            Assert.Equal(20754, netIe.FillIeAddress(new EthernetDiscoverAddress { RemoteStationAddress = new OamMacAddress() }, buffer, ref buffer, count));
            // The raw form (request: a MAC filter) gives the same framing.
            Assert.Equal(0, netIe.LifeList(null, MacB, ref buffer, 0, ref count));
            Assert.Equal("plc-b", Read(netIe, buffer, 0, out mac).StationName);
            Assert.Equal(MacB, mac);

            // The name filter matches only plc-a, and the decoded node carries its IP, 127.0.0.11.
            Assert.Equal(0, netIe.LifeList(null, null, Scan(Name("plc-a")), ref buffer, ref count));
            Assert.Equal(1, count);
            EthernetDiscoverNode node = Read(netIe, buffer, 0, out mac);
            Assert.Equal("plc-a", node.StationName);
            Assert.Equal(IPAddress.Parse("127.0.0.11"), node.StationIpAddress);

            // Two items of different types: both reach the wrapper, both filter.
            IeScanFilterItem type = new IeScanFilterItem { TypeOfFilter = OamTypeOfIeFilter.OamIeFilterOnPnioType, TypeOfStation = "cpu" };
            // The name plc-b alone would match two nodes. The added type filter "cpu" leaves only
            // the node at MacB.
            Assert.Equal(0, netIe.LifeList(null, null, Scan(Name("plc-b"), type), ref buffer, ref count));
            Assert.Equal(1, count);
            node = Read(netIe, buffer, 0, out mac);
            Assert.Equal("plc-b", node.StationName);
            Assert.Equal("cpu", node.StationType);

            // A filter of four name items is refused with 20754.
            Assert.Equal(20754, netIe.LifeList(null, null, Scan(Name("a"), Name("b"), Name("c"), Name("d")), ref buffer, ref count));
        }

        [Fact]
        public void IdentifyAndRename()
        {
            S7NetIe netIe = ThreeNodes();
            byte[] identify = null;
            EthernetDiscoverAddress address = new EthernetDiscoverAddress { RemoteStationAddress = new OamMacAddress() };
            // IdentifyName finds the node by its station name and writes its MAC into address.
            Assert.Equal(0, netIe.IdentifyName(null, "plc-a", null, ref identify, address));
            Assert.Equal(MacA, address.RemoteStationAddress.MacAddress);

            // After the node at MacB is renamed, IdentifyName finds it under the new name, using a
            // fresh address object.
            Assert.Equal(0, netIe.SetNameOfStation(null, "press-7", new OamMacAddress { MacAddress = MacB }, 0));
            address = new EthernetDiscoverAddress { RemoteStationAddress = new OamMacAddress() };
            Assert.Equal(0, netIe.IdentifyName(null, "press-7", null, ref identify, address));
            Assert.Equal(MacB, address.RemoteStationAddress.MacAddress);
        }

        [Fact]
        public void SetIpThenReadParams()
        {
            S7NetIe netIe = ThreeNodes();
            IpStationParam param = new IpStationParam
            {
                MacAddress = MacB,
                LocalIpParam = new LocalIpParam { IpActive = 1, InternetProtocolAddress = IPAddress.Parse("127.0.1.20"), LocalIpv4SubnetMask = IPAddress.Parse("255.255.0.0") },
                DhcpParam = new DhcpAddress(),
                DnsParam = new DnsAddress(),
            };
            // SetIpParam targets the node named by param.MacAddress. GetIeParam reads back into a
            // second object with the same MAC.
            Assert.Equal(0, netIe.SetIpParam(null, param, 0));
            IpStationParam read = new IpStationParam { MacAddress = MacB, LocalIpParam = new LocalIpParam(), DhcpParam = new DhcpAddress(), DnsParam = new DnsAddress() };
            Assert.Equal(0, netIe.GetIeParam(null, read, 0));
            Assert.Equal(IPAddress.Parse("127.0.1.20"), read.LocalIpParam.InternetProtocolAddress);
            Assert.Equal(IPAddress.Parse("255.255.0.0"), read.LocalIpParam.LocalIpv4SubnetMask);

            // DHCP and DNS parameters are kept beside the IP ones and read back with them.
            param.DhcpParam = new DhcpAddress { IpActive = 1, InternetProtocolAddress = IPAddress.Parse("127.0.2.1"), LocalIpv4SubnetMask = IPAddress.Parse("255.255.255.0"), OptionCode1 = 61, OptionValues = new byte[] { 1, 2 } };
            param.DnsParam = new DnsAddress { InternetProtocolAddress = IPAddress.Parse("127.0.3.1"), LocalIpv4SubnetMask = IPAddress.Parse("255.0.0.0"), Hostname = "ns-b" };
            Assert.Equal(0, netIe.SetDhcpParam(null, param, 0));
            Assert.Equal(0, netIe.SetDnsParam(null, param, 0));
            Assert.Equal(0, netIe.GetIeParam(null, read, 0));
            Assert.Equal((IPAddress.Parse("127.0.2.1"), (byte) 61), (read.DhcpParam.InternetProtocolAddress, read.DhcpParam.OptionCode1));
            Assert.Equal(new byte[] { 1, 2 }, read.DhcpParam.OptionValues);
            Assert.Equal((IPAddress.Parse("127.0.3.1"), "ns-b"), (read.DnsParam.InternetProtocolAddress, read.DnsParam.Hostname));
            // Setting the DHCP and DNS parameters left the IP parameters set earlier unchanged.
            Assert.Equal(IPAddress.Parse("127.0.1.20"), read.LocalIpParam.InternetProtocolAddress);

            // Datasets are kept per node: MAC, slot u16, index u16, data.
            byte[] request = { 8, 0, 6, 1, 2, 2, 0, 1, 0x80, 0x10 };
            Assert.Equal(0, netIe.SetDataset(null, new byte[] { 8, 0, 6, 1, 2, 2, 0, 1, 0x80, 0x10, 0xCA, 0xFE }, 0));
            byte[] data = null;
            int readBytes = 0;
            // request is the first ten bytes of what SetDataset received, so GetDataset returns
            // only the remaining two data bytes.
            Assert.Equal(0, netIe.GetDataset(null, request, ref data, 0, ref readBytes));
            Assert.Equal(new byte[] { 0xCA, 0xFE }, data);

            // An unknown MAC is an invalid address.
            OamMacAddress unknown = new OamMacAddress { MacAddress = new byte[] { 8, 0, 6, 9, 9, 9 } };
            Assert.Equal(20755, netIe.PingIeNode(unknown));
            read.MacAddress = unknown.MacAddress;
            // GetIeParam for the same unknown MAC gives the same 20755 that PingIeNode returned.
            Assert.Equal(20755, netIe.GetIeParam(null, read, 0));
        }

        [Fact]
        public void SearchFreeAddressSkipsUsed()
        {
            S7NetIe netIe = ThreeNodes();
            OamInternetProtocolAddress free = new OamInternetProtocolAddress();
            IPAddress mask = IPAddress.Parse("255.255.255.0");
            // The search starts at .11, and .11 to .13 are taken by the nodes, so the first free
            // address found is .14.
            Assert.Equal(0, netIe.SearchForFreeIpAddress(null, IPAddress.Parse("127.0.0.11"), IPAddress.Parse("127.0.0.30"), mask, free, 0));
            Assert.Equal(IPAddress.Parse("127.0.0.14"), free.InternetProtocolAddress);

            // The PG gets a free address of its own and then reaches that subnet.
            Assert.Equal(0, netIe.SearchAndCreateIpAddressForPg(null, IPAddress.Parse("127.0.0.12"), mask, 0));
            PgIpAddressItemContainer list = new PgIpAddressItemContainer();
            Assert.Equal(0, netIe.GetPgIpAddressList(null, list));
            Assert.Equal(IPAddress.Parse("127.0.0.14"), Assert.Single(list.Items).AutoAddress);
            Assert.Equal(0, netIe.IsReachable(null, IPAddress.Parse("127.0.0.13"), null, 0));
            Assert.Equal(276, netIe.IsReachable(null, IPAddress.Parse("127.0.5.13"), null, 0));

            // A node's address is in use, the next one is free; a node's MAC found by its IP.
            System.Func<string, int> check = ip => netIe.CheckIsIpAddressFree(null, new OamInternetProtocolAddress { InternetProtocolAddress = IPAddress.Parse(ip), LocalIpv4SubnetMask = mask }, 0);
            Assert.Equal(S7DWNetIe.ERROR_ADDRESS_IN_USE, check("127.0.0.11"));
            Assert.Equal(0, check("127.0.0.15"));
            OamMacAddress mac = new OamMacAddress();
            Assert.Equal(0, netIe.GetMacAddress(null, IPAddress.Parse("127.0.0.12"), mac, 0));
            Assert.Equal(MacB, mac.MacAddress);

            // After the delete call, the PG address list is empty.
            Assert.Equal(0, netIe.DeletePgIpAddress(null, 0, 0));
            list = new PgIpAddressItemContainer();
            Assert.Equal(0, netIe.GetPgIpAddressList(null, list));
            Assert.Empty(list.Items);
        }
    }
}
