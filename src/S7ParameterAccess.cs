using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    ///     Implementation of S7Parameter Database Access
    /// Used to access Windows registry entries
    /// </summary>
    public class S7ParameterAccess : IDisposable
    {
        /// <summary>
        /// Every method forwards to this one wrapper instance, made once in the constructor and
        /// never replaced.
        /// </summary>
        readonly S7DWParameterAccess m_S7DwParamAccess;

        /// <summary>
        ///     Does the construction of PAD Class
        /// <Remarks>
        /// We only have one version of constructor because we have in .net only one way
        /// to do correct memory management.
        /// So we don't want a constructor which will not manage all unmanaged memory
        /// for us.
        /// </Remarks>
        /// </summary>
        public S7ParameterAccess()
        {
            m_S7DwParamAccess = new S7DWParameterAccess();
        }
        /// <summary>
        ///     I don't have found out if the member of this class are managed
        /// or unmanaged.
        /// <remarks>
		/// In case unmanage, work as a class composition: 
		/// -'The composing class controls the lifetime of the nested (=also disposable) class
		///instance.' 
		/// If they are managed, we don't need to do anything.
        /// </remarks>
        /// </summary>
        public void Dispose()
        {
            // Only finalization is suppressed; the wrapper object is not disposed here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
		///     Reads a value from a specified log device. 
		/// </summary>
        /// <param name="logDevice">The log device to read the parameter from. The name of the log device
		///    </param>
		/// <param name="parameter">read from the log device. </param>
		/// <param name="resultValue">resultValue The value read from this parameter. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		/// </returns>
        public int S7LogDeviceGetValue(string logDevice, string parameter, ref string resultValue)
        {
            // A missing device name returns OA_ENODENAME, while a missing parameter name returns
            // OA_EINVAL, so callers can tell the two apart.
            if (string.IsNullOrEmpty(logDevice))
                return (int) Error.OA_ENODENAME;

            if (string.IsNullOrEmpty(parameter))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.S7LogDeviceGetValue(logDevice, parameter, ref resultValue);
        }
        /// <summary>
        ///     Writes a value to a specified log device. 
        /// </summary>
        ///<param name="logDevice">The log device to write the parameter to. The name of the log device
        ///    is specified as a normal C character string.</param>
        ///<param name="parameter">The name of the parameter to write to the log device. </param>
        ///<param name="value">The value written to the specified parameter. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///</returns>
        public int S7LogDeviceSetValue(string logDevice, string parameter, string value)
        {
            // All three strings must be non-empty; an empty value is refused, so this call cannot
            // write an empty string. Use S7LogDeviceDelValue to reset a value.
            if (string.IsNullOrEmpty(logDevice))
                return (int) Error.OA_ENODENAME;

            if (string.IsNullOrEmpty(parameter))
                return (int) Error.OA_EINVAL;

            if (string.IsNullOrEmpty(value))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.S7LogDeviceSetValue(logDevice, parameter, value);
        }

        /// <summary>
        ///     Resets a value to default. 
        /// </summary>
        ///<param name="logDevice">The log device the parameter is specified. The name of the log device
        ///    is specified as a normal C character string.</param>
        ///<param name="parameter">The name of the parameter to be deleted from the log device. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
        ///</returns>
        public int S7LogDeviceDelValue(string logDevice, string parameter)
        {
            // Checks run in the same order as in the getter: the device name first, then the
            // parameter.
            if (string.IsNullOrEmpty(logDevice))
                return (int) Error.OA_ENODENAME;

            if (string.IsNullOrEmpty(parameter))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.S7LogDeviceDelValue(logDevice, parameter);
        }

        /// <summary>
        ///     Enumerates log devices configured in the registry. 
        /// </summary>
        ///<param name="netType">netType Specifies whether a MPI Log Device (="MPI") or a Network Log Device (="NET") is enumerated.</param>
        ///<param name="valueIndex">The running index (from zero). </param>
        /// <param name="resultLogDevice">the name of the log device is written to this parameter.
        /// </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///</returns>
        public int S7LogDeviceGetEnum(string netType, int valueIndex, ref string resultLogDevice)
        {
            // Neither netType nor the index is checked here; the wrapper decides what an unknown
            // type or an index past the end returns.
            return m_S7DwParamAccess.S7LogDeviceGetEnum(netType, valueIndex, ref resultLogDevice);
        }

        /// <summary>
        ///     Enumerates the values of a specified log device. 
        /// </summary>
        ///<param name="logDevice">The name of the log device for enumeration</param>
        ///<param name="valueIndex">The running index of the enumeration (from zero). </param>
        /// <param name="resultParameter">the name of the parameter of the log device is written to this parameter. </param>
        ///  <param name="resultValue">the value of the parameter is written to this parameter.
        /// </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///</returns>
        public int S7LogDeviceGetEnumValue(string logDevice, int valueIndex, ref string resultParameter,
            ref string resultValue)
        {
            // Only the device name is checked; the index is passed through, so the wrapper reports
            // the end of the list.
            if (string.IsNullOrEmpty(logDevice))
                return (int) Error.OA_ENODENAME;

            return m_S7DwParamAccess.S7LogDeviceGetEnumValue(logDevice, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        ///     Creates a temporary log device for the specified log device. 
        /// </summary>
        ///<param name="logDevice">Name of new (non existing) log device.</param>
        ///<param name="tempLogDevice">The name of an existing log device used as patern for new log device. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///     OA_EISCONN			Max. number of temporary log-device exceeded
		///     OA_EEXIST			Log device already exist
		///</returns>
        public int S7LogDeviceCreateTmp(string logDevice, ref string tempLogDevice)
        {
            // Only the source device name is checked; tempLogDevice receives the name of the new
            // temporary device.
            if (string.IsNullOrEmpty(logDevice))
                return (int) Error.OA_ENODENAME;

            return m_S7DwParamAccess.S7LogDeviceCreateTmp(logDevice, ref tempLogDevice);
        }

        /// <summary>
        ///     Deletes a temporary log device. 
        /// </summary>
        ///<param name="tempLogDevice">Name of the temporary log device</param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///     OA_EPERM			Log device not temporary
		///     OA_EBUSY			Log device open
		///</returns>
        public int S7LogDeviceDelTmp(string tempLogDevice)
        {
            // An empty temporary name returns OA_ENODENAME before the wrapper is asked.
            if (string.IsNullOrEmpty(tempLogDevice))
                return (int) Error.OA_ENODENAME;

            return m_S7DwParamAccess.S7LogDeviceDelTmp(tempLogDevice);
        }

        /// <summary>
        ///     Reads a value from a specified log name. 
        /// </summary>
        ///<param name="logName">The log name to read the parameter from. The name of the log name
        /// </param>
        ///<param name="parameter">read from the log name. </param>
        ///<param name="resultValue">The value read from this parameter. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		/// </returns>
        public int S7LogNameGetValue(string logName, string parameter, ref string resultValue)
        {
            // Follows the same rule as the device getter: an empty name gives OA_ENODENAME and an
            // empty parameter gives OA_EINVAL.
            if (string.IsNullOrEmpty(logName))
                return (int) Error.OA_ENODENAME;

            if (string.IsNullOrEmpty(parameter))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.S7LogNameGetValue(logName, parameter, ref resultValue);
        }

        /// <summary>
        ///      Enumerates the existing L7 log names. 
        /// </summary>
        ///<param name="valueIndex">The running index of the enumeration (from zero).</param>
        /// <param name="resultLogName">The name of the log name is written to this parameter. </param>
        /// <returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENOTIMPL			not implemented
		///     OA_ENOTSUPP			not supported
		///     OA_EPARAM			parameter not found
		///     OA_EWRONGBAUDRATE	baudrate was changed by this function call
		///     OA_EWRONGBUSPROFILE	bus profile was changed by this function call
		///</returns>
        public int S7LogNameGetEnum(int valueIndex, ref string resultLogName)
        {
            // Callers step valueIndex up from zero until the wrapper returns a non-zero code.
            return m_S7DwParamAccess.S7LogNameGetEnum(valueIndex, ref resultLogName);
        }

        /// <summary>
        /// Enumerates the installed hardware interfaces. This also includes a list of hardware interfaces,
        /// that are currently not installed but still has a valid registration. This is done to support
        /// stateless protocols, that require a validation of a hardware interface. 
        /// </summary>
        ///<param name="valueIndex">The running index for enumeration (from zero). </param>
        ///<param name="boardName"> The name of the hardware interface(= e.g. CP5613)</param>
        ///<param name="deviceId"> Device id of the PG/PC interface in Simatic Manager, uniquily identifies board</param>
        ///<param name="netType"> not used</param>
        ///<param name="hardwareId"> The Plug&Play id containing vendor and device name of the board</param>
        ///<param name="hardwareInstanceId"> The Plug&Play instance id of the board</param>
        ///<param name="boardMap"> Access path (which could partially equal to deviceId</param>
        ///<param name="state">
        ///     0: Board has a valid registration but is currently not installed
        ///     1: Board is installed, driver state is unknown
        ///     2: Board is installed, driver is running
        ///     3: Board is installed, driver is in pause state
        ///     4: Board is installed, driver is stopped and needs a reinitialization
        ///     5: Board is installed, driver is stopped and needs a reboot of the system
        ///     6: Board is installed, but has failed to bind due to hardware damage
        ///</param>
        ///<returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
		///     OA_ENODEVICE		log device not found
		///     OA_ENODATA			enumeration complete, no more items
		///</returns>
        public int EnumInstBoard(int valueIndex, ref string boardName, ref string deviceId, ref string netType,
            ref string hardwareId, ref string hardwareInstanceId, ref string boardMap, ref int state)
        {
            // All eight out values come from the wrapper, and none is checked here; enumeration
            // ends when OA_ENODATA is returned.
            return m_S7DwParamAccess.EnumInstBoard(valueIndex, ref boardName, ref deviceId, ref netType, ref hardwareId,
                ref hardwareInstanceId, ref boardMap, ref state);
        }

        /// <summary>
        ///  Enumerates the configurations of an installed a hardware interface. 
        /// </summary>
        ///<param name="iValue">The running index for enumeration (from zero). </param>
        ///<param name="boardName">The name of the hardware interface(= e.g. CP5613), see enumInstBoard</param>
        ///<param name="boardMap">Access path of the installed hardware interface, see enumInstBoard</param>
        ///<param name="deviceId">Device id of the installed hardware interface, see enumInstBoard</param>
        ///<param name="hardwareInstanceId">The Plug&Play instance id of the board, see enumInstBoard</param>
        ///<param name="configuration">Name of a configuration that could be saved using FastConnect R2(Diagnose/Configuration Settings)</param>
        ///<param name="protocolType">The name of a protocol supported by this hardware interface(MPI/DPV1/FDL/ISO/TCPIP)</param>
        ///<param name="l4Protocol">The Lower Layer 4 Protocol (TCP/UDP)</param>
        ///<param name="unit">The SAP of the MPI/Sub-Bus+SAP of Profibus interface</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        /// OA_ENODEVICE		log device not found
        /// OA_ENODATA			enumeration complete, no more items
        ///</returns>
        public int EnumConfiguration(long iValue, string boardName, string boardMap, string deviceId,
            string hardwareInstanceId, ref string configuration, ref string protocolType, ref string l4Protocol,
            ref string unit)
        {
            // The board name, map and device id must be non-empty, but hardwareInstanceId is not
            // checked here.
            if (string.IsNullOrEmpty(boardName))
                return (int) Error.OA_EINVAL;

            if (boardMap == null || boardMap.Length == 0)
                return (int) Error.OA_EINVAL;

            if (deviceId == null || deviceId.Length == 0)
                return (int) Error.OA_EINVAL;

            // The index is narrowed to int; a long above int.MaxValue wraps and is not caught.
            return m_S7DwParamAccess.EnumConfiguration((int) iValue, boardName, boardMap, deviceId, hardwareInstanceId,
                ref configuration, ref protocolType, ref l4Protocol, ref unit);
        }

        /// <summary>
        /// Reads information of the specified interface
        /// </summary>
        ///<param name="infoType">Info (DeviceId, PortName...</param>
        ///<param name="boardName">The name of the hardware interface(= e.g. CP5613)</param>
        ///<param name="boardMap">The boardmap, if unknown then "NULL"</param>
        ///<param name="deviceId">Device id of the installed hardware interface, see enumInstBoard</param>
        ///<param name="hardwareInstanceId">The Plug&Play instance id of the board, see enumInstBoard</param>
        ///<param name="value">Value of requested interface information, typ like SZ or DWORD depending on the parameter</param>
        ///<returns>
		///     Returns 0 in case of success or one of the following error codes:
		///     OA_EINVAL			invalid parameter
        ///     OA_ENODEVICE		log device not found
        ///     OA_ENODATA			enumeration complete, no more items
		///</returns>
        public int GetBoardInfo(long infoType, string boardName, string boardMap, string deviceId,
            string hardwareInstanceId,
            ref string value)
        {
            // Unlike EnumConfiguration, hardwareInstanceId must not be null here, though it may be
            // empty.
            if (string.IsNullOrEmpty(boardName))
                return (int) Error.OA_EINVAL;

            if (boardMap == null || boardMap.Length == 0)
                return (int) Error.OA_EINVAL;

            if (deviceId == null || deviceId.Length == 0)
                return (int) Error.OA_EINVAL;

            if (hardwareInstanceId == null)
                return (int) Error.OA_EINVAL;

            // infoType is narrowed to int with no range check before the native call.
            return m_S7DwParamAccess.GetBoardInfo((int) infoType, boardName, boardMap, deviceId, hardwareInstanceId,
                ref value);
        }

        /// <summary>
        ///  Reinitializes the installed hardware interfaces. 
        /// </summary>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EBUSY			hif.dll already used by another lib
        /// OA_EINVAL			the specified value is not valid
       ///</returns>
        public int ScanBoards()
        {
            // The return code of the reinitialisation is passed through as it stands.
            return m_S7DwParamAccess.ScanBoards();
        }

        /// <summary>
        ///  Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="serviceId">Specifies the service ID</param>
        ///<param name="parameter">Specifies the parameter for E/A</param>
        ///<param name="resultValue">Result parameter where the result is returned</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        /// OA_ENODEVICE		log device not found
        /// OA_EPARAM  parameter not found
       ///</returns>
        public int PgSpLldpGetValue(string serviceId, string parameter, ref string resultValue)
        {
            // Both empty inputs return OA_ENODENAME here, while the setter returns OA_EINVAL for
            // the same case.
            if (string.IsNullOrEmpty(serviceId))
                return (int) Error.OA_ENODENAME;

            if (parameter == null || parameter.Length == 0)
                return (int) Error.OA_ENODENAME;

            return m_S7DwParamAccess.PgSpLldpGetValue(serviceId, parameter, ref resultValue);
        }

        /// <summary>
        ///  Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="serviceId">Specifies the service ID</param>
        ///<param name="parameter">Specifies the parameter for E/A</param>
        ///<param name="value">New parameter value written</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL       invalid parameter
        /// OA_EPARAM       parameter not found
       ///</returns>
        public int PgSpLldpSetValue(string serviceId, string parameter, string value)
        {
            // serviceId, parameter and value must all be non-empty, so an empty value cannot be
            // stored.
            if (string.IsNullOrEmpty(serviceId))
                return (int) Error.OA_EINVAL;

            if (parameter == null || parameter.Length == 0)
                return (int) Error.OA_EINVAL;

            if (value == null || value.Length == 0)
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpLldpSetValue(serviceId, parameter, value);
        }

        /// <summary>
        /// Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="serviceId">Specifies the service ID</param>
        ///<param name="parameter">Specifies the parameter to be deleted</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL       invalid parameter
        /// OA_ENODEVICE    log device not found
        /// OA_EPARAM       parameter not found
       ///</returns>
        public int PgSpLldpDelValue(string serviceId, string parameter)
        {
            // Uses the same codes as the getter: OA_ENODENAME for either empty input.
            if (string.IsNullOrEmpty(serviceId))
                return (int) Error.OA_ENODENAME;

            if (parameter == null || parameter.Length == 0)
                return (int) Error.OA_ENODENAME;

            return m_S7DwParamAccess.PgSpLldpDelValue(serviceId, parameter);
        }

        /// <summary>
        ///  Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="valueIndex">Specifies the service ID</param>
        ///<param name="resultDeviceId">Enumerated device ids are returned</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
       ///</returns>
        public int PgSpBoardGetEnum(long valueIndex, ref string resultDeviceId)
        {
            // The long index is narrowed to int with no check.
            return m_S7DwParamAccess.PgSpBoardGetEnum((int) valueIndex, ref resultDeviceId);
        }

        /// <summary>
        ///  Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="deviceId">Board Device id from adf file</param>
        ///<param name="valueIndex">Enum list index</param>
        ///<param name="resultParameter"></param>
        ///<param name="resultValue"></param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
       ///</returns>
        public int PgSpBoardGetEnumValue(string deviceId, long valueIndex, ref string resultParameter,
            ref string resultValue)
        {
            // An empty device id returns OA_EINVAL; the index is narrowed to int.
            if (string.IsNullOrEmpty(deviceId))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpBoardGetEnumValue(deviceId, (int) valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Supporterfunction for lldp configuration display
        /// </summary>
        ///<param name="boardName">Valid name of a board</param>
        ///<param name="parameterPath"> Xpath navigate to specific parameter</param>
        ///<param name="valueIndex">Index of enum list</param>
        /// <param name="resultValue">value item of specified enum list</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL       invalid parameter
        ///</returns>
        public int PgSpBoardGetEnumValueCollection(string boardName, string parameterPath, long valueIndex,
            ref string resultValue)
        {
            // Both the board name and the path must be non-empty before the lookup.
            if (string.IsNullOrEmpty(boardName))
                return (int) Error.OA_EINVAL;

            if (parameterPath == null || parameterPath.Length == 0)
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpBoardGetEnumValueCollection(boardName, parameterPath, (int) valueIndex,
                ref resultValue);
        }

        /// <summary>
        ///    Supporterfunction for protocol configuration display
        /// </summary>
        ///<param name="valueIndex">Valid valuelist index for specified protocol</param>
        ///<param name="resultProtocol">Valid Name of protocol</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL       invalid parameter
        ///</returns>
        public int PgSpProtocolGetEnum(int valueIndex, ref string resultProtocol)
        {
            // No check is made here; the wrapper handles an index past the end.
            return m_S7DwParamAccess.PgSpProtocolGetEnum(valueIndex, ref resultProtocol);
        }

        /// <summary>
        /// Supporterfunction for protocol configuration display
        /// </summary>
        ///<param name="protocolName">Valid Name of protocol</param>
        ///<param name="valueIndex">Valid valuelist index for specified protocol</param>
        ///<param name="resultParameter">valued (FYI is return value)</param>
        ///<param name="resultValue">valued (FYI is return value)</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        ///</returns>
        public int PgSpProtocolGetEnumValue(string protocolName, int valueIndex, ref string resultParameter,
            ref string resultValue)
        {
            // Only the protocol name is checked; the index goes to the wrapper as it stands.
            if (string.IsNullOrEmpty(protocolName))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpProtocolGetEnumValue(protocolName, valueIndex, ref resultParameter, ref resultValue);
        }

        /// <summary>
        /// Supporterfunction for protocol configuration display
        /// </summary>
        ///<param name="protocol"> Valid Name of protocol</param>
        ///<param name="profile"> parameter</param>
        ///<param name="valueIndex">Valid valuelist index for specified protocol</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        ///</returns>
        public int PgSpProtocolGetEnumBaudrate(string protocol, string profile, long valueIndex, ref string resultBaudrate)
        {
            // Both protocol and profile must be non-empty, and the index is narrowed to int.
            if (string.IsNullOrEmpty(protocol))
                return (int) Error.OA_EINVAL;

            if (string.IsNullOrEmpty(profile))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpProtocolGetEnumBaudrate(protocol, profile, (int) valueIndex, ref resultBaudrate);
        }

        /// <summary>
        /// Supporterfunction for protocol configuration display
        /// </summary>
        ///<param name="protocolName">Valid Name of protocol</param>
        ///<param name="parameterPath">xpath</param>
        ///<param name="valueIndex">Valid valuelist index for specified protocol</param>
        ///<param name="resultValue">Valid value of enum list</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        ///</returns>
        public int PgSpProtocolGetEnumValueCollection(string protocolName, string parameterPath, long valueIndex,
            ref string resultValue)
        {
            // Same checks as the board collection lookup, keyed by protocol.
            if (string.IsNullOrEmpty(protocolName))
                return (int) Error.OA_EINVAL;

            if (parameterPath == null || parameterPath.Length == 0)
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.PgSpProtocolGetEnumValueCollection(protocolName, parameterPath, (int) valueIndex,
                ref resultValue);
        }

        /// <summary>
        ///    Supporterfunction for loading a valid parameter defaults for logical device
        /// </summary>
        ///<param name="logDevice">Name of logical device</param>
        ///<param name="valueIndex">Valid valuelist index for specified protocol</param>
        ///<param name="resultParameter">parameter</param>
        ///<param name="resultValue">Valid value of enum list</param>
        /// <returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL			invalid parameter
        ///</returns>
        public int PgSpDefLogDeviceGetEnumValue(string logDevice, long valueIndex, ref string resultParameter,
            ref string resultValue)
        {
            // Inverted guard: a non-empty name goes to the wrapper, and anything else falls
            // through to OA_EINVAL.
            if (!string.IsNullOrEmpty(logDevice))
                return m_S7DwParamAccess.PgSpDefLogDeviceGetEnumValue(logDevice, (int) valueIndex, ref resultParameter,
                    ref resultValue);

            return (int) Error.OA_EINVAL;
        }

        /// <summary>
        /// Supporterfunction to read default usb registry value
        /// </summary>
        /// <param name="resultValue"></param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EPARAM			entry not found
        ///</returns>
        public int PgSpGetUsbPrommerRegString(ref string resultValue)
        {
            // No input to check; the code returned by the wrapper is passed through.
            return m_S7DwParamAccess.PgSpGetUsbPrommerRegString(ref resultValue);
        }

        /// <summary>
        /// Supporterfunction to read default L7Timeout value 
        /// </summary>
        /// <param name="resultValue"></param>
        ///<returns>
        /// 30000
        ///</returns>
        public int PgSpGetDefaultL7Timeout(ref string resultValue)
        {
            // The value comes back through resultValue as text.
            return m_S7DwParamAccess.PgSpGetDefaultL7Timeout(ref resultValue);
        }

        /// <summary>
        ///  Supporterfunction for language conversion 
        /// </summary>
        /// <param name="osLang">Current OS language</param>
        /// <param name="step7Lang">Valid step7 Language</param>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL      invalid parameter
        ///</returns>
        public int ConvertLanguageOsToStep7(string osLang, ref string step7Lang)
        {
            // An empty OS language returns OA_EINVAL before any conversion.
            if (string.IsNullOrEmpty(osLang))
                return (int) Error.OA_EINVAL;

            return m_S7DwParamAccess.ConvertLanguageOsToSTEP7(osLang, ref step7Lang);
        }

        /// <summary>
        /// Supporterfunction for driver malfunction displaying
        /// </summary>
        /// <returns>
        /// Returns true in case of success or false
        ///</returns>
        public bool HasUninitializedAdapters()
        {
            // Returns the wrapper's answer without change.
            return m_S7DwParamAccess.HasUninitializedAdapters();
        }

        /// <summary>
        /// Supporterfunction to load a valid pgtunneling profile for S7-Proset(obsolete?)
        /// </summary>
        /// <returns>
        /// Returns true in case of success or false
        ///</returns>
        public bool CanSaveParameter()
        {
            // Returns the wrapper's answer without change.
            return m_S7DwParamAccess.CanSaveParameter();
        }

        /// <summary>
        /// Supporterfunction to open a server to simulate a logical or offline device
        /// </summary>
        ///<returns>
        /// Returns 0 in case of success or one of the following error codes:
        /// OA_EINVAL      invalid parameter
        ///</returns>
        public int OpenServer()
        {
            // The return code of the wrapper is passed through.
            return m_S7DwParamAccess.OpenServer();
        }

        /// <summary>
        /// Supporterfunction to close the server
        /// </summary>
        ///<returns>
        /// Returns 0 maybe for compatibility reasons only
        ///</returns>
        public int CloseServer()
        {
            // Whatever the wrapper's close does, this method always returns 0.
            m_S7DwParamAccess.CloseServer();
            return 0;
        }
    }
}
