// Stand-in for the driver wrapper assembly: S7DWParameterAccess, the PG/PC parameter database.
// Works on the parameter store of the simulated plant (S7DWPcStation.cs) instead of the registry.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// Sections: "LogDevices\dev" (value NetType, defaults in "LogDevices\dev\Defaults"),
    /// "LogNames\name", "Boards\board" (DeviceId, NetType, HardwareId, HardwareInstanceId, BoardMap,
    /// State, list Info; configurations in "Boards\board\config" with Protocol, L4Protocol, Unit),
    /// "Protocols\protocol" (lists "Baudrates\profile" and others), "Lldp\service", "Settings"
    /// (UsbPrommer, L7Timeout).
    /// </summary>
    public class S7DWParameterAccess
    {
        private const string LOG_DEVICES = "LogDevices";
        private const string BOARDS = "Boards";
        private const string PROTOCOLS = "Protocols";
        private const string BOARD_NEEDS_INIT = "4";
        private const string BOARD_RUNNING = "2";
        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public S7DWParameterAccess()
        {
        }

        /// <summary>
        /// Reads a value of a section; OA_ENODEVICE without the section, 276 without the value.
        /// </summary>
        private static int GetValue(string path, string parameter, ref string resultValue)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                string value = section.Get(parameter);
                if (value == null)
                {
                    return S7DWPlant.ERROR_NOT_FOUND;
                }
                resultValue = value;
                return 0;
            }
        }

        private static int DelValue(string path, string parameter)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                int i = section.IndexOf(parameter);
                if (i < 0)
                {
                    return S7DWPlant.ERROR_NOT_FOUND;
                }
                section.Values.RemoveAt(i);
                return 0;
            }
        }

        /// <summary>
        /// The name of the index-th section below path whose value filter (when given) is filterValue.
        /// </summary>
        private static int EnumChild(string path, string filter, string filterValue, int index, ref string name)
        {
            lock (S7DWPlant.Sync)
            {
                List<S7DWParamSection> children = S7DWPlant.Children(path);
                if (filter != null)
                {
                    children = children.FindAll(s => string.Equals(s.Get(filter), filterValue, StringComparison.OrdinalIgnoreCase));
                }
                if (index < 0 || index >= children.Count)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                name = S7DWPlant.NameOf(children[index]);
                return 0;
            }
        }

        /// <summary>
        /// The index-th value of a section.
        /// </summary>
        private static int EnumValue(string path, int index, ref string resultParameter, ref string resultValue)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                if (index < 0 || index >= section.Values.Count)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                resultParameter = section.Values[index].Key;
                resultValue = section.Values[index].Value;
                return 0;
            }
        }

        /// <summary>
        /// The index-th item of the list held in a value of a section.
        /// </summary>
        private static int EnumItem(string path, string name, int index, ref string resultValue)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                string item = section.Item(name, index);
                if (item == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                resultValue = item;
                return 0;
            }
        }

        /// <summary>
        /// The board section of that name and device id; null when there is none. Callers hold Sync.
        /// </summary>
        private static S7DWParamSection FindBoard(string boardName, string deviceId)
        {
            S7DWParamSection board = S7DWPlant.Section(BOARDS + "\\" + boardName, false);
            return board != null && string.Equals(board.Get("DeviceId"), deviceId, StringComparison.OrdinalIgnoreCase) ? board : null;
        }

        public int S7LogDeviceGetValue(string logDevice, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetValue()");
            int ret = GetValue(LOG_DEVICES + "\\" + logDevice, parameter, ref resultValue);
            if (ret == S7DWPlant.ERROR_NOT_FOUND)
            {
                ret = GetValue(LOG_DEVICES + "\\" + logDevice + "\\Defaults", parameter, ref resultValue);
                ret = ret == 0 ? 0 : S7DWPlant.ERROR_NOT_FOUND;
            }
            return ret;
        }

        public int S7LogDeviceSetValue(string logDevice, string parameter, string value)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceSetValue()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(LOG_DEVICES + "\\" + logDevice, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                section.Set(parameter, value);
                return 0;
            }
        }

        /// <summary>
        /// Removes the value, so the log device's default (if any) applies again.
        /// </summary>
        public int S7LogDeviceDelValue(string logDevice, string parameter)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceDelValue()");
            return DelValue(LOG_DEVICES + "\\" + logDevice, parameter);
        }

        /// <summary>
        /// Enumerates the log devices of a net type (all of them for an empty net type).
        /// </summary>
        public int S7LogDeviceGetEnum(string netType, int valueIndex, ref string resultLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetEnum()");
            return EnumChild(LOG_DEVICES, string.IsNullOrEmpty(netType) ? null : "NetType", netType, valueIndex, ref resultLogDevice);
        }

        public int S7LogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetEnumValue()");
            return EnumValue(LOG_DEVICES + "\\" + logDevice, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Copies a log device (its values) to a new temporary log device.
        /// </summary>
        public int S7LogDeviceCreateTmp(string logDevice, ref string tempLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceCreateTmp()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection source = S7DWPlant.Section(LOG_DEVICES + "\\" + logDevice, false);
                if (source == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                string name = logDevice + "_TMP" + S7DWPlant.Data.NextTemporary++;
                S7DWParamSection copy = S7DWPlant.Section(LOG_DEVICES + "\\" + name, true);
                copy.Temporary = true;
                copy.Values.AddRange(source.Values);
                tempLogDevice = name;
                return 0;
            }
        }

        public int S7LogDeviceDelTmp(string tempLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceDelTmp()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(LOG_DEVICES + "\\" + tempLogDevice, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                if (!section.Temporary)
                {
                    return (int) Error.OA_EINVAL;
                }
                S7DWPlant.Data.Parameters.Remove(section);
                return 0;
            }
        }

        public int S7LogNameGetValue(string logName, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogNameGetValue()");
            return GetValue("LogNames\\" + logName, parameter, ref resultValue);
        }

        public int S7LogNameGetEnum(int valueIndex, ref string resultLogName)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogNameGetEnum()");
            return EnumChild("LogNames", null, null, valueIndex, ref resultLogName);
        }

        public int EnumInstBoard(int valueIndex, ref string boardName, ref string deviceId, ref string netType, ref string hardwareId, ref string hardwareInstanceId, ref string boardMap, ref int state)
        {
            m_Trace.Trace("S7DWParameterAccess::EnumInstBoard()");
            lock (S7DWPlant.Sync)
            {
                List<S7DWParamSection> boards = S7DWPlant.Children(BOARDS);
                if (valueIndex < 0 || valueIndex >= boards.Count)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                S7DWParamSection board = boards[valueIndex];
                boardName = S7DWPlant.NameOf(board);
                deviceId = board.Get("DeviceId");
                netType = board.Get("NetType");
                hardwareId = board.Get("HardwareId");
                hardwareInstanceId = board.Get("HardwareInstanceId");
                boardMap = board.Get("BoardMap");
                int.TryParse(board.Get("State"), out state);
                return 0;
            }
        }

        public int EnumConfiguration(int iValue, string boardName, string boardMap, string deviceId, string hardwareInstanceId, ref string configuration, ref string protocolType, ref string l4Protocol, ref string unit)
        {
            m_Trace.Trace("S7DWParameterAccess::EnumConfiguration()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = FindBoard(boardName, deviceId);
                if (board == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                List<S7DWParamSection> configurations = S7DWPlant.Children(board.Path);
                if (iValue < 0 || iValue >= configurations.Count)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                S7DWParamSection config = configurations[iValue];
                configuration = S7DWPlant.NameOf(config);
                protocolType = config.Get("Protocol");
                l4Protocol = config.Get("L4Protocol");
                unit = config.Get("Unit");
                return 0;
            }
        }

        /// <summary>
        /// Reads item infoType of the board's Info list.
        /// </summary>
        public int GetBoardInfo(int infoType, string boardName, string boardMap, string deviceId, string hardwareInstanceId, ref string value)
        {
            m_Trace.Trace("S7DWParameterAccess::GetBoardInfo()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = FindBoard(boardName, deviceId);
                if (board == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                string item = board.Item("Info", infoType);
                if (item == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                value = item;
                return 0;
            }
        }

        /// <summary>
        /// Reinitializes the boards: those whose driver needs it (state 4) run again (state 2).
        /// </summary>
        public int ScanBoards()
        {
            m_Trace.Trace("S7DWParameterAccess::ScanBoards()");
            lock (S7DWPlant.Sync)
            {
                foreach (S7DWParamSection board in S7DWPlant.Children(BOARDS))
                {
                    if (board.Get("State") == BOARD_NEEDS_INIT)
                    {
                        board.Set("State", BOARD_RUNNING);
                    }
                }
                return 0;
            }
        }

        public int PgSpLldpGetValue(string serviceId, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpLldpGetValue()");
            return GetValue("Lldp\\" + serviceId, parameter, ref resultValue);
        }

        public int PgSpLldpSetValue(string serviceId, string parameter, string value)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpLldpSetValue()");
            S7DWPlant.SetParameter("Lldp\\" + serviceId, parameter, value);
            return 0;
        }

        public int PgSpLldpDelValue(string serviceId, string parameter)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpLldpDelValue()");
            return DelValue("Lldp\\" + serviceId, parameter);
        }

        public int PgSpBoardGetEnum(int valueIndex, ref string resultDeviceId)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpBoardGetEnum()");
            lock (S7DWPlant.Sync)
            {
                List<S7DWParamSection> boards = S7DWPlant.Children(BOARDS);
                if (valueIndex < 0 || valueIndex >= boards.Count)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                resultDeviceId = boards[valueIndex].Get("DeviceId");
                return 0;
            }
        }

        public int PgSpBoardGetEnumValue(string deviceId, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpBoardGetEnumValue()");
            S7DWParamSection board;
            lock (S7DWPlant.Sync)
            {
                board = S7DWPlant.Children(BOARDS).Find(s => string.Equals(s.Get("DeviceId"), deviceId, StringComparison.OrdinalIgnoreCase));
            }
            if (board == null)
            {
                return (int) Error.OA_ENODEVICE;
            }
            return EnumValue(board.Path, valueIndex, ref resultParameter, ref resultValue);
        }

        public int PgSpBoardGetEnumValueCollection(string boardName, string parameterPath, int valueIndex, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpBoardGetEnumValueCollection()");
            return EnumItem(BOARDS + "\\" + boardName, parameterPath, valueIndex, ref resultValue);
        }

        public int PgSpProtocolGetEnum(int valueIndex, ref string resultProtocol)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnum()");
            return EnumChild(PROTOCOLS, null, null, valueIndex, ref resultProtocol);
        }

        public int PgSpProtocolGetEnumValue(string protocolName, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumValue()");
            return EnumValue(PROTOCOLS + "\\" + protocolName, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Enumerates the protocol's list "Baudrates\profile".
        /// </summary>
        public int PgSpProtocolGetEnumBaudrate(string protocol, string profile, int valueIndex, ref string resultBaudrate)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumBaudrate()");
            return EnumItem(PROTOCOLS + "\\" + protocol, "Baudrates\\" + profile, valueIndex, ref resultBaudrate);
        }

        public int PgSpProtocolGetEnumValueCollection(string protocolName, string parameterPath, int valueIndex, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumValueCollection()");
            return EnumItem(PROTOCOLS + "\\" + protocolName, parameterPath, valueIndex, ref resultValue);
        }

        public int PgSpDefLogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpDefLogDeviceGetEnumValue()");
            return EnumValue(LOG_DEVICES + "\\" + logDevice + "\\Defaults", valueIndex, ref resultParameter, ref resultValue);
        }

        public int PgSpGetUsbPrommerRegString(ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpGetUsbPrommerRegString()");
            return GetValue("Settings", "UsbPrommer", ref resultValue);
        }

        public int PgSpGetDefaultL7Timeout(ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpGetDefaultL7Timeout()");
            return GetValue("Settings", "L7Timeout", ref resultValue);
        }

        /// <summary>
        /// An OS culture name ("de-DE") gives the English name of its language ("German");
        /// a name the framework's culture data does not know gives OA_EINVAL.
        /// </summary>
        public int ConvertLanguageOsToSTEP7(string osLang, ref string step7Lang)
        {
            m_Trace.Trace("S7DWParameterAccess::ConvertLanguageOsToSTEP7()");
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(osLang);
            }
            catch (CultureNotFoundException)
            {
                return (int) Error.OA_EINVAL;
            }
            while (!culture.IsNeutralCulture && !culture.Equals(culture.Parent))
            {
                culture = culture.Parent;
            }
            if (culture.Equals(CultureInfo.InvariantCulture) || culture.LCID == 0x1000)
            {
                return (int) Error.OA_EINVAL;
            }
            step7Lang = culture.EnglishName;
            return 0;
        }

        /// <summary>
        /// True when a board's driver is stopped and needs a reinitialization (state 4).
        /// </summary>
        public bool HasUninitializedAdapters()
        {
            m_Trace.Trace("S7DWParameterAccess::HasUninitializedAdapters()");
            lock (S7DWPlant.Sync)
            {
                return S7DWPlant.Children(BOARDS).Exists(s => s.Get("State") == BOARD_NEEDS_INIT);
            }
        }

        /// <summary>
        /// Parameters can be saved while no connection uses the interfaces and no server is open.
        /// </summary>
        public bool CanSaveParameter()
        {
            m_Trace.Trace("S7DWParameterAccess::CanSaveParameter()");
            lock (S7DWPlant.Sync)
            {
                return S7DWPlant.Data.OpenConnections.Count == 0 && S7DWPlant.Data.ServerUsers == 0;
            }
        }

        public int OpenServer()
        {
            m_Trace.Trace("S7DWParameterAccess::OpenServer()");
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.ServerUsers++;
                return 0;
            }
        }

        public void CloseServer()
        {
            m_Trace.Trace("S7DWParameterAccess::CloseServer()");
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.ServerUsers = Math.Max(0, S7DWPlant.Data.ServerUsers - 1);
            }
        }
    }
}
