// Stand-in for the driver wrapper assembly: S7DWNetIe (Industrial Ethernet scan, identify, names,
// IP/DHCP/DNS parameters, node datasets, network parameters, IP address management).
// Works on the simulated plant's Ethernet nodes and the PG's own IP address list.
//
// Node record (all big-endian): length u16 (whole record), MAC 6, IP 4, target type, IE interfaces (1),
// flags (1 DHCP active, 2 DNS active), node info (1 IP active, 2 has a name), detailed type, then
// station name, station type and detailed type data (the device id), each as length u16 + bytes.
// A node buffer is one record. Scan and identify results are a count u16, then per node a
// UseCd7 byte and its record. A dataset request is MAC 6, slot u16, index u16, then the data.
// The request of the raw LifeList is a MAC filter of 6 bytes (all 0xFF: no filter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNetIe
    {
        public const int ERROR_ADDRESS_IN_USE = 0x8120;
        private const byte FILTER_ON_TYPE = 0;
        private const byte FILTER_ON_NAME = 1;
        private const byte FILTER_ON_ID = 2;
        private const int RECORD_HEAD = 17;

        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public S7DWNetIe(S7DWConn conn)
        {
            m_Trace.Trace("S7DWNetIe::S7DWNetIe()");
        }

        public S7DWResults Results { get; set; } = new S7DWResults();

        public int LifeList(S7DWConn conn, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, long ieFlags, byte[] filterMac, byte safetyItems, byte[] typeOfFilter, bool[] useTypeOfFilterItem, bool[] useNameOfFilterItem, bool[] useIdOfFilterItem, string typeOfItemString, string nameOfItemString, byte[] idOfItem, bool useFilterMac, bool usePnioId, ref byte[] nodeBuffer, ref int nodeCount)
        {
            m_Trace.Trace("S7DWNetIe::LifeList()");
            Results.Clear();
            int items = usePnioId ? safetyItems : 0;
            if ((useFilterMac && filterMac.Length < 6) || typeOfFilter.Take(items).Any(t => t > FILTER_ON_ID))
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            nodeBuffer = Scan(n =>
            {
                if (useFilterMac && !n.Mac.SequenceEqual(filterMac.Take(6)))
                {
                    return false;
                }
                for (int k = 0; k < items; k++)
                {
                    // Each item filters on what its own type names, if its flag is set.
                    bool miss = typeOfFilter[k] == FILTER_ON_TYPE ? useTypeOfFilterItem[k] && n.StationType != typeOfItemString
                        : typeOfFilter[k] == FILTER_ON_NAME ? useNameOfFilterItem[k] && n.StationName != nameOfItemString
                        : useIdOfFilterItem[k] && !n.DeviceId.SequenceEqual(idOfItem ?? new byte[0]);
                    if (miss)
                    {
                        return false;
                    }
                }
                return true;
            }, out nodeCount);
            return Done(hWnd, dynMode, requestId, confirmId, nodeBuffer);
        }

        public int LifeList(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7DWNetIe::LifeList()");
            Results.Clear();
            if (requestBuffer == null || requestBuffer.Length < 6)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            byte[] mac = requestBuffer.Take(6).ToArray();
            bool all = mac.All(b => b == 0xFF);
            int count;
            resultBuffer = Scan(n => all || n.Mac.SequenceEqual(mac), out count);
            readBytes = resultBuffer.Length;
            return Done(hWnd, dynMode, requestId, confirmId, resultBuffer);
        }

        /// <summary>
        /// Takes node nodeNumber of a scan or identify buffer: its MAC, its UseCd7 flag and its node record.
        /// </summary>
        public int FillIeAddress(ref byte[] macAddress, ref bool useCd7, byte[] identifyBuffer, ref byte[] nodeBuffer, int nodeNumber, int mode)
        {
            m_Trace.Trace("S7DWNetIe::FillIeAddress()", mode);
            Results.Clear();
            int count = identifyBuffer != null && identifyBuffer.Length >= 2 ? (identifyBuffer[0] << 8) | identifyBuffer[1] : 0;
            int off = 2;
            for (int i = 0; i < count && off < identifyBuffer.Length; i++)
            {
                byte[] rec = Record(identifyBuffer, off + 1);
                if (rec == null)
                {
                    break;
                }
                if (i == nodeNumber)
                {
                    useCd7 = identifyBuffer[off] != 0;
                    macAddress = rec.Skip(2).Take(6).ToArray();
                    nodeBuffer = rec;
                    return 0;
                }
                off += 1 + rec.Length;
            }
            Results.InvalidParameters = true;
            return 20754;
        }

        /// <summary>
        /// Decodes the first node record of a node buffer; false when it is not a whole record.
        /// </summary>
        public static bool FillIeNode_InitialiseNodeBufferInfo(byte[] nodeBuffer, out IPAddress stationIpAddress, out string stationName, out string stationType, out byte detailedTypeOfStation, out byte[] detailedTypeOfStationData, out byte targetType, out byte ieInterfaces, out byte flags, out byte nodeInfo)
        {
            S7DWTrace.TraceMe("S7DWNetIe::FillIeNode_InitialiseNodeBufferInfo()");
            stationIpAddress = null;
            stationName = stationType = null;
            detailedTypeOfStation = targetType = ieInterfaces = flags = nodeInfo = 0;
            detailedTypeOfStationData = null;
            byte[] rec = Record(nodeBuffer, 0);
            int pos = RECORD_HEAD;
            byte[] name = rec == null ? null : Field(rec, ref pos);
            byte[] type = name == null ? null : Field(rec, ref pos);
            byte[] data = type == null ? null : Field(rec, ref pos);
            if (data == null || pos != rec.Length)
            {
                return false;
            }
            stationIpAddress = new IPAddress(rec.Skip(8).Take(4).ToArray());
            targetType = rec[12];
            ieInterfaces = rec[13];
            flags = rec[14];
            nodeInfo = rec[15];
            detailedTypeOfStation = rec[16];
            stationName = Encoding.UTF8.GetString(name);
            stationType = Encoding.UTF8.GetString(type);
            detailedTypeOfStationData = data;
            return true;
        }

        /// <summary>
        /// Identifies the nodes with this station name (and this MAC, if given); 276 when none has it.
        /// </summary>
        public int IdentifyName(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string stationName, byte[] macOfStation, ref byte[] identifyBuffer, ref byte[] identifyBuffer2)
        {
            m_Trace.Trace("S7DWNetIe::IdentifyName()");
            Results.Clear();
            int count;
            byte[] buffer = Scan(n => n.StationName == stationName && (macOfStation == null || n.Mac.SequenceEqual(macOfStation)), out count);
            if (count == 0)
            {
                return 276;
            }
            identifyBuffer = identifyBuffer2 = buffer;
            return Done(hWnd, dynMode, requestId, confirmId, identifyBuffer2);
        }

        public int SetNameOfStation(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string stationName, bool useCd7, bool permanentStorage, byte[] macAddress, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::SetNameOfStation()");
            Results.Clear();
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            node.StationName = stationName;
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int PingIeNode(byte[] macAddress, bool useCd7)
        {
            m_Trace.Trace("S7DWNetIe::PingIeNode()");
            Results.Clear();
            return Node(macAddress) == null ? 20755 : 0;
        }

        public int GetIeParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, out int ipActive, out IPAddress ipAddress, out IPAddress subnetMask, out IPAddress defaultRouter, out IPAddress dhcpIpAddress, out int dhcpIpActive, out IPAddress dhcpSubnetMask, out IPAddress dhcpDefaultRouter, out int nextDhcpDatasetId, out byte optionCode, out byte[] optionValues, out int dnsIpActive, out IPAddress dnsIpAddress, out IPAddress dnsSubnetMask, out IPAddress dnsDefaultRouter, out string hostname, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::GetIeParam()");
            Results.Clear();
            S7DWIeNode node = Node(macAddress) ?? new S7DWIeNode();
            ipActive = node.IpActive;
            ipAddress = node.Ip;
            subnetMask = node.Mask;
            defaultRouter = node.Router;
            dhcpIpActive = node.Dhcp.IpActive;
            dhcpIpAddress = node.Dhcp.Ip;
            dhcpSubnetMask = node.Dhcp.Mask;
            dhcpDefaultRouter = node.Dhcp.Router;
            nextDhcpDatasetId = node.Dhcp.NextDhcpDatasetId;
            optionCode = node.Dhcp.OptionCode;
            optionValues = node.Dhcp.OptionValues;
            dnsIpActive = node.Dns.IpActive;
            dnsIpAddress = node.Dns.Ip;
            dnsSubnetMask = node.Dns.Mask;
            dnsDefaultRouter = node.Dns.Router;
            hostname = node.Dns.Hostname;
            return Results.InvalidAddress ? 20755 : Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int SetIpParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive)
        {
            m_Trace.Trace("S7DWNetIe::SetIpParam()");
            Results.Clear();
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            node.IpActive = ipActive;
            node.Ip = ipAddress;
            node.Mask = subnetMask;
            node.Router = defaultRouter ?? IPAddress.Any;
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int SetDhcpParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive, IPAddress defaultRouter2, int nextDhcpDatasetId, byte optionCode1, byte[] optionValues)
        {
            m_Trace.Trace("S7DWNetIe::SetDhcpParam()");
            Results.Clear();
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            Keep(node.Dhcp, ipAddress, subnetMask, defaultRouter ?? defaultRouter2, ipActive);
            node.Dhcp.NextDhcpDatasetId = nextDhcpDatasetId;
            node.Dhcp.OptionCode = optionCode1;
            node.Dhcp.OptionValues = optionValues ?? new byte[0];
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int SetDnsParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive, IPAddress defaultRouter2, string hostname)
        {
            m_Trace.Trace("S7DWNetIe::SetDnsParam()");
            Results.Clear();
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            Keep(node.Dns, ipAddress, subnetMask, defaultRouter ?? defaultRouter2, ipActive);
            node.Dns.Hostname = hostname ?? "";
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int ShowLocation(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, byte modifier, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::ShowLocation()", modifier);
            Results.Clear();
            return Node(macAddress) == null ? 20755 : Done(hWnd, dynMode, requestId, confirmId, null);
        }

        /// <summary>
        /// Reads the dataset (slot, index) the node keeps; 20781 when it was never written.
        /// </summary>
        public int GetDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7DWNetIe::GetDataset()");
            Results.Clear();
            Tuple<int, int> key;
            S7DWIeNode node = DatasetNode(requestBuffer, out key);
            if (node == null)
            {
                return Results.InvalidAddress ? 20755 : 20754;
            }
            byte[] data;
            lock (S7DWPlant.Sync)
            {
                node.Datasets.TryGetValue(key, out data);
            }
            if (data == null)
            {
                Results.ItemNotAvailable = true;
                return 20781;
            }
            resultBuffer = (byte[]) data.Clone();
            readBytes = data.Length;
            return Done(hWnd, dynMode, requestId, confirmId, resultBuffer);
        }

        public int SetDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::SetDataset()");
            Results.Clear();
            Tuple<int, int> key;
            S7DWIeNode node = DatasetNode(requestBuffer, out key);
            if (node == null)
            {
                return Results.InvalidAddress ? 20755 : 20754;
            }
            lock (S7DWPlant.Sync)
            {
                node.Datasets[key] = requestBuffer.Skip(10).ToArray();
            }
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int SetNetworkParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short maximumRepeat, int timeout, int discoverTime, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::SetNetworkParam()");
            Results.Clear();
            if (maximumRepeat < 0 || timeout < 0 || discoverTime < 0)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.IeMaximumRepeat = maximumRepeat;
                S7DWPlant.Data.IeTimeout = timeout;
                S7DWPlant.Data.IeDiscoverTime = discoverTime;
            }
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        /// <summary>
        /// First host address from ipFirst to ipLast (one subnet) that no node and no PG address uses.
        /// </summary>
        public int SearchForFreeIPAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipFirst, IPAddress ipLast, IPAddress subNetMask, ref IPAddress freeIpAddress, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::SearchForFreeIPAddress()");
            Results.Clear();
            uint first = U(ipFirst), last = U(ipLast), mask = U(subNetMask);
            if (first > last || (first & mask) != (last & mask))
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            IPAddress free = FirstFree(first, last, mask);
            if (free == null)
            {
                return 276;
            }
            freeIpAddress = free;
            return Done(hWnd, dynMode, requestId, confirmId, free.GetAddressBytes());
        }

        public int CheckIsIPAddressFree(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] ipAddress, byte[] subnetMask, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::CheckIsIPAddressFree()");
            Results.Clear();
            if (ipAddress.Length != 4 || subnetMask.Length != 4)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            return Used(U(new IPAddress(ipAddress))) ? ERROR_ADDRESS_IN_USE : Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public int GetMacAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, ref byte[] macAddress, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::GetMacAddress()");
            Results.Clear();
            S7DWIeNode node = S7DWPlant.EthernetNodes.FirstOrDefault(n => U(n.Ip) == U(ipAddress));
            if (node == null)
            {
                return 276;
            }
            macAddress = (byte[]) node.Mac.Clone();
            return Done(hWnd, dynMode, requestId, confirmId, macAddress);
        }

        /// <summary>
        /// Gives the PG a free address in the subnet of ipAddress (from ipAddress on; mask
        /// 255.255.255.0 when none is given) and adds it to the PG's address list.
        /// </summary>
        public int SearchAndCreateIpAddressForPG(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::SearchAndCreateIpAddressForPG()");
            Results.Clear();
            uint mask = subNetMask == null ? 0xFFFFFF00 : U(subNetMask);
            uint net = U(ipAddress) & mask, start = net + 1, end = (net | ~mask) - 1;
            if (start > end)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                IPAddress free = FirstFree(Math.Max(U(ipAddress), start), end, mask);
                if (free == null)
                {
                    return 276;
                }
                S7DWPlant.Data.PgIpAddresses.Add(new S7DWPgIpAddress { Auto = free, Network = A(net), Mask = A(mask), Start = A(start), End = A(end) });
            }
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        /// <summary>
        /// An address is reachable when one of the PG's addresses is in its subnet; 276 otherwise.
        /// </summary>
        public int IsReachable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::IsReachable()");
            Results.Clear();
            bool reachable;
            lock (S7DWPlant.Sync)
            {
                reachable = S7DWPlant.Data.PgIpAddresses.Any(p =>
                {
                    uint mask = subNetMask == null ? U(p.Mask) : U(subNetMask);
                    return (U(ipAddress) & mask) == (U(p.Auto) & mask);
                });
            }
            return reachable ? Done(hWnd, dynMode, requestId, confirmId, null) : 276;
        }

        public int DeletePgIpAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint listIndex, uint ieFlags)
        {
            m_Trace.Trace("S7DWNetIe::DeletePgIpAddress()");
            Results.Clear();
            lock (S7DWPlant.Sync)
            {
                if (listIndex >= S7DWPlant.Data.PgIpAddresses.Count)
                {
                    Results.InvalidParameters = true;
                    return 20754;
                }
                S7DWPlant.Data.PgIpAddresses.RemoveAt((int) listIndex);
            }
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        /// <summary>
        /// The PG's addresses into the caller's buffer: count u16, then per address IP 4 and mask 4.
        /// </summary>
        public int GetAdapterInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7DWNetIe::GetAdapterInfo()");
            Results.Clear();
            List<S7DWPgIpAddress> list = PgList();
            List<byte> info = new List<byte> { (byte) (list.Count >> 8), (byte) list.Count };
            foreach (S7DWPgIpAddress p in list)
            {
                info.AddRange(p.Auto.GetAddressBytes());
                info.AddRange(p.Mask.GetAddressBytes());
            }
            if (resultBuffer.Length < info.Count)
            {
                Results.ResultBufferTooSmall = true;
                return 20501;
            }
            info.CopyTo(resultBuffer);
            readBytes = info.Count;
            return Done(hWnd, dynMode, requestId, confirmId, info.ToArray());
        }

        public int GetPgIpAddressList(IntPtr hWnd, ref int count, ushort dynMode, uint requestId, ushort confirmId, int reserved, int reserved2, ref IPAddress[] autoAddressList, ref IPAddress[] networkAddressList, ref IPAddress[] autoSubnetMaskList, ref IPAddress[] startAutoAddressList, ref IPAddress[] endAutoAddressList)
        {
            m_Trace.Trace("S7DWNetIe::GetPgIpAddressList()");
            Results.Clear();
            List<S7DWPgIpAddress> list = PgList();
            count = list.Count;
            autoAddressList = list.Select(p => p.Auto).ToArray();
            networkAddressList = list.Select(p => p.Network).ToArray();
            autoSubnetMaskList = list.Select(p => p.Mask).ToArray();
            startAutoAddressList = list.Select(p => p.Start).ToArray();
            endAutoAddressList = list.Select(p => p.End).ToArray();
            return Done(hWnd, dynMode, requestId, confirmId, null);
        }

        public static int SetOpenTCPConnections(bool activated)
        {
            S7DWTrace.TraceMe("S7DWNetIe::SetOpenTCPConnections()");
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.OpenTcpConnections = activated;
            }
            return 0;
        }

        /// <summary>
        /// The node with this MAC; null and Results.InvalidAddress when the plant has none.
        /// </summary>
        private S7DWIeNode Node(byte[] mac)
        {
            S7DWIeNode node = S7DWPlant.FindEthernetNode(mac);
            Results.InvalidAddress = node == null;
            return node;
        }

        /// <summary>
        /// The node and (slot, index) a dataset request names; null with a flag set when it is too
        /// short or names no node.
        /// </summary>
        private S7DWIeNode DatasetNode(byte[] request, out Tuple<int, int> key)
        {
            key = null;
            if (request == null || request.Length < 10)
            {
                Results.InvalidParameters = true;
                return null;
            }
            key = Tuple.Create((request[6] << 8) | request[7], (request[8] << 8) | request[9]);
            return Node(request.Take(6).ToArray());
        }

        private static void Keep(S7DWIeParam param, IPAddress ip, IPAddress mask, IPAddress router, int ipActive)
        {
            param.IpActive = ipActive;
            param.Ip = ip;
            param.Mask = mask;
            param.Router = router ?? IPAddress.Any;
        }

        /// <summary>
        /// Dynamic mode 2: keeps the result under the request id and posts WM_USER.
        /// </summary>
        private static int Done(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] result)
        {
            if (dynMode == 2)
            {
                result = result ?? new byte[0];
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, 0, result, (uint) result.Length);
            }
            return 0;
        }

        /// <summary>
        /// The nodes kept, framed as scan and identify results: count u16, then per node its UseCd7
        /// byte and its record.
        /// </summary>
        private static byte[] Scan(Func<S7DWIeNode, bool> keep, out int count)
        {
            List<byte> buffer = new List<byte> { 0, 0 };
            count = 0;
            foreach (S7DWIeNode node in S7DWPlant.EthernetNodes.Where(keep))
            {
                buffer.Add((byte) (node.UseCd7 ? 1 : 0));
                buffer.AddRange(NodeRecord(node));
                count++;
            }
            buffer[0] = (byte) (count >> 8);
            buffer[1] = (byte) count;
            return buffer.ToArray();
        }

        private static byte[] NodeRecord(S7DWIeNode node)
        {
            List<byte> rec = new List<byte> { 0, 0 };
            rec.AddRange(node.Mac);
            rec.AddRange((node.Ip ?? IPAddress.Any).GetAddressBytes());
            rec.Add(node.TargetType);
            rec.Add(1);
            rec.Add((byte) ((node.Dhcp.IpActive != 0 ? 1 : 0) | (node.Dns.IpActive != 0 ? 2 : 0)));
            rec.Add((byte) ((node.IpActive != 0 ? 1 : 0) | (string.IsNullOrEmpty(node.StationName) ? 0 : 2)));
            rec.Add(node.DetailedType);
            foreach (byte[] field in new[] { Encoding.UTF8.GetBytes(node.StationName ?? ""), Encoding.UTF8.GetBytes(node.StationType ?? ""), node.DeviceId })
            {
                rec.Add((byte) (field.Length >> 8));
                rec.Add((byte) field.Length);
                rec.AddRange(field);
            }
            rec[0] = (byte) (rec.Count >> 8);
            rec[1] = (byte) rec.Count;
            return rec.ToArray();
        }

        /// <summary>
        /// The node record at off of a buffer; null when no whole record is there.
        /// </summary>
        private static byte[] Record(byte[] buffer, int off)
        {
            if (buffer == null || off + 2 > buffer.Length)
            {
                return null;
            }
            int length = (buffer[off] << 8) | buffer[off + 1];
            return length < RECORD_HEAD || off + length > buffer.Length ? null : buffer.Skip(off).Take(length).ToArray();
        }

        private static byte[] Field(byte[] rec, ref int pos)
        {
            int length = pos + 2 > rec.Length ? rec.Length : (rec[pos] << 8) | rec[pos + 1];
            if (pos + 2 + length > rec.Length)
            {
                return null;
            }
            pos += 2 + length;
            return rec.Skip(pos - length).Take(length).ToArray();
        }

        private static List<S7DWPgIpAddress> PgList()
        {
            lock (S7DWPlant.Sync)
            {
                return new List<S7DWPgIpAddress>(S7DWPlant.Data.PgIpAddresses);
            }
        }

        private static bool Used(uint ip)
        {
            lock (S7DWPlant.Sync)
            {
                return S7DWPlant.Data.EthernetNodes.Any(n => U(n.Ip) == ip) || S7DWPlant.Data.PgIpAddresses.Any(p => U(p.Auto) == ip);
            }
        }

        private static IPAddress FirstFree(uint first, uint last, uint mask)
        {
            for (ulong a = first; a <= last; a++)
            {
                uint host = (uint) a & ~mask;
                if (!(~mask > 1 && (host == 0 || host == ~mask)) && !Used((uint) a))
                {
                    return A((uint) a);
                }
            }
            return null;
        }

        private static uint U(IPAddress ip)
        {
            byte[] b = ip == null ? new byte[4] : ip.GetAddressBytes();
            return (uint) ((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
        }

        private static IPAddress A(uint value)
        {
            return new IPAddress(new[] { (byte) (value >> 24), (byte) (value >> 16), (byte) (value >> 8), (byte) value });
        }
    }
}
