// Stand-in for the PG/PC station behind the driver wrapper: its parameter store (boards,
// protocols, log devices, log names, LLDP services, settings), its plugged devices and the
// simulation flag, kept in the simulated plant.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// One section of the parameter store, e.g. "LogDevices\S7ONLINE" or "Boards\CP5611\MPI".
    /// A value that holds an indexed list separates its items with ';'.
    /// </summary>
    internal class S7DWParamSection
    {
        internal string Path;
        internal bool Temporary;
        internal readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();

        internal string Get(string name)
        {
            int i = IndexOf(name);
            return i < 0 ? null : Values[i].Value;
        }

        internal void Set(string name, string value)
        {
            int i = IndexOf(name);
            if (i < 0)
            {
                Values.Add(new KeyValuePair<string, string>(name, value));
            }
            else
            {
                Values[i] = new KeyValuePair<string, string>(name, value);
            }
        }

        internal int IndexOf(string name)
        {
            return Values.FindIndex(v => string.Equals(v.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Item of the list held in value name; null when there is none at that index.
        /// </summary>
        internal string Item(string name, int index)
        {
            string list = Get(name);
            string[] items = list == null ? new string[0] : list.Split(';');
            return index >= 0 && index < items.Length ? items[index] : null;
        }
    }

    /// <summary>
    /// A device plugged into or pulled from the PG/PC, as a device change notification reports it.
    /// </summary>
    internal class S7DWDeviceChange
    {
        internal string HardwareInstanceId;
        internal int Reason;
    }

    internal partial class S7DWPlantData
    {
        internal readonly List<S7DWParamSection> Parameters = new List<S7DWParamSection>();
        internal readonly Dictionary<int, S7DWDeviceChange> DeviceChanges = new Dictionary<int, S7DWDeviceChange>();
        internal readonly List<KeyValuePair<Guid, IntPtr>> DeviceWindows = new List<KeyValuePair<Guid, IntPtr>>();
        internal readonly List<KeyValuePair<IntPtr, int>> SimulationWindows = new List<KeyValuePair<IntPtr, int>>();
        internal bool SimulationOn;
        internal int ServerUsers;
        internal int NextTemporary = 1;
    }

    public static partial class S7DWPlant
    {
        public const uint WM_DEVICECHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Errors of the parameter store: a value that is not there; an index past the end.
        /// </summary>
        public const int ERROR_NOT_FOUND = 276;
        public const int ERROR_NO_DATA = 61;

        /// <summary>
        /// Sets a named value in a section of the PG/PC parameter store ("Boards\name",
        /// "Protocols\name", "LogDevices\name", "LogNames\name", "Lldp\service", "Settings"),
        /// creating the section if needed.
        /// </summary>
        public static void SetParameter(string section, string name, string value)
        {
            lock (Sync)
            {
                Section(section, true).Set(name, value);
            }
        }

        /// <summary>
        /// Plugs a device of an interface class into the PG/PC, or pulls the plugged device with
        /// that hardware instance id, and posts WM_DEVICECHANGE (reason, device handle) to the
        /// windows registered for the class. Returns the device handle (0: none to pull).
        /// </summary>
        public static int PlugDevice(Guid interfaceGuid, string hardwareInstanceId, bool plugged)
        {
            int handle = 0;
            List<IntPtr> windows = new List<IntPtr>();
            lock (Sync)
            {
                foreach (KeyValuePair<int, S7DWDeviceChange> device in s_Data.DeviceChanges)
                {
                    if (!plugged && device.Value.HardwareInstanceId == hardwareInstanceId && device.Value.Reason == DBT_DEVICEARRIVAL)
                    {
                        handle = device.Key;
                    }
                }
                if (plugged)
                {
                    handle = s_Data.NextHandle++;
                }
                else if (handle == 0)
                {
                    return 0;
                }
                s_Data.DeviceChanges[handle] = new S7DWDeviceChange { HardwareInstanceId = hardwareInstanceId, Reason = plugged ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE };
                foreach (KeyValuePair<Guid, IntPtr> window in s_Data.DeviceWindows)
                {
                    if (window.Key == interfaceGuid)
                    {
                        windows.Add(window.Value);
                    }
                }
            }
            foreach (IntPtr hWnd in windows)
            {
                Post(hWnd, WM_DEVICECHANGE, plugged ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE, handle);
            }
            return handle;
        }

        /// <summary>
        /// Switches the simulation flag and posts each registered window its message
        /// (lParam 1 on, 0 off).
        /// </summary>
        internal static void SwitchSimulation(bool on)
        {
            List<KeyValuePair<IntPtr, int>> windows;
            lock (Sync)
            {
                s_Data.SimulationOn = on;
                windows = new List<KeyValuePair<IntPtr, int>>(s_Data.SimulationWindows);
            }
            foreach (KeyValuePair<IntPtr, int> window in windows)
            {
                Post(window.Key, (uint) window.Value, 0, on ? 1 : 0);
            }
        }

        /// <summary>
        /// The section at path; null (or a new one when create is set) when there is none.
        /// Callers hold Sync.
        /// </summary>
        internal static S7DWParamSection Section(string path, bool create)
        {
            S7DWParamSection section = s_Data.Parameters.Find(s => string.Equals(s.Path, path, StringComparison.OrdinalIgnoreCase));
            if (section == null && create)
            {
                section = new S7DWParamSection { Path = path };
                s_Data.Parameters.Add(section);
            }
            return section;
        }

        /// <summary>
        /// The sections directly below path, in the order they were made. Callers hold Sync.
        /// </summary>
        internal static List<S7DWParamSection> Children(string path)
        {
            string prefix = path + "\\";
            return s_Data.Parameters.FindAll(s => s.Path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && s.Path.IndexOf('\\', prefix.Length) < 0);
        }

        /// <summary>
        /// Name of a section below its parent ("LogDevices\S7ONLINE" gives "S7ONLINE").
        /// </summary>
        internal static string NameOf(S7DWParamSection section)
        {
            return section.Path.Substring(section.Path.LastIndexOf('\\') + 1);
        }
    }
}
