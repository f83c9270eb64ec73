// Stand-in for the driver wrapper assembly: S7DWParameterAccess, the PG/PC parameter database.
// Works on the parameter store of the simulated plant (S7DWPcStation.cs) instead of the registry.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// Sections: "LogDevices\dev" (NetType; defaults in "LogDevices\dev\Defaults"), "LogNames\name",
    /// "Boards\board" (DeviceId, NetType, HardwareId, HardwareInstanceId, BoardMap, State, list
    /// Info; configurations "Boards\board\config" with Protocol, L4Protocol, Unit),
    /// "Protocols\protocol" (lists such as "Baudrates\profile"), "Lldp\service", "Settings"
    /// (UsbPrommer, L7Timeout). An unknown section gives OA_ENODEVICE, an unknown value 276, an
    /// index past the end 61.
    /// </summary>
    public class S7DWParameterAccess
    {
        private const string DEVICES = "LogDevices\\";
        private const string BOARDS = "Boards";
        private const string PROTOCOLS = "Protocols\\";
        private const string BOARD_NEEDS_INIT = "4";
        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public S7DWParameterAccess()
        {
        }

        /// <summary>
        /// Reads value name of a section, or (index given) item index of the list it holds.
        /// </summary>
        private static int Read(string path, string name, int? index, ref string result)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                if (section == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                string value = index == null ? section.Get(name) : section.Item(name, index.Value);
                if (value == null)
                {
                    return index == null ? S7DWPlant.ERROR_NOT_FOUND : S7DWPlant.ERROR_NO_DATA;
                }
                result = value;
                return 0;
            }
        }

        private static int DelValue(string path, string parameter)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(path, false);
                int i = section == null ? -1 : section.IndexOf(parameter);
                if (i >= 0)
                {
                    section.Values.RemoveAt(i);
                }
                return section == null ? (int) Error.OA_ENODEVICE : i < 0 ? S7DWPlant.ERROR_NOT_FOUND : 0;
            }
        }

        /// <summary>
        /// The index-th value of the section (at path, or the given one).
        /// </summary>
        private static int EnumValue(string path, S7DWParamSection section, int index, ref string resultParameter, ref string resultValue)
        {
            lock (S7DWPlant.Sync)
            {
                section = section ?? S7DWPlant.Section(path, false);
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
        /// The index-th of the given sections; null past the end.
        /// </summary>
        private static S7DWParamSection At(List<S7DWParamSection> sections, int index)
        {
            return index >= 0 && index < sections.Count ? sections[index] : null;
        }

        private static int EnumChild(string path, int index, ref string name)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection child = At(S7DWPlant.Children(path), index);
                if (child == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                name = S7DWPlant.NameOf(child);
                return 0;
            }
        }

        /// <summary>
        /// The board with that name and device id, or (name null) the first with that device id.
        /// Callers hold Sync.
        /// </summary>
        private static S7DWParamSection FindBoard(string boardName, string deviceId)
        {
            return S7DWPlant.Children(BOARDS).Find(s => (boardName == null || string.Equals(S7DWPlant.NameOf(s), boardName, StringComparison.OrdinalIgnoreCase)) && string.Equals(s.Get("DeviceId"), deviceId, StringComparison.OrdinalIgnoreCase));
        }

        public int S7LogDeviceGetValue(string logDevice, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetValue()");
            int ret = Read(DEVICES + logDevice, parameter, null, ref resultValue);
            if (ret == S7DWPlant.ERROR_NOT_FOUND && Read(DEVICES + logDevice + "\\Defaults", parameter, null, ref resultValue) == 0)
            {
                ret = 0;
            }
            return ret;
        }

        public int S7LogDeviceSetValue(string logDevice, string parameter, string value)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceSetValue()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(DEVICES + logDevice, false);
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
            return DelValue(DEVICES + logDevice, parameter);
        }

        /// <summary>
        /// Enumerates the log devices of a net type (all of them for an empty net type).
        /// </summary>
        public int S7LogDeviceGetEnum(string netType, int valueIndex, ref string resultLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetEnum()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection device = At(S7DWPlant.Children("LogDevices").FindAll(s => string.IsNullOrEmpty(netType) || string.Equals(s.Get("NetType"), netType, StringComparison.OrdinalIgnoreCase)), valueIndex);
                if (device == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
                resultLogDevice = S7DWPlant.NameOf(device);
                return 0;
            }
        }

        public int S7LogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceGetEnumValue()");
            return EnumValue(DEVICES + logDevice, null, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Copies a log device (its values) to a new temporary log device.
        /// </summary>
        public int S7LogDeviceCreateTmp(string logDevice, ref string tempLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceCreateTmp()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection source = S7DWPlant.Section(DEVICES + logDevice, false);
                if (source == null)
                {
                    return (int) Error.OA_ENODEVICE;
                }
                tempLogDevice = logDevice + "_TMP" + S7DWPlant.Data.NextTemporary++;
                S7DWParamSection copy = S7DWPlant.Section(DEVICES + tempLogDevice, true);
                copy.Temporary = true;
                copy.Values.AddRange(source.Values);
                return 0;
            }
        }

        /// <summary>
        /// Deletes a temporary log device; OA_EINVAL for one that is not temporary.
        /// </summary>
        public int S7LogDeviceDelTmp(string tempLogDevice)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogDeviceDelTmp()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection section = S7DWPlant.Section(DEVICES + tempLogDevice, false);
                if (section == null || !section.Temporary)
                {
                    return section == null ? (int) Error.OA_ENODEVICE : (int) Error.OA_EINVAL;
                }
                S7DWPlant.Data.Parameters.Remove(section);
                return 0;
            }
        }

        public int S7LogNameGetValue(string logName, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogNameGetValue()");
            return Read("LogNames\\" + logName, parameter, null, ref resultValue);
        }

        public int S7LogNameGetEnum(int valueIndex, ref string resultLogName)
        {
            m_Trace.Trace("S7DWParameterAccess::S7LogNameGetEnum()");
            return EnumChild("LogNames", valueIndex, ref resultLogName);
        }

        public int EnumInstBoard(int valueIndex, ref string boardName, ref string deviceId, ref string netType, ref string hardwareId, ref string hardwareInstanceId, ref string boardMap, ref int state)
        {
            m_Trace.Trace("S7DWParameterAccess::EnumInstBoard()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = At(S7DWPlant.Children(BOARDS), valueIndex);
                if (board == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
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
                S7DWParamSection config = At(S7DWPlant.Children(board.Path), iValue);
                if (config == null)
                {
                    return S7DWPlant.ERROR_NO_DATA;
                }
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
                return board == null ? (int) Error.OA_ENODEVICE : Read(board.Path, "Info", infoType, ref value);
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
                foreach (S7DWParamSection board in S7DWPlant.Children(BOARDS).FindAll(s => s.Get("State") == BOARD_NEEDS_INIT))
                {
                    board.Set("State", "2");
                }
                return 0;
            }
        }

        public int PgSpLldpGetValue(string serviceId, string parameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpLldpGetValue()");
            return Read("Lldp\\" + serviceId, parameter, null, ref resultValue);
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
            string name = null;
            int ret = EnumChild(BOARDS, valueIndex, ref name);
            return ret != 0 ? ret : Read(BOARDS + "\\" + name, "DeviceId", null, ref resultDeviceId);
        }

        public int PgSpBoardGetEnumValue(string deviceId, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpBoardGetEnumValue()");
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = FindBoard(null, deviceId);
                return board == null ? (int) Error.OA_ENODEVICE : EnumValue(null, board, valueIndex, ref resultParameter, ref resultValue);
            }
        }

        public int PgSpBoardGetEnumValueCollection(string boardName, string parameterPath, int valueIndex, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpBoardGetEnumValueCollection()");
            return Read(BOARDS + "\\" + boardName, parameterPath, valueIndex, ref resultValue);
        }

        public int PgSpProtocolGetEnum(int valueIndex, ref string resultProtocol)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnum()");
            return EnumChild("Protocols", valueIndex, ref resultProtocol);
        }

        public int PgSpProtocolGetEnumValue(string protocolName, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumValue()");
            return EnumValue(PROTOCOLS + protocolName, null, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Enumerates the protocol's list "Baudrates\profile".
        /// </summary>
        public int PgSpProtocolGetEnumBaudrate(string protocol, string profile, int valueIndex, ref string resultBaudrate)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumBaudrate()");
            return Read(PROTOCOLS + protocol, "Baudrates\\" + profile, valueIndex, ref resultBaudrate);
        }

        public int PgSpProtocolGetEnumValueCollection(string protocolName, string parameterPath, int valueIndex, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpProtocolGetEnumValueCollection()");
            return Read(PROTOCOLS + protocolName, parameterPath, valueIndex, ref resultValue);
        }

        public int PgSpDefLogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpDefLogDeviceGetEnumValue()");
            return EnumValue(DEVICES + logDevice + "\\Defaults", null, valueIndex, ref resultParameter, ref resultValue);
        }

        public int PgSpGetUsbPrommerRegString(ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpGetUsbPrommerRegString()");
            return Read("Settings", "UsbPrommer", null, ref resultValue);
        }

        public int PgSpGetDefaultL7Timeout(ref string resultValue)
        {
            m_Trace.Trace("S7DWParameterAccess::PgSpGetDefaultL7Timeout()");
            return Read("Settings", "L7Timeout", null, ref resultValue);
        }

        /// <summary>
        /// An OS culture name ("de-DE") gives the English name of its language ("German"); a name
        /// the framework's culture data does not know gives OA_EINVAL.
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
            }
            return 0;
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
