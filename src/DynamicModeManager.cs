namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// The DynamicModeManager object handles parameters of the dynamic mode; 
    /// see below
    /// </summary>
    public class DynamicModeManager
    {
        /// <summary>
        /// DynamicParameter for ASYN mode
        /// 1 = SYNCHRONOUS: No return before the command has been received
        /// 2 = BYMESSAGE: Return is given before the command has been received.
        /// Communication via return messages and WM_DOS_CONFIRMATION
        /// </summary>
        public ushort DynamicMode { get; set; }

        /// <summary>
        /// DynamicParameter for ASYN mode using RequestId
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// DynamicParameter for ASYN mode using ConfirmId
        /// </summary>
        public ushort ConfirmId { get; set; }

        /// <summary>
        /// DynamicParameter for ASYN mode using timeout
        /// </summary>
        public ulong Timeout { get; set; }

        /// <summary>
        /// Ctor for some default parameters
        /// </summary>
        public DynamicModeManager()
        {
            // Defaults to 1 (synchronous), with all ids and the timeout at zero, so a
            // default-built manager waits for each command to finish.
            DynamicMode = 1;
            RequestId = 0;
            ConfirmId = 0;
            Timeout = 0;
        }
        /// <summary>
        /// Ctor with all functional parameters handovered in the newly introduced structure;
        /// the constructor with request and confirm id only is using this one
        /// </summary>
        /// <param name="dynamicMode">
        /// DynamicParameter for ASYN mode
        /// 1 = SYNCHRONOUS: No return before the command has been received.
        /// 2 = BYMESSAGE: Return is given before the command has been received.
        /// Communication via return messages and WM_DOS_CONFIRMATION
        /// </param>
        /// <param name="requestId">
        /// RequestId = 8976988 possible for testing if 
        /// message has been queued.  
        /// With each new call the value of RequestId is increase.
        /// </param>
        /// <param name="confirmId">Confirmation id</param>
        /// <param name="timeout">Timeout</param>
        public DynamicModeManager(ushort dynamicMode, uint requestId, ushort confirmId, uint timeout)
        {
            // Values are stored as given with no range check. Nothing here limits DynamicMode to 1
            // or 2; callers decide what the native layer accepts.
            DynamicMode = dynamicMode;
            RequestId = requestId;
            ConfirmId = confirmId;
            // The uint timeout widens into the ulong property, so no value is lost.
            Timeout = timeout;
        }

        /// <summary>
        /// Ctor with main functional parameters handovered in the newly introduced structure;
        /// for more parameters use the other overloaded constructor, which is called by this one
        /// </summary>
        public DynamicModeManager(uint requestId, ushort confirmId) : this(
            1, requestId, confirmId, 0)
        { }
    }
}
