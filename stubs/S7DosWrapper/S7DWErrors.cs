// Stand-in for the driver wrapper assembly: its error numbers and the result flags that each
// call sets for the condition it detects (cleared at the start of the next call).
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public enum Error
    {
        OA_ENOMEM = 12,
        OA_ENODEVICE = 19,
        OA_EINVAL = 22,
        OA_EREMOTETYPE = 66,
        OA_ENODENAME = 68,
        OA_EPROTOCOL = 71,
    }

    public enum ErrorCode
    {
        WrongParameter = 20754,
        ResultBufferTooSmall = 20501,
        BufferTooSmall = 20505,
        ResourceReadBackFailed = 20506,
        NoLocalMemoryAvailable = 16416,
    }

    public static class S7DWDefines
    {
        public const int RET_OK = 0;
        public const int ERROR_NO_OBJECT = 0x0201;
        public const int ERROR_COMMAND_ACTIVE = 0x0202;
        public const int ERROR_NO_CONNECT = 0x0203;
        public const int ERROR_READBUFFER_TOO_SMALL = 0x0204;
        public const int ERROR_PARAMETER = 0x0205;
    }

    public class S7DWResults
    {
        public bool InvalidParameters { get; set; }
        public bool WrongPassword { get; set; }
        public bool ResultBufferTooSmall { get; set; }
        public bool NoConnection { get; set; }
        public bool InvalidBlockNumber { get; set; }
        public bool NoLocalMemoryAvailable { get; set; }
        public bool InvalidAddress { get; set; }
        public bool ConnectionNotEstablished { get; set; }
        public bool CommandAlreadyActive { get; set; }
        public bool NotImplemented { get; set; }
        public bool ItemNotAvailable { get; set; }
        public bool WrongDeviceName { get; set; }
        public bool L7InconsistentTypeSpecification { get; set; }

        /// <summary>
        /// Clears every flag; each call does this first.
        /// </summary>
        public void Clear()
        {
            InvalidParameters = WrongPassword = ResultBufferTooSmall = NoConnection = false;
            InvalidBlockNumber = NoLocalMemoryAvailable = InvalidAddress = false;
            ConnectionNotEstablished = CommandAlreadyActive = NotImplemented = false;
            ItemNotAvailable = WrongDeviceName = L7InconsistentTypeSpecification = false;
        }
    }
}
