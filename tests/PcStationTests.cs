/*
 * Covers the PC-side services. Most tests reset S7DWPlant and seed it with SetParameter section
 * paths such as "LogDevices\\name", "Boards\\name" and "Protocols\\name". They then check what
 * S7ParameterAccess, S7Board and EthernetBoard read back. Other tests route simulation and
 * device-change events through the shared message loop from MessageLoopTests and send tracing
 * through System.Diagnostics.Trace.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class PcStationTests
    {
        [Fact]
        public void SimulationOnFiresCallbackThroughMessageLoop()
        {
            S7DWPlant.Reset();
            int gotRequest = 0, gotConfirm = -1;
            ManualResetEvent fired = new ManualResetEvent(false);
            // Only the async callback is needed here, and it records the request and confirm
            // values it receives.
            MessageLoopTests.InitializeFresh((r, c) => { gotRequest = r; gotConfirm = c; fired.Set(); }, null);
            S7Simulation sim = new S7Simulation();
            // With no notify installed and no station in the plant, SimulationOn returns
            // OA_ENODEVICE.
            Assert.Equal((int) Error.OA_ENODEVICE, sim.SimulationOn());
            Assert.Equal(0, sim.InstallSimulationNotify(new DynamicModeManager(77, 1)));
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            // Once notify is installed with request 77 and a station exists, SimulationOn posts
            // through the loop. The callback then sees request 77 and confirm 1.
            Assert.Equal(0, sim.SimulationOn());
            Assert.True(fired.WaitOne(5000));
            Assert.Equal(77, gotRequest);
            Assert.Equal(1, gotConfirm);
            Assert.Equal(0, sim.UninstallSimulationNotify());
            sim.Dispose();
            // Dispose releases the loop share that InstallSimulationNotify took
            S7Simulation installed = new S7Simulation();
            Assert.Equal(0, installed.InstallSimulationNotify(new DynamicModeManager(78, 1)));
            installed.Dispose();
            Assert.False(installed.MsgLoopActive);
            S7MessageLoopManager.Uninitialize();
        }

        [Fact]
        public void LogDeviceValueSetGetEnumerateDelete()
        {
            S7DWPlant.Reset();
            // S7ONLINE is given net type MPI and TCPIP net type NET. Enumerating by "MPI"
            // therefore yields S7ONLINE at index 0 and fails at index 1.
            S7DWPlant.SetParameter("LogDevices\\S7ONLINE", "NetType", "MPI");
            S7DWPlant.SetParameter("LogDevices\\TCPIP", "NetType", "NET");
            S7ParameterAccess pa = new S7ParameterAccess();
            string device = null, name = null, value = null;
            Assert.Equal(0, pa.S7LogDeviceSetValue("S7ONLINE", "Baudrate", "187.5k"));
            Assert.Equal(0, pa.S7LogDeviceGetValue("S7ONLINE", "Baudrate", ref value));
            Assert.Equal("187.5k", value);
            Assert.Equal(0, pa.S7LogDeviceGetEnum("MPI", 0, ref device));
            Assert.Equal("S7ONLINE", device);
            Assert.NotEqual(0, pa.S7LogDeviceGetEnum("MPI", 1, ref device));
            // Index 1 of S7ONLINE's values is the Baudrate pair set just above.
            Assert.Equal(0, pa.S7LogDeviceGetEnumValue("S7ONLINE", 1, ref name, ref value));
            Assert.Equal(("Baudrate", "187.5k"), (name, value));
            Assert.Equal(0, pa.S7LogDeviceDelValue("S7ONLINE", "Baudrate"));
            Assert.NotEqual(0, pa.S7LogDeviceGetValue("S7ONLINE", "Baudrate", ref value));
        }

        [Fact]
        public void EmptyNamesGiveNodeNameOrInvalid()
        {
            // No Reset is done: these codes come from empty arguments. An empty device or service
            // name gives OA_ENODENAME on reads and deletes, while an empty value name or value
            // gives OA_EINVAL. An empty LLDP service name on a set also gives OA_EINVAL.
            S7ParameterAccess pa = new S7ParameterAccess();
            string value = null;
            Assert.Equal((int) Error.OA_ENODENAME, pa.S7LogDeviceGetValue("", "NetType", ref value));
            Assert.Equal((int) Error.OA_EINVAL, pa.S7LogDeviceGetValue("S7ONLINE", "", ref value));
            Assert.Equal((int) Error.OA_EINVAL, pa.S7LogDeviceSetValue("S7ONLINE", "NetType", ""));
            Assert.Equal((int) Error.OA_ENODENAME, pa.S7LogDeviceDelTmp(""));
            Assert.Equal((int) Error.OA_ENODENAME, pa.PgSpLldpGetValue("", "Port", ref value));
            Assert.Equal((int) Error.OA_EINVAL, pa.PgSpLldpSetValue("", "Port", "1"));
        }

        [Fact]
        public void EnumerateBoardsToTheEnd()
        {
            S7DWPlant.Reset();
            S7DWPlant.SetParameter("Boards\\CP5611", "DeviceId", "MPI1");
            S7DWPlant.SetParameter("Boards\\Eth0", "DeviceId", "IE1");
            S7DWPlant.SetParameter("Boards\\Eth0", "State", "2");
            S7ParameterAccess pa = new S7ParameterAccess();
            string board = null, id = null, net = null, hw = null, inst = null, map = null, names = "";
            int state = 0, i = 0;
            // Boards are listed by index until a call returns nonzero. The first board has no
            // State value and reports 0, while Eth0's "2" comes back as 2.
            while (pa.EnumInstBoard(i, ref board, ref id, ref net, ref hw, ref inst, ref map, ref state) == 0)
            {
                names += board + "/" + id + "/" + state + ";";
                i++;
            }
            Assert.Equal("CP5611/MPI1/0;Eth0/IE1/2;", names);

            // Protocols to the end; the board's configurations below its section.
            S7DWPlant.SetParameter("Protocols\\ISO", "Name", "ISO");
            S7DWPlant.SetParameter("Protocols\\TCPIP", "Name", "TCP/IP");
            S7DWPlant.SetParameter("Boards\\Eth0\\TCPIP.1", "Protocol", "TCPIP");
            S7DWPlant.SetParameter("Boards\\Eth0\\TCPIP.1", "L4Protocol", "TCP");
            names = "";
            // Past the last protocol, index 2 gives ERROR_NO_DATA. A board's configurations sit
            // under "Boards\\board\\config", and EnumConfiguration reads their Protocol and
            // L4Protocol values.
            for (i = 0; pa.PgSpProtocolGetEnum(i, ref net) == 0; i++)
            {
                names += net + ";";
            }
            Assert.Equal(("ISO;TCPIP;", S7DWPlant.ERROR_NO_DATA), (names, pa.PgSpProtocolGetEnum(2, ref net)));
            string config = null, protocol = null, l4 = null, unit = null;
            Assert.Equal(0, pa.EnumConfiguration(0, "Eth0", "TCPIP.1", "IE1", "", ref config, ref protocol, ref l4, ref unit));
            Assert.Equal(("TCPIP.1", "TCPIP", "TCP"), (config, protocol, l4));
        }

        [Fact]
        public void LldpValueAndDefaultL7Timeout()
        {
            S7DWPlant.Reset();
            // The default L7 timeout is read from the "Settings" section.
            S7DWPlant.SetParameter("Settings", "L7Timeout", "30000");
            S7ParameterAccess pa = new S7ParameterAccess();
            string value = null;
            Assert.Equal(0, pa.PgSpLldpSetValue("Svc1", "TxInterval", "5"));
            Assert.Equal(0, pa.PgSpLldpGetValue("Svc1", "TxInterval", ref value));
            Assert.Equal("5", value);
            Assert.Equal(0, pa.PgSpGetDefaultL7Timeout(ref value));
            Assert.Equal("30000", value);
            // ConvertLanguageOsToStep7 maps the culture name "de-DE" to "German".
            Assert.Equal(0, pa.ConvertLanguageOsToStep7("de-DE", ref value));
            Assert.Equal("German", value);
        }

        [Fact]
        public void SearchActiveConnectionCountsOpenConnections()
        {
            S7DWPlant.Reset();
            S7DWPlant.SetParameter("LogDevices\\S7ONLINE", "NetType", "MPI");
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7DWPlant.AddStation(new InternalMpiAddress(3));
            S7Conn a = new S7Conn("S7ONLINE", ConnectTests.MpiStation(2));
            S7Conn b = new S7Conn("S7ONLINE", ConnectTests.MpiStation(3));
            // Two connections are opened on S7ONLINE, to stations 2 and 3. SearchActiveConection
            // counts both, and SilentRestart brings the count back to 0.
            Assert.Equal(0, a.Open(1, 1, 0));
            Assert.Equal(0, b.Open(1, 1, 0));
            S7Board board = new S7Board("S7ONLINE");
            int count = 0;
            Assert.Equal(0, board.SearchActiveConection("S7ONLINE", ref count));
            Assert.Equal(2, count);
            Assert.Equal(0, board.SilentRestart("S7ONLINE"));
            board.SearchActiveConection("S7ONLINE", ref count);
            Assert.Equal(0, count);
            // Each connection's message handler is stopped before Dispose.
            a.KillMessageHandler();
            b.KillMessageHandler();
            a.Dispose();
            b.Dispose();
        }

        [Fact]
        public void ReadNetworkCardInformationFillsLists()
        {
            S7DWPlant.Reset();
            S7DWPlant.SetParameter("Boards\\Eth0", "BoardMap", "TCPIP.1");
            S7DWPlant.SetParameter("Boards\\Eth0", "HardwareInstanceId", "PCI\\VEN_8086\\1");
            S7DWPlant.SetParameter("Boards\\Eth0", "MacAddress", "08-00-06-01-02-03");
            // IpAddresses is one semicolon-separated value that comes back split into a list.
            S7DWPlant.SetParameter("Boards\\Eth0", "IpAddresses", "127.0.0.5;127.0.0.6");
            EthernetBoard eb = new EthernetBoard();
            Assert.Equal(0, eb.ReadNetworkCardInformation("Eth0", "TCPIP.1", "PCI\\VEN_8086\\1"));
            Assert.Equal("08-00-06-01-02-03", eb.MacAddress);
            Assert.Equal(new[] { "127.0.0.5", "127.0.0.6" }, eb.IpAddresses);
            // An empty board map, or one that differs from the stored "TCPIP.1", gives 20754.
            Assert.Equal(20754, eb.ReadNetworkCardInformation("Eth0", "", "PCI\\VEN_8086\\1"));
            Assert.Equal(20754, eb.ReadNetworkCardInformation("Eth0", "TCPIP.2", "PCI\\VEN_8086\\1"));
        }

        [Fact]
        public void PluggedDeviceReportsItsInfo()
        {
            S7DWPlant.Reset();
            BlockingCollection<(int, int)> calls = new BlockingCollection<(int, int)>();
            MessageLoopTests.InitializeFresh((r, c) => calls.Add((r, c)), null);
            Guid usb = Guid.NewGuid();
            DeviceChangeNotifications dcn = new DeviceChangeNotifications();
            try
            {
                Assert.Equal(0, dcn.RegisterHardwareChanges(usb));
                // Plugging a device with a registered class GUID posts DBT_DEVICEARRIVAL with a
                // handle. GetDeviceInfo on that handle returns the reason and the device id
                // string.
                S7DWPlant.PlugDevice(usb, "USB\\VID_0908\\7", true);
                (int reason, int handle) call;
                Assert.True(calls.TryTake(out call, 5000));
                Assert.Equal(S7DWPlant.DBT_DEVICEARRIVAL, call.reason);
                int reason = 0;
                string id = null;
                Assert.Equal(0, dcn.GetDeviceInfo(call.handle, ref reason, ref id));
                Assert.Equal((S7DWPlant.DBT_DEVICEARRIVAL, "USB\\VID_0908\\7"), (reason, id));
                S7DWPlant.PlugDevice(usb, "USB\\VID_0908\\7", false);
                // Unplugging posts DBT_DEVICEREMOVECOMPLETE with the same handle as the arrival.
                Assert.True(calls.TryTake(out (int, int) pulled, 5000));
                Assert.Equal((S7DWPlant.DBT_DEVICEREMOVECOMPLETE, call.handle), pulled);
                dcn.UnRegisterHardwareChanges(usb);
            }
            finally
            {
                // Cleanup and Uninitialize run even on failure, keeping registrations and
                // callbacks out of later tests.
                dcn.Cleanup();
                S7MessageLoopManager.Uninitialize();
            }
        }

        [Fact]
        public void TraceWritesToDiagnosticsTrace()
        {
            StringWriter text = new StringWriter();
            var listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            S7Trace trace = new S7Trace();
            trace.Trace("trace one");
            // A value passed with a message is written as "message = value".
            trace.Trace("trace two", 5);
            S7Trace.TraceMe("trace three");
            Trace.Listeners.Remove(listener);
            listener.Flush();
            // (?s) lets "." match across lines, so the pattern checks that the three traces appear
            // in order.
            Assert.Matches("(?s)trace one.*trace two = 5.*trace three", text.ToString());
        }
    }
}
