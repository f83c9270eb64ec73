/*
 * Passes Industrial Ethernet operations (node discovery, station naming, IP, DHCP and DNS
 * settings, datasets, network timing and the programming device's own address list) from the
 * online-access interfaces down to one S7DWNetIe instance. Most public methods follow the same
 * path: trace the call, reject bad arguments with 20754, read the window handle from
 * S7MessageLoopManager.HWnd, and pass either zeros or the DynamicModeManager's mode, request id
 * and confirm id. After the wrapper returns, some methods turn its Results flags into other codes
 * and copy out-values into the caller's interface objects. The static members work without an
 * instance.
 */
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using System;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Every instance method shares the wrapper created in the constructor, so one S7NetIe stays
    /// bound to the connection it was built with. The second LifeList overload and all the other
    /// instance methods pass no connection of their own.
    /// </summary>
    public class S7NetIe
    {
        public S7NetIe(S7Conn connection)
        {
            // The trace object is created before the wrapper because every public instance method
            // writes to it first.
            m_Trace = new S7Trace();
            // A null connection still yields a wrapper, built from a null S7DWConn. The cast fixes
            // which constructor overload receives the null.
            m_S7DwNetIe = (connection != null) ? new S7DWNetIe(connection.DWConn) : new S7DWNetIe((S7DWConn)null);
        }

        /// <summary>
        /// Discovers nodes on the network for a scan request. It turns the scan's MAC filter and up
        /// to three filter items into flat arrays and flags, then hands them to the wrapper, which
        /// fills nodeBuffer and nodeCount. The connection argument is used here instead of the one
        /// given to the constructor.
        /// </summary>
        public int LifeList(S7Conn connection, DynamicModeManager dynamicMode, IOamIeScan ieScan, ref byte[] nodeBuffer, ref int nodeCount)
        {
            m_Trace.Trace("S7NetIe::LifeList()");
            int result;
            S7DWConn dwconn = null;
            // The handle is read fresh on each call and passed down, so it follows whatever
            // S7MessageLoopManager holds at that moment.
            IntPtr hWnd = S7MessageLoopManager.HWnd;

            // The null check comes before the connection is read, so a missing scan never touches
            // the connection.
            if (ieScan == null)
            {
                return 20754;
            }
            // Only scans that also implement IOamIeScanInternal carry the Flags and Filter this
            // method needs. Any other IOamIeScan is rejected with the same code as null.
            IOamIeScanInternal oamIeScanInternal = ieScan as IOamIeScanInternal;
            if (connection != null)
            {
                dwconn = connection.DWConn;
            }
            if (oamIeScanInternal == null)
            {
                m_Trace.Trace("S7NetIe::LifeList() ieScanInternal is null");
                return 20754;
            }
            // Flags is a long here, while the other wrapper calls in this class take ieFlags as
            // uint.
            long ieFlags = oamIeScanInternal.Flags;
            byte[] filterMac = new byte[6];
            byte safetyItems = 0;
            byte[] typeOfFilter = new byte[3];
            bool bUseFilterMac;
            // A MAC filter is used only when Filter, its MacAddress and a non-empty byte array are
            // all present. The first six bytes are then copied.
            if (oamIeScanInternal.Filter != null && oamIeScanInternal.Filter.MacAddress != null && oamIeScanInternal.Filter.MacAddress.MacAddress.Length != 0)
            {
                bUseFilterMac = true;
                for (int i = 0; i <= 5; i++)
                {
                    filterMac[i] = oamIeScanInternal.Filter.MacAddress.MacAddress[i];
                }
            }
            else
            {
                // Without a MAC filter, all six bytes are set to 255, and bUseFilterMac = false
                // tells the wrapper to ignore them.
                bUseFilterMac = false;
                for (int j = 0; j <= 5; j++)
                {
                    filterMac[j] = byte.MaxValue;
                }
            }

            bool[] bUseTypeOfFilterItem = null;
            bool[] bUseNameOfFilterItem = null;
            bool[] bUseIdOfFilterItem = null;
            string typeOfItemString = null;
            string nameOfItemString = null;
            byte[] deviceIdOfStation = null;
            bool bUsePnioId;
            // bUsePnioId is true whenever an Items list exists, even an empty one. With zero items
            // the flag arrays have length zero and safetyItems stays 0.
            if (oamIeScanInternal.Filter != null && oamIeScanInternal.Filter.Items != null)
            {
                // typeOfFilter has exactly three slots and is indexed by item position, so more
                // than three items would overrun it. Such a request is rejected before anything is
                // filled.
                if (oamIeScanInternal.Filter.Items.Count > 3)
                {
                    return 20754;
                }
                bUsePnioId = true;
                int count = oamIeScanInternal.Filter.Items.Count;
                bUseTypeOfFilterItem = new bool[count];
                bUseNameOfFilterItem = new bool[count];
                bUseIdOfFilterItem = new bool[count];
                // The count fits a byte because the check above caps it at three.
                safetyItems = (byte)oamIeScanInternal.Filter.Items.Count;
                for (int k = 0; k < oamIeScanInternal.Filter.Items.Count; k++)
                {
                    IOamIeScanFilterItem oamIeScanFilterItem = oamIeScanInternal.Filter.Items[k];
                    // Each item's filter type goes to its own slot, like the bUse...[k] flags.
                    typeOfFilter[k] = (byte)oamIeScanFilterItem.TypeOfFilter;
                    bUseTypeOfFilterItem[k] = false;
                    bUseNameOfFilterItem[k] = false;
                    bUseIdOfFilterItem[k] = false;
                    // For each kind, the flag at slot k is set only when the item's value is
                    // non-null. Its typeOfFilter slot is filled either way. Only one string or id
                    // per kind is kept, so a later item of the same kind overwrites the earlier
                    // value while both flags stay set.
                    switch (oamIeScanFilterItem.TypeOfFilter)
                    {
                        case OamTypeOfIeFilter.OamIeFilterOnPnioType:
                            if (oamIeScanFilterItem.TypeOfStation != null)
                            {
                                typeOfItemString = oamIeScanFilterItem.TypeOfStation;
                                bUseTypeOfFilterItem[k] = true;
                            }
                            break;
                        case OamTypeOfIeFilter.OamIeFilterOnStationName:
                            if (oamIeScanFilterItem.NameOfStation != null)
                            {
                                nameOfItemString = oamIeScanFilterItem.NameOfStation;
                                bUseNameOfFilterItem[k] = true;
                            }
                            break;
                        case OamTypeOfIeFilter.OamIeFilterOnStationId:
                            if (oamIeScanFilterItem.DeviceIdOfStation != null)
                            {
                                bUseIdOfFilterItem[k] = true;
                                // The device id is copied into a new array of the same length, so
                                // the wrapper receives its own array instead of the filter item's.
                                deviceIdOfStation = new byte[oamIeScanFilterItem.DeviceIdOfStation.Length];
                                for (int l = 0; l < oamIeScanFilterItem.DeviceIdOfStation.Length; l++)
                                {
                                    deviceIdOfStation[l] = oamIeScanFilterItem.DeviceIdOfStation[l];
                                }
                            }
                            break;
                        // A filter kind outside the three handled here aborts the whole call
                        // mid-loop with 20754. No wrapper call is made.
                        default:
                            return 20754;
                    }
                }
            }
            else
            {
                bUsePnioId = false;
            }

            // With no DynamicModeManager, mode, request id and confirm id are sent as 0, 0U and 0.
            // Every other method in this class uses the same defaults.
            if (dynamicMode == null)
            {
                result = m_S7DwNetIe.LifeList(dwconn, hWnd, 0, 0U, 0, ieFlags, filterMac, safetyItems, typeOfFilter, bUseTypeOfFilterItem, bUseNameOfFilterItem, bUseIdOfFilterItem, typeOfItemString, nameOfItemString, deviceIdOfStation, bUseFilterMac, bUsePnioId, ref nodeBuffer, ref nodeCount);
            }
            else
            {
                result = m_S7DwNetIe.LifeList(dwconn, hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ieFlags, filterMac, safetyItems, typeOfFilter, bUseTypeOfFilterItem, bUseNameOfFilterItem, bUseIdOfFilterItem, typeOfItemString, nameOfItemString, deviceIdOfStation, bUseFilterMac, bUsePnioId, ref nodeBuffer, ref nodeCount);
            }
            // Results is read straight after the call, with no other wrapper call in between. If
            // it reports NoLocalMemoryAvailable, 16416 replaces the wrapper's own result.
            if (m_S7DwNetIe.Results.NoLocalMemoryAvailable)
            {
                return 16416;
            }
            return result;
        }

        /// <summary>
        /// A raw-buffer form of node discovery. The caller supplies a prepared request buffer and
        /// gets resultBuffer and readBytes back. No connection, filter parsing or Results check is
        /// involved.
        /// </summary>
        public int LifeList(DynamicModeManager dynamicMode, byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7NetIe::LifeList()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // An empty request buffer is rejected like a null one, so the wrapper always receives
            // at least one byte.
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.LifeList(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, ref resultBuffer, ieFlags, ref readBytes);
            }
            return m_S7DwNetIe.LifeList(hWnd, 0, 0U, 0, requestBuffer, ref resultBuffer, ieFlags, ref readBytes);
        }
        /// <summary>
        /// Decodes one node from an identify reply into the caller's address object. nodeNumber
        /// must lie in 0 to 65535. The wrapper fills macAddress and useCd7, which are then written
        /// into address.RemoteStationAddress.
        /// </summary>
        public int FillIeAddress(IEthernetDiscoverAddress address, byte[] identifyBuffer, ref byte[] nodeBuffer, int nodeNumber)
        {
            m_Trace.Trace(">> S7NetIe::FillIeAddress()");
            // All argument errors share one code and one trace line. nodeNumber 65535 passes and
            // 65536 is rejected.
            if (address == null || identifyBuffer == null || identifyBuffer.Length == 0 || nodeNumber < 0 || nodeNumber > 65535)
            {
                this.m_Trace.Trace("<< S7NetIe::FillIeAddress() : OamInvalidParameters");
                return 20754;
            }
            m_Trace.Trace("S7NetIe::FillIeAddress() : nodeNumber=" + nodeNumber + "   identifyBuffer->Length=" + identifyBuffer.Length);
            byte[] macAddress = null;
            bool useCd7 = false;
            // macAddress starts as null and useCd7 as false, so these are the values left if the
            // wrapper does not set them.
            int result = m_S7DwNetIe.FillIeAddress(ref macAddress, ref useCd7, identifyBuffer, ref nodeBuffer, nodeNumber, 1);
            // The memory check comes before anything is written into address, so on 16416 the
            // caller's object is left unchanged.
            if (m_S7DwNetIe.Results.NoLocalMemoryAvailable)
            {
                return 16416;
            }
            // A null MAC from the wrapper leaves the caller's existing MAC in place. UseCd7, by
            // contrast, is always overwritten, even when the wrapper's result is non-zero.
            if (macAddress != null)
            {
                address.RemoteStationAddress.MacAddress = macAddress;
            }
            address.RemoteStationAddress.UseCd7 = useCd7;
            m_Trace.Trace("<< S7NetIe::FillIeAddress() : returnValue=", result);
            return result;
        }

        /// <summary>
        /// Static, so it can be called without a connection or instance. The static S7DWNetIe
        /// helper parses the node buffer into separate fields, which are then copied onto node.
        /// Returns 0 on success.
        /// </summary>
        public static int FillIeNode(IEthernetDiscoverNode node, byte[] nodeBuffer)
        {
            if (node == null || nodeBuffer == null || nodeBuffer.Length == 0)
            {
                return 20754;
            }
            // If the helper cannot parse the buffer, the method returns 16416 and no field of node
            // is touched.
            if (!S7DWNetIe.FillIeNode_InitialiseNodeBufferInfo(nodeBuffer, out IPAddress stationIpAddress, out string stationName, out string stationType, out byte detailedTypeOfStation, out byte[] detailedTypeOfStationData, out byte targetType, out byte ieInterfaces, out byte flags, out byte nodeInfo))
            {
                return 16416;
            }
            node.StationIpAddress = stationIpAddress;
            node.StationName = stationName;
            node.StationType = stationType;
            node.DetailedTypeOfStation = detailedTypeOfStation;
            node.DetailedTypeOfStationData = detailedTypeOfStationData;
            // The raw bytes from the buffer are cast straight to the Oam enums. The cast does not
            // range-check, so an undefined byte value passes through unchanged.
            node.TargetType = (OamPnioTargetType)targetType;
            node.IeInterfaces = (OamIeInterfaces)ieInterfaces;
            node.Flags = (OamIeFlags)flags;
            node.NodeInfo = (OamIeNodeInfo)nodeInfo;
            return 0;
        }

        /// <summary>
        /// Looks up a station by name, optionally narrowed by MAC. On success it decodes the reply
        /// into ieAddress by calling FillIeAddress. stationName must be 1 to 255 characters.
        /// </summary>
        public int IdentifyName(DynamicModeManager dynamicMode, string stationName, IOamMacAddress macAddress, ref byte[] identifyBuffer, IEthernetDiscoverAddress ieAddress)
        {
            m_Trace.Trace("S7NetIe::IdentifyName()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (string.IsNullOrEmpty(stationName) || stationName.Length > 255)
            {
                return 20754;
            }

            // A null IOamMacAddress is passed on as a null MAC array, so the lookup then runs by
            // name alone.
            byte[] macOfStation = (macAddress != null) ? macAddress.MacAddress : null;
            byte[] identifyReply = null;
            int result = (dynamicMode == null) ? m_S7DwNetIe.IdentifyName(hWnd, 0, 0U, 0, stationName, macOfStation, ref identifyBuffer, ref identifyReply) : m_S7DwNetIe.IdentifyName(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, stationName, macOfStation, ref identifyBuffer, ref identifyReply);
            // For a dynamic mode other than 1, the raw result comes back at once and ieAddress is
            // not filled. Only a null manager or mode 1 continues to the decode step.
            if (dynamicMode != null && dynamicMode.DynamicMode != 1)
            {
                return result;
            }
            if (result != 0)
            {
                return result;
            }
            // An empty node buffer and node number 0 are passed. If identifyReply stayed null, or
            // ieAddress is null, FillIeAddress returns 20754 even though the lookup itself
            // succeeded.
            byte[] nodeBuffer = new byte[0];
            return this.FillIeAddress(ieAddress, identifyReply, ref nodeBuffer, 0);
        }

        /// <summary>
        /// Writes a station name to the device with the given MAC. UseCd7, PermanentStorage and the
        /// MAC bytes are all taken from macAddress, which therefore must not be null.
        /// </summary>
        public int SetNameOfStation(DynamicModeManager dynamicMode, string stationName, IOamMacAddress macAddress, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetNameOfStation()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // The name must be 1 to 255 characters. For example, a 256-character name is rejected
            // before any wrapper call.
            if (string.IsNullOrEmpty(stationName) || stationName.Length > 255 || macAddress == null)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.SetNameOfStation(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, stationName, macAddress.UseCd7, macAddress.PermanentStorage, macAddress.MacAddress, ieFlags);
            }
            return m_S7DwNetIe.SetNameOfStation(hWnd, 0, 0U, 0, stationName, macAddress.UseCd7, macAddress.PermanentStorage, macAddress.MacAddress, ieFlags);
        }

        /// <summary>
        /// Pings a node by MAC. This is the only instance method here with no dynamic-mode or
        /// window-handle argument.
        /// </summary>
        public int PingIeNode(IOamMacAddress macAddress)
        {
            m_Trace.Trace("S7NetIe::PingIeNode()");
            if (macAddress == null)
            {
                return 20754;
            }
            int result = m_S7DwNetIe.PingIeNode(macAddress.MacAddress, macAddress.UseCd7);
            // An InvalidAddress flag from the wrapper replaces whatever result the ping returned
            // with 20755.
            if (m_S7DwNetIe.Results.InvalidAddress)
            {
                result = 20755;
            }
            return result;
        }

        /// <summary>
        /// Reads a station's IP, DHCP and DNS settings by MAC. The returned values go into
        /// stationParam's three sub-objects, but only when the mode allows it and the call
        /// succeeds.
        /// </summary>
        public int GetIeParam(DynamicModeManager dynamicMode, IOamIpStationParam stationParam, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::GetIeParam() >>");
            int result;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (stationParam == null)
            {
                return 20754;
            }
            // The MAC and UseCd7 come from the station object itself, so the caller must fill them
            // before calling.
            byte[] macAddress = stationParam.MacAddress;
            bool useCd = stationParam.UseCd7;
            int ipActive;
            IPAddress internetProtocolAddress;
            IPAddress localIpv4SubnetMask;
            IPAddress localDefaultRouter;
            IPAddress dhcpIpAddress;
            int dhcpIpActive;
            IPAddress dhcpSubnetMask;
            IPAddress dhcpDefaultRouter;
            int nextDhcpDatasetId;
            byte optionCode;
            byte[] optionValues;
            int dnsIpActive;
            IPAddress dnsIpAddress;
            IPAddress dnsSubnetMask;
            IPAddress dnsDefaultRouter;
            string hostname;
            if (dynamicMode == null)
            {
                result = m_S7DwNetIe.GetIeParam(hWnd, 0, 0U, 0, macAddress, useCd, out ipActive, out internetProtocolAddress, out localIpv4SubnetMask, out localDefaultRouter, out dhcpIpAddress, out dhcpIpActive, out dhcpSubnetMask, out dhcpDefaultRouter, out nextDhcpDatasetId, out optionCode, out optionValues, out dnsIpActive, out dnsIpAddress, out dnsSubnetMask, out dnsDefaultRouter, out hostname, ieFlags);
            }
            else
            {
                result = m_S7DwNetIe.GetIeParam(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress, useCd, out ipActive, out internetProtocolAddress, out localIpv4SubnetMask, out localDefaultRouter, out dhcpIpAddress, out dhcpIpActive, out dhcpSubnetMask, out dhcpDefaultRouter, out nextDhcpDatasetId, out optionCode, out optionValues, out dnsIpActive, out dnsIpAddress, out dnsSubnetMask, out dnsDefaultRouter, out hostname, ieFlags);
            }
            // This check runs before the mode and result checks, so an invalid address returns
            // 20755 in every mode and leaves stationParam untouched.
            if (m_S7DwNetIe.Results.InvalidAddress)
            {
                return 20755;
            }

            // Out-values are copied only for a null manager or mode 1, and only when result is 0.
            // Any other case returns result with stationParam unchanged.
            if (dynamicMode == null || dynamicMode.DynamicMode == 1)
            {
                if (result == 0)
                {
                    stationParam.LocalIpParam.IpActive = ipActive;
                    stationParam.LocalIpParam.InternetProtocolAddress = internetProtocolAddress;
                    stationParam.LocalIpParam.LocalIpv4SubnetMask = localIpv4SubnetMask;
                    stationParam.LocalIpParam.LocalDefaultRouter = localDefaultRouter;
                    // The first two DHCP values are set through stationParam.DhcpParam and the
                    // rest through the local dhcpParam, so both paths rely on DhcpParam returning
                    // the same object each time.
                    IOamDhcpAddress dhcpParam = stationParam.DhcpParam;
                    stationParam.DhcpParam.IpActive = dhcpIpActive;
                    stationParam.DhcpParam.InternetProtocolAddress = dhcpIpAddress;
                    dhcpParam.LocalIpv4SubnetMask = dhcpSubnetMask;
                    dhcpParam.LocalDefaultRouter = dhcpDefaultRouter;
                    dhcpParam.NextDhcpDatasetId = nextDhcpDatasetId;
                    dhcpParam.OptionCode1 = optionCode;
                    dhcpParam.OptionValues = optionValues;
                    IOamDnsAddress dnsParam = stationParam.DnsParam;
                    dnsParam.IpActive = dnsIpActive;
                    dnsParam.InternetProtocolAddress = dnsIpAddress;
                    dnsParam.LocalIpv4SubnetMask = dnsSubnetMask;
                    dnsParam.LocalDefaultRouter = dnsDefaultRouter;
                    dnsParam.Hostname = hostname;
                }
            }
            m_Trace.Trace("S7NetIe::GetIeParam() <<");
            return result;
        }

        /// <summary>
        /// A thin entry point that forwards to SetIeParam with IeParamType.Ip. SetDnsParam and
        /// SetDhcpParam below do the same with Dns and Dhcp.
        /// </summary>
        public int SetIpParam(DynamicModeManager dynamicMode, IOamIpStationParam stationParam, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetIpParam()");
            return this.SetIeParam(IeParamType.Ip, dynamicMode, stationParam, ieFlags);
        }

        public int SetDnsParam(DynamicModeManager dynamicMode, IOamIpStationParam stationParam, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetDnsParam()");
            return this.SetIeParam(IeParamType.Dns, dynamicMode, stationParam, ieFlags);
        }

        public int SetDhcpParam(DynamicModeManager dynamicMode, IOamIpStationParam stationParam, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetDhcpParam()");
            return this.SetIeParam(IeParamType.Dhcp, dynamicMode, stationParam, ieFlags);
        }

        /// <summary>
        /// Writes one group of station settings, chosen by paramType, to the device with the
        /// station's MAC. The dynamic-mode values are first resolved into locals so each branch can
        /// pass them the same way. Results flags are checked after any branch.
        /// </summary>
        public int SetIeParam(IeParamType paramType, DynamicModeManager dynamicMode, IOamIpStationParam stationParam, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetIeParam()");
            int result;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // LocalIpParam must be present for every paramType, including Dhcp and Dns, which do
            // not read it.
            if (((stationParam != null) ? stationParam.LocalIpParam : null) == null)
            {
                return 20754;
            }
            ushort dynMode = 0;
            uint reqID = 0U;
            ushort confirmID = 0;
            if (dynamicMode != null)
            {
                dynMode = dynamicMode.DynamicMode;
                reqID = dynamicMode.RequestId;
                confirmID = dynamicMode.ConfirmId;
            }
            byte[] macAddress = stationParam.MacAddress;
            bool useCd = stationParam.UseCd7;
            bool permanentStorage = stationParam.PermanentStorage;
            // Each branch requires a non-null address and subnet mask in its own sub-object. The
            // default router may be null and is passed through as is.
            switch (paramType)
            {
                case IeParamType.Ip:
                    {
                        if (stationParam.LocalIpParam.InternetProtocolAddress == null || stationParam.LocalIpParam.LocalIpv4SubnetMask == null)
                        {
                            return 20754;
                        }
                        IPAddress internetProtocolAddress = stationParam.LocalIpParam.InternetProtocolAddress;
                        IPAddress localIpv4SubnetMask = stationParam.LocalIpParam.LocalIpv4SubnetMask;
                        IPAddress localDefaultRouter = stationParam.LocalIpParam.LocalDefaultRouter;
                        int ipActive = stationParam.LocalIpParam.IpActive;
                        result = this.m_S7DwNetIe.SetIpParam(hWnd, dynMode, reqID, confirmID, ieFlags, macAddress, useCd, permanentStorage, internetProtocolAddress, localIpv4SubnetMask, localDefaultRouter, ipActive);
                        break;
                    }
                case IeParamType.Dhcp:
                    {
                        if (stationParam.DhcpParam.InternetProtocolAddress == null || stationParam.DhcpParam.LocalIpv4SubnetMask == null)
                        {
                            return 20754;
                        }
                        IOamDhcpAddress dhcpParam = stationParam.DhcpParam;
                        IPAddress internetProtocolAddress = stationParam.DhcpParam.InternetProtocolAddress;
                        IPAddress localIpv4SubnetMask = stationParam.DhcpParam.LocalIpv4SubnetMask;
                        IPAddress localDefaultRouter = stationParam.DhcpParam.LocalDefaultRouter;
                        int ipActive = dhcpParam.IpActive;
                        // localDefaultRouter and localDefaultRouter2 are both read from
                        // DhcpParam.LocalDefaultRouter, so the wrapper receives that same value in
                        // both positions.
                        IPAddress localDefaultRouter2 = dhcpParam.LocalDefaultRouter;
                        int nextDhcpDatasetId = dhcpParam.NextDhcpDatasetId;
                        byte optionCode1 = dhcpParam.OptionCode1;
                        byte[] optionValues = dhcpParam.OptionValues;
                        result = this.m_S7DwNetIe.SetDhcpParam(hWnd, dynMode, reqID, confirmID, ieFlags, macAddress, useCd, permanentStorage, internetProtocolAddress, localIpv4SubnetMask, localDefaultRouter, ipActive, localDefaultRouter2, nextDhcpDatasetId, optionCode1, optionValues);
                        break;
                    }
                case IeParamType.Dns:
                    {
                        if (stationParam.DnsParam.InternetProtocolAddress == null || stationParam.DnsParam.LocalIpv4SubnetMask == null)
                        {
                            return 20754;
                        }
                        IOamDnsAddress dnsParam = stationParam.DnsParam;
                        IPAddress internetProtocolAddress = stationParam.DnsParam.InternetProtocolAddress;
                        IPAddress localIpv4SubnetMask = stationParam.DnsParam.LocalIpv4SubnetMask;
                        IPAddress localDefaultRouter = stationParam.DnsParam.LocalDefaultRouter;
                        int ipActive = dnsParam.IpActive;
                        // As in the DHCP branch, both router arguments carry
                        // DnsParam.LocalDefaultRouter.
                        IPAddress localDefaultRouter2 = dnsParam.LocalDefaultRouter;
                        string hostname = dnsParam.Hostname;
                        result = this.m_S7DwNetIe.SetDnsParam(hWnd, dynMode, reqID, confirmID, ieFlags, macAddress, useCd, permanentStorage, internetProtocolAddress, localIpv4SubnetMask, localDefaultRouter, ipActive, localDefaultRouter2, hostname);
                        break;
                    }
                // An IeParamType value outside Ip, Dhcp and Dns returns 20754 without any wrapper
                // call.
                default:
                    return 20754;
            }
            // InvalidAddress is tested before NoLocalMemoryAvailable, so when both are set the
            // caller sees 20755.
            if (m_S7DwNetIe.Results.InvalidAddress)
            {
                return 20755;
            }
            if (m_S7DwNetIe.Results.NoLocalMemoryAvailable)
            {
                return 16416;
            }
            return result;
        }

        /// <summary>
        /// Makes the device with the given MAC show its location. modifier and ieFlags are passed
        /// through unchanged.
        /// </summary>
        public int ShowLocation(DynamicModeManager dynamicMode, IOamMacAddress macAddress, byte modifier, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::ShowLocation()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (macAddress == null)
            {
                return 20754;
            }
            int result = (dynamicMode == null) ? m_S7DwNetIe.ShowLocation(hWnd, 0, 0U, 0, macAddress.MacAddress, macAddress.UseCd7, modifier, ieFlags) : m_S7DwNetIe.ShowLocation(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, macAddress.MacAddress, macAddress.UseCd7, modifier, ieFlags);
            // As in PingIeNode, InvalidAddress overrides the wrapper's result with 20755.
            if (m_S7DwNetIe.Results.InvalidAddress)
            {
                result = 20755;
            }
            return result;
        }

        /// <summary>
        /// Reads a dataset described by requestBuffer. resultBuffer and readBytes return through
        /// ref to the caller.
        /// </summary>
        public int GetDataset(DynamicModeManager dynamicMode, byte[] requestBuffer, ref byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7NetIe::GetDataset()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                // requestBuffer goes to the wrapper by ref, but this method receives it by value,
                // so any replacement stays local and the caller's array variable is not changed.
                return m_S7DwNetIe.GetDataset(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ref requestBuffer, ref resultBuffer, ieFlags, ref readBytes);
            }
            return m_S7DwNetIe.GetDataset(hWnd, 0, 0U, 0, ref requestBuffer, ref resultBuffer, ieFlags, ref readBytes);
        }

        public int SetDataset(DynamicModeManager dynamicMode, byte[] requestBuffer, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetDataset()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.SetDataset(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, requestBuffer, ieFlags);
            }
            return m_S7DwNetIe.SetDataset(hWnd, 0, 0U, 0, requestBuffer, ieFlags);
        }

        /// <summary>
        /// Sets repeat count, timeout and discover time from raw bytes. There is no validation, so
        /// any byte values go straight to the wrapper.
        /// </summary>
        public int SetNetworkParam(DynamicModeManager dynamicMode, byte maximumRepeat, byte timeout, byte discoverTime, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetNetworkParam() >>");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            int result = (dynamicMode == null) ? m_S7DwNetIe.SetNetworkParam(hWnd, 0, 0U, 0, maximumRepeat, timeout, discoverTime, ieFlags) : m_S7DwNetIe.SetNetworkParam(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, maximumRepeat, timeout, discoverTime, ieFlags);
            m_Trace.Trace("S7NetIe::SetNetworkParam() <<");
            return result;
        }

        /// <summary>
        /// Same as the byte overload, but takes the three values from an IOamIeNetworkParams, which
        /// must not be null.
        /// </summary>
        public int SetNetworkParam(DynamicModeManager dynamicMode, IOamIeNetworkParams networkParams, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SetNetworkParam()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (networkParams == null)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.SetNetworkParam(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, networkParams.MaximumOfRepeat, networkParams.Timeout, networkParams.DiscoverTime, ieFlags);
            }
            return m_S7DwNetIe.SetNetworkParam(hWnd, 0, 0U, 0, networkParams.MaximumOfRepeat, networkParams.Timeout, networkParams.DiscoverTime, ieFlags);
        }

        /// <summary>
        /// Asks for a free address between ipFirst and ipLast with the given mask. The address
        /// found goes into ipAddress.InternetProtocolAddress.
        /// </summary>
        public int SearchForFreeIpAddress(DynamicModeManager dynamicMode, IPAddress ipFirst, IPAddress ipLast, IPAddress subNetMask, IOamInternetProtocolAddress ipAddress, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SearchForFreeIPAddress()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (ipFirst == null || ipLast == null || subNetMask == null || ipAddress == null)
            {
                return 20754;
            }
            IPAddress freeIpaddress = null;
            int result = (dynamicMode == null) ? m_S7DwNetIe.SearchForFreeIPAddress(hWnd, 0, 0U, 0, ipFirst, ipLast, subNetMask, ref freeIpaddress, ieFlags) : m_S7DwNetIe.SearchForFreeIPAddress(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ipFirst, ipLast, subNetMask, ref freeIpaddress, ieFlags);
            // The found address is written whenever the wrapper returned one, independent of
            // result or dynamic mode, unlike GetMacAddress.
            if (freeIpaddress != null)
            {
                ipAddress.InternetProtocolAddress = freeIpaddress;
            }
            return result;
        }

        /// <summary>
        /// Checks whether the address and mask held in ipAddress are free on the network. Both must
        /// be set.
        /// </summary>
        public int CheckIsIpAddressFree(DynamicModeManager dynamicMode, IOamInternetProtocolAddress ipAddress, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::CheckIsIPAddressFree()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (ipAddress == null || ipAddress.InternetProtocolAddress == null || ipAddress.LocalIpv4SubnetMask == null)
            {
                return 20754;
            }
            byte[] addressBytes = ipAddress.InternetProtocolAddress.GetAddressBytes();
            byte[] subnetMaskBytes = ipAddress.LocalIpv4SubnetMask.GetAddressBytes();
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.CheckIsIPAddressFree(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, addressBytes, subnetMaskBytes, ieFlags);
            }
            return m_S7DwNetIe.CheckIsIPAddressFree(hWnd, 0, 0U, 0, addressBytes, subnetMaskBytes, ieFlags);
        }

        /// <summary>
        /// Resolves an IP address to a MAC and stores it in macAddress.MacAddress.
        /// </summary>
        public int GetMacAddress(DynamicModeManager dynamicMode, IPAddress ipAddress, IOamMacAddress macAddress, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::GetMacAddress()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (ipAddress == null || macAddress == null)
            {
                return 20754;
            }
            byte[] macAddressBytes = null;
            int result = (dynamicMode == null) ? m_S7DwNetIe.GetMacAddress(hWnd, 0, 0U, 0, ipAddress, ref macAddressBytes, ieFlags) : m_S7DwNetIe.GetMacAddress(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ipAddress, ref macAddressBytes, ieFlags);
            // For dynamic modes other than 1, the MAC is not written back. For a null manager or
            // mode 1 it is written only when result is 0.
            if (dynamicMode != null && dynamicMode.DynamicMode != 1)
            {
                return result;
            }
            if (result == 0)
            {
                macAddress.MacAddress = macAddressBytes;
            }
            return result;
        }

        /// <summary>
        /// Adds an IP address for the local programming device. Only ipAddress is required, and a
        /// null subNetMask is passed on unchanged.
        /// </summary>
        public int SearchAndCreateIpAddressForPg(DynamicModeManager dynamicMode, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::SearchAndCreateIpAddressForPG()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (ipAddress == null)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.SearchAndCreateIpAddressForPG(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ipAddress, subNetMask, ieFlags);
            }
            return m_S7DwNetIe.SearchAndCreateIpAddressForPG(hWnd, 0, 0U, 0, ipAddress, subNetMask, ieFlags);
        }

        /// <summary>
        /// Checks reachability of ipAddress. As above, subNetMask may be null and is forwarded as
        /// is.
        /// </summary>
        public int IsReachable(DynamicModeManager dynamicMode, IPAddress ipAddress, IPAddress subNetMask, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::IsReachable()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (ipAddress == null)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.IsReachable(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, ipAddress, subNetMask, ieFlags);
            }
            return m_S7DwNetIe.IsReachable(hWnd, 0, 0U, 0, ipAddress, subNetMask, ieFlags);
        }

        /// <summary>
        /// Removes an entry from the programming device's address list by index.
        /// </summary>
        public int DeletePgIpAddress(DynamicModeManager dynamicMode, uint listIndex, uint ieFlags)
        {
            m_Trace.Trace("S7NetIe::DeletePgIpAddress()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // listIndex must be 0 to 255. For example, 256U is rejected before any wrapper call.
            if (listIndex > 255U)
            {
                return 20754;
            }
            if (dynamicMode != null)
            {
                return m_S7DwNetIe.DeletePgIpAddress(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, listIndex, ieFlags);
            }
            return m_S7DwNetIe.DeletePgIpAddress(hWnd, 0, 0U, 0, listIndex, ieFlags);
        }

        /// <summary>
        /// Fills a buffer the caller has allocated. It is not passed by ref, so its size is fixed
        /// by the caller, and readBytes reports how much the wrapper wrote.
        /// </summary>
        public int GetAdapterInfo(DynamicModeManager dynamicMode, byte[] resultBuffer, uint ieFlags, ref int readBytes)
        {
            m_Trace.Trace("S7NetIe::GetAdapterInfo()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            if (resultBuffer == null || resultBuffer.Length == 0)
            {
                return 20754;
            }
            int result = (dynamicMode == null) ? m_S7DwNetIe.GetAdapterInfo(hWnd, 0, 0U, 0, resultBuffer, ieFlags, ref readBytes) : m_S7DwNetIe.GetAdapterInfo(hWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, resultBuffer, ieFlags, ref readBytes);
            // A too-small buffer reported through Results replaces the wrapper's result with
            // 20501.
            if (m_S7DwNetIe.Results.ResultBufferTooSmall)
            {
                result = 20501;
            }
            return result;
        }

        /// <summary>
        /// Reads the programming device's address list as five parallel arrays and turns each index
        /// into one item in container.
        /// </summary>
        public int GetPgIpAddressList(DynamicModeManager dynamicMode, IOamItemContainer<IOamPgIpAddressItem> container)
        {
            m_Trace.Trace("S7NetIe::GetIpAddressList");
            int result;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // A null container returns 274 rather than the 20754 that the other methods use.
            if (container == null)
            {
                return 274;
            }
            IPAddress[] autoAddressList = null;
            IPAddress[] networkAddressList = null;
            IPAddress[] autoSubnetMaskList = null;
            IPAddress[] startAutoAddressList = null;
            IPAddress[] endAutoAddressList = null;
            // These two fixed values are passed unchanged to the wrapper on both paths.
            int reserved = 287;
            int reserved2 = 16800;
            int count = 0;
            if (dynamicMode == null)
            {
                result = m_S7DwNetIe.GetPgIpAddressList(hWnd, ref count, 0, 0U, 0, reserved, reserved2, ref autoAddressList, ref networkAddressList, ref autoSubnetMaskList, ref startAutoAddressList, ref endAutoAddressList);
            }
            else
            {
                result = m_S7DwNetIe.GetPgIpAddressList(hWnd, ref count, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, reserved, reserved2, ref autoAddressList, ref networkAddressList, ref autoSubnetMaskList, ref startAutoAddressList, ref endAutoAddressList);
            }
            if ((dynamicMode == null || dynamicMode.DynamicMode == 1) && result == 0)
            {
                // count is the number reported by the native layer; each of the five arrays must
                // hold at least that many entries, or indexing throws. One container item is
                // created per entry, so repeated calls append rather than replace.
                for (int i = 0; i < count; i++)
                {
                    IOamPgIpAddressItem oamPgIpAddressItem = container.CreateItem();
                    oamPgIpAddressItem.AutoAddress = autoAddressList[i];
                    oamPgIpAddressItem.NetworkAddress = networkAddressList[i];
                    oamPgIpAddressItem.AutoSubnetMask = autoSubnetMaskList[i];
                    oamPgIpAddressItem.StartAutoAddress = startAutoAddressList[i];
                    oamPgIpAddressItem.EndAutoAddress = endAutoAddressList[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Static pass-through to the S7DWNetIe setting. It needs no instance or connection, and
        /// the wrapper's result is returned unchanged.
        /// </summary>
        public static int SetOpenTcpConnections(bool bActivated)
        {
            return S7DWNetIe.SetOpenTCPConnections(bActivated);
        }

        /// <summary>
        /// Shared by all instance methods for call tracing. The static methods do not use it.
        /// </summary>
        private S7Trace m_Trace;

        /// <summary>
        /// Created once in the constructor and never replaced. Its Results property is read after
        /// some calls to map flags to return codes.
        /// </summary>
        private S7DWNetIe m_S7DwNetIe;
    }
}
