// Stand-in for the driver wrapper assembly: S7DWParameterAccess.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWParameterAccess
    {
        public S7DWParameterAccess()
        {
        }
        public int S7LogDeviceGetValue(string logDevice, string parameter, ref string resultValue)
        {
            return default;
        }
        public int S7LogDeviceSetValue(string logDevice, string parameter, string value)
        {
            return default;
        }
        public int S7LogDeviceDelValue(string logDevice, string parameter)
        {
            return default;
        }
        public int S7LogDeviceGetEnum(string netType, int valueIndex, ref string resultLogDevice)
        {
            return default;
        }
        public int S7LogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            return default;
        }
        public int S7LogDeviceCreateTmp(string logDevice, ref string tempLogDevice)
        {
            return default;
        }
        public int S7LogDeviceDelTmp(string tempLogDevice)
        {
            return default;
        }
        public int S7LogNameGetValue(string logName, string parameter, ref string resultValue)
        {
            return default;
        }
        public int S7LogNameGetEnum(int valueIndex, ref string resultLogName)
        {
            return default;
        }
        public int EnumInstBoard(int valueIndex, ref string boardName, ref string deviceId, ref string netType, ref string hardwareId, ref string hardwareInstanceId, ref string boardMap, ref int state)
        {
            return default;
        }
        public int EnumConfiguration(int iValue, string boardName, string boardMap, string deviceId, string hardwareInstanceId, ref string configuration, ref string protocolType, ref string l4Protocol, ref string unit)
        {
            return default;
        }
        public int GetBoardInfo(int infoType, string boardName, string boardMap, string deviceId, string hardwareInstanceId, ref string value)
        {
            return default;
        }
        public int ScanBoards()
        {
            return default;
        }
        public int PgSpLldpGetValue(string serviceId, string parameter, ref string resultValue)
        {
            return default;
        }
        public int PgSpLldpSetValue(string serviceId, string parameter, string value)
        {
            return default;
        }
        public int PgSpLldpDelValue(string serviceId, string parameter)
        {
            return default;
        }
        public int PgSpBoardGetEnum(int valueIndex, ref string resultDeviceId)
        {
            return default;
        }
        public int PgSpBoardGetEnumValue(string deviceId, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            return default;
        }
        public int PgSpBoardGetEnumValueCollection(string boardName, string parameterPath, int valueIndex, ref string resultValue)
        {
            return default;
        }
        public int PgSpProtocolGetEnum(int valueIndex, ref string resultProtocol)
        {
            return default;
        }
        public int PgSpProtocolGetEnumValue(string protocolName, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            return default;
        }
        public int PgSpProtocolGetEnumBaudrate(string protocol, string profile, int valueIndex, ref string resultBaudrate)
        {
            return default;
        }
        public int PgSpProtocolGetEnumValueCollection(string protocolName, string parameterPath, int valueIndex, ref string resultValue)
        {
            return default;
        }
        public int PgSpDefLogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter, ref string resultValue)
        {
            return default;
        }
        public int PgSpGetUsbPrommerRegString(ref string resultValue)
        {
            return default;
        }
        public int PgSpGetDefaultL7Timeout(ref string resultValue)
        {
            return default;
        }
        public int ConvertLanguageOsToSTEP7(string osLang, ref string step7Lang)
        {
            return default;
        }
        public bool HasUninitializedAdapters()
        {
            return default;
        }
        public bool CanSaveParameter()
        {
            return default;
        }
        public int OpenServer()
        {
            return default;
        }
        public void CloseServer()
        {
        }
    }
}
