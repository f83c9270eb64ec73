// Stand-in for the devices behind the driver wrapper: the simulated plant. All state lives in
// memory for this process; Reset clears it. The setup calls here and in the other S7DWPlant
// files are the only way in besides the library's own calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public static partial class S7DWPlant
    {
        public const uint WM_USER = 0x400;
        public const uint BLOCK_WM_PROGRESS = WM_USER + 10;

        private static S7DWPlantData s_Data = new S7DWPlantData();

        /// <summary>
        /// Lock for plant state that the message-loop thread and the caller may share.
        /// </summary>
        public static readonly object Sync = new object();

        /// <summary>
        /// Plant-wide state; each part of the plant adds its own fields to S7DWPlantData.
        /// </summary>
        internal static S7DWPlantData Data
        {
            get { return s_Data; }
        }

        public static void Reset()
        {
            lock (Sync)
            {
                s_Data = new S7DWPlantData();
            }
        }

        /// <summary>
        /// Adds a station in RUN at the given remote station address and returns it.
        /// </summary>
        public static S7DWStation AddStation(InternalAddress address)
        {
            lock (Sync)
            {
                S7DWStation station = new S7DWStation(address);
                s_Data.Stations[address.Key] = station;
                return station;
            }
        }

        public static S7DWStation FindStation(InternalAddress address)
        {
            lock (Sync)
            {
                S7DWStation station;
                if (address != null && s_Data.Stations.TryGetValue(address.Key, out station))
                {
                    return station;
                }
                return null;
            }
        }

        public static IEnumerable<S7DWStation> Stations
        {
            get
            {
                lock (Sync)
                {
                    return new List<S7DWStation>(s_Data.Stations.Values);
                }
            }
        }

        [DllImport("user32", EntryPoint = "PostMessageW")]
        private static extern int PostMessageNative(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Posts a notification to the caller's window through the window-message functions.
        /// </summary>
        public static bool Post(IntPtr hWnd, uint msg, long wParam, long lParam)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            return PostMessageNative(hWnd, msg, (IntPtr) wParam, (IntPtr) lParam) != 0;
        }

        /// <summary>
        /// Dynamic mode 2 ("by message"): keeps the result of a finished request under its
        /// request id and posts WM_USER (request id, confirm id) to the window.
        /// </summary>
        public static void CompleteAsync(IntPtr hWnd, uint requestId, ushort confirmId, int functionType, byte[] result, uint count)
        {
            lock (Sync)
            {
                s_Data.AsyncResults[requestId] = new S7DWAsyncResult { FunctionType = functionType, Result = result, Count = count };
            }
            Post(hWnd, WM_USER, requestId, confirmId);
        }

        /// <summary>
        /// Hands over (and forgets) the result kept for a request id; null when none is kept.
        /// </summary>
        public static S7DWAsyncResult TakeAsyncResult(uint requestId)
        {
            lock (Sync)
            {
                S7DWAsyncResult result;
                if (s_Data.AsyncResults.TryGetValue(requestId, out result))
                {
                    s_Data.AsyncResults.Remove(requestId);
                    return result;
                }
                return null;
            }
        }
    }

    public class S7DWAsyncResult
    {
        public int FunctionType { get; set; }
        public byte[] Result { get; set; }
        public uint Count { get; set; }
    }

    /// <summary>
    /// Plant-wide state. Each part of the plant declares its own fields in its own file.
    /// </summary>
    internal partial class S7DWPlantData
    {
        internal readonly Dictionary<string, S7DWStation> Stations = new Dictionary<string, S7DWStation>();
        internal readonly Dictionary<uint, S7DWAsyncResult> AsyncResults = new Dictionary<uint, S7DWAsyncResult>();
        internal int NextHandle = 1;
        internal readonly List<S7DWConn> OpenConnections = new List<S7DWConn>();
    }

    /// <summary>
    /// A simulated controller, keyed by its remote station address. Each part of the plant adds
    /// its own state to this partial class in its own file.
    /// </summary>
    public partial class S7DWStation
    {
        public const byte STATE_RUN = 8;
        public const byte STATE_STOP = 4;
        public const byte STATE_HALT = 10;
        public const byte STATE_RESTART = 5;

        public S7DWStation(InternalAddress address)
        {
            Address = address;
            OperatingState = STATE_RUN;
        }

        public InternalAddress Address { get; private set; }

        /// <summary>
        /// Operating state as SZL 0x424 reports it: RUN 8, STOP 4, HALT 10, RESTART (startup) 5.
        /// </summary>
        public byte OperatingState { get; set; }

        /// <summary>
        /// Password of the station's protection; null when it has none.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// DP values a DP slave station reports (error code, subnet).
        /// </summary>
        public int DptErrorCode2 { get; set; }
        public int DptSubnet { get; set; }

        /// <summary>
        /// The station of an open connection; sets NoConnection when there is none.
        /// </summary>
        internal static S7DWStation Of(S7DWConn conn, S7DWResults results)
        {
            S7DWStation station = conn == null ? null : conn.Station;
            if (station == null)
            {
                results.NoConnection = true;
            }
            return station;
        }
    }
}
