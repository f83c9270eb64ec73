// Stand-in for the driver wrapper assembly: S7DWNetIe.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNetIe
    {
        public S7DWNetIe(S7DWConn conn)
        {
        }
        public S7DWResults Results { get; set; }
        public int LifeList(S7DWConn conn, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, long ieFlags, byte[] filterMac, byte safetyItems, byte[] typeOfFilter, bool[] useTypeOfFilterItem, bool[] useNameOfFilterItem, bool[] useIdOfFilterItem, string typeOfItemString, string nameOfItemString, byte[] idOfItem, bool useFilterMac, bool usePnioId, ref byte[] nodeBuffer, ref int nodeCount)
        {
            return default;
        }
        public int LifeList(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            return default;
        }
        public int FillIeAddress(ref byte[] macAddress, ref bool useCd7, byte[] identifyBuffer, ref byte[] nodeBuffer, int nodeNumber, int mode)
        {
            return default;
        }
        public static bool FillIeNode_InitialiseNodeBufferInfo(byte[] nodeBuffer, out IPAddress stationIpAddress, out string stationName, out string stationType, out byte detailedTypeOfStation, out byte[] detailedTypeOfStationData, out byte targetType, out byte ieInterfaces, out byte flags, out byte nodeInfo)
        {
            stationIpAddress = default;
            stationName = default;
            stationType = default;
            detailedTypeOfStation = default;
            detailedTypeOfStationData = default;
            targetType = default;
            ieInterfaces = default;
            flags = default;
            nodeInfo = default;
            return default;
        }
        public int IdentifyName(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string stationName, byte[] macOfStation, ref byte[] identifyBuffer, ref byte[] identifyBuffer2)
        {
            return default;
        }
        public int SetNameOfStation(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string stationName, bool useCd7, bool permanentStorage, byte[] macAddress, uint ieFlags)
        {
            return default;
        }
        public int PingIeNode(byte[] macAddress, bool useCd7)
        {
            return default;
        }
        public int GetIeParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, out int ipActive, out IPAddress ipAddress, out IPAddress subnetMask, out IPAddress defaultRouter, out IPAddress dhcpIpAddress, out int dhcpIpActive, out IPAddress dhcpSubnetMask, out IPAddress dhcpDefaultRouter, out int nextDhcpDatasetId, out byte optionCode, out byte[] optionValues, out int dnsIpActive, out IPAddress dnsIpAddress, out IPAddress dnsSubnetMask, out IPAddress dnsDefaultRouter, out string hostname, uint ieFlags)
        {
            ipActive = default;
            ipAddress = default;
            subnetMask = default;
            defaultRouter = default;
            dhcpIpAddress = default;
            dhcpIpActive = default;
            dhcpSubnetMask = default;
            dhcpDefaultRouter = default;
            nextDhcpDatasetId = default;
            optionCode = default;
            optionValues = default;
            dnsIpActive = default;
            dnsIpAddress = default;
            dnsSubnetMask = default;
            dnsDefaultRouter = default;
            hostname = default;
            return default;
        }
        public int SetIpParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive)
        {
            return default;
        }
        public int SetDhcpParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive, IPAddress defaultRouter2, int nextDhcpDatasetId, byte optionCode1, byte[] optionValues)
        {
            return default;
        }
        public int SetDnsParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint ieFlags, byte[] macAddress, bool useCd7, bool permanentStorage, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultRouter, int ipActive, IPAddress defaultRouter2, string hostname)
        {
            return default;
        }
        public int ShowLocation(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, byte modifier, uint ieFlags)
        {
            return default;
        }
        public int GetDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            return default;
        }
        public int SetDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags)
        {
            return default;
        }
        public int SetNetworkParam(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short maximumRepeat, int timeout, int discoverTime, uint ieFlags)
        {
            return default;
        }
        public int SearchForFreeIPAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipFirst, IPAddress ipLast, IPAddress subNetMask, ref IPAddress freeIpAddress, uint ieFlags)
        {
            return default;
        }
        public int CheckIsIPAddressFree(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] ipAddress, byte[] subnetMask, uint ieFlags)
        {
            return default;
        }
        public int GetMacAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, ref byte[] macAddress, uint ieFlags)
        {
            return default;
        }
        public int SearchAndCreateIpAddressForPG(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            return default;
        }
        public int IsReachable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            return default;
        }
        public int DeletePgIpAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint listIndex, uint ieFlags)
        {
            return default;
        }
        public int GetAdapterInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            return default;
        }
        public int GetPgIpAddressList(IntPtr hWnd, ref int count, ushort dynMode, uint requestId, ushort confirmId, int reserved, int reserved2, ref IPAddress[] autoAddressList, ref IPAddress[] networkAddressList, ref IPAddress[] autoSubnetMaskList, ref IPAddress[] startAutoAddressList, ref IPAddress[] endAutoAddressList)
        {
            return default;
        }
        public static int SetOpenTCPConnections(bool activated)
        {
            return default;
        }
    }
}
