using System;
using System.Runtime.CompilerServices;
using System.Security;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Callback delegate for state changes
    /// </summary>
    /// <param name="hwnd">handle to OamConnection window</param>
	public delegate void S7ConnStateCallback(IntPtr hwnd);

    /// <summary>
    /// Callback delegate for watchdog events
    /// </summary>
    /// <param name="connection">S7Connection</param>
    /// <param name="requestId">RequestId</param>
    /// <param name="confirmId">ConfirmId</param>
    public delegate void WatchdogCallback (S7Conn connection, int requestId, int confirmId);

    /// <summary>
    /// Callback delegate for asynchronous commands
    /// </summary>
    /// <param name="requestId">RequestId</param>
    /// <param name="confirmId">ConfirmId</param>
    public delegate void AsynchronousCommandCallback(int requestId, int confirmId);

    /// <summary>
    /// debug message output enumeration type
    /// </summary>
    public enum OamJobMsgTarget
    {
        /// <summary>
        /// no debug messages are shown any more
        /// </summary>
        None   =  0x00,
        /// <summary>
        /// message from POLL target
        /// </summary>
        Poll   =  0x01,
        /// <summary>
        /// message from CHANGE target
        /// </summary>
        Change =  0x02,
        /// <summary>
        /// message from Notify target (Connection)
        /// </summary>
        Notify =  0x04,
        /// <summary>
        /// message from Error target (Connection)
        /// </summary>
        Error  =  0x08
    };
   
    /// <summary>
    /// enumeration type dynamic
    /// </summary>
    public enum  DynamicModeType
    {
        /// <summary>
        /// no dynamic modus used
        /// </summary>
        None = (0x00),
        /// <summary>
        /// use type1, if required
        /// </summary>
        Type1 = (0x01),
        /// <summary>
        /// use type2, no supported by DLL
        /// </summary>
        Type2 = (0x02),
        /// <summary>
        /// use type3, if required
        /// </summary>
        Type3 = (0x3),
        /// <summary>
        /// use type4, no supported by DLL
        /// </summary>
        Type4 = (0x4)
    }

    /// <summary>
    /// types of industrial ethernet parameters
    /// </summary>
    public enum IeParamType : uint
    {
        /// <summary>
        /// Passed as a raw uint code, so the numbers must not be renumbered.
        /// </summary>
        None = 0,
        Ip = 1,
        Dhcp = 2,
        Dns = 3
    }

    /// <summary>
    /// types of operation commands
    /// </summary>
    public enum OperationType : uint
    {
        /// <summary>
        /// Numeric values are the command codes passed through as uint.
        /// </summary>
        None = 0,
        StartCommand = 1,
        StopCommand = 2
    }

    /// <summary>
    /// types for blocks
    /// </summary>
    public enum S7BlockType : ushort 
    {
        /// <summary>
        /// take these items, if it should be read/written from one specific module
        /// </summary>
        AllBlocks = (0),
        /// <summary>
        /// Organisation block
        /// </summary>
        Ob = (0x08),
        /// <summary>
        /// Data block
        /// </summary>
        Db = (0x0A),
        /// <summary>
        /// System data block
        /// </summary>
        Sdb = (0x0B),
        /// <summary>
        /// Function
        /// </summary>
        Fc = (0x0C),
        /// <summary>
        /// System function
        /// </summary>
        Sfc = (0x0D),
        /// <summary>
        /// Function block
        /// </summary>
        Fb = (0x0E),
        /// <summary>
        /// System function block
        /// </summary>
        Sfb = (0x0F)
    }

    /// <summary>
    /// open modes for EPROM access
    /// </summary>
    public enum S7EpromOpenMode : uint
    {
        /// <summary>
        /// Values are passed through as open mode codes; Check and Physical share the 0x1000 range.
        /// </summary>
        Eprom = 0,
        Check = 0x1001,
        Physical = 0x1002
    }

    /// <summary>
    /// function types
    /// </summary>
    public enum S7FunctionType : uint
    {
        /// <summary>
        /// The values are not sequential; each number is the code passed through, so keep them
        /// exact when adding members.
        /// </summary>
        Zero = 0,
        Open = 28,
        ReadSzl = 14,
        Close = 30
    }
}
