/*
 * Runs connection requests in dynamic mode 2 against the simulated plant and blocks on a
 * ManualResetEventSlim until the confirmation callback fires. OnConfirm records the ids and sets
 * the event, and Await checks those ids against the ones it sent. The tests check that results
 * kept under each request id can be fetched with GetAsyncResult and that an aborted request's
 * result is gone. They also check that message registration depends on the dynamic mode and that
 * the endpoint directory keeps only some endpoints.
 */
using System;
using System.Threading;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class AsyncTests
    {
        /// <summary>
        /// Shared between OnConfirm, which runs on the callback side, and Await; Await resets it
        /// before each request so a confirmation left from an earlier request cannot satisfy the
        /// next wait.
        /// </summary>
        private readonly ManualResetEventSlim m_Done = new ManualResetEventSlim();
        /// <summary>
        /// These hold the ids carried by the last confirmation, which Await compares with the ids
        /// it sent.
        /// </summary>
        private int m_RequestId;
        private int m_ConfirmId;

        /// <summary>
        /// Handed to MessageLoopTests.InitializeFresh as the confirmation callback; it stores both
        /// ids before setting the event, so the reads after the wait see this confirmation's ids.
        /// </summary>
        private void OnConfirm(int requestId, int confirmId)
        {
            m_RequestId = requestId;
            m_ConfirmId = confirmId;
            m_Done.Set();
        }

        /// <summary>
        /// Runs a mode-2 request and waits for the callback that confirms it.
        /// </summary>
        private DynamicModeManager Await(uint requestId, Func<DynamicModeManager, int> call)
        {
            // The confirm id is the request id plus one, so the checks below can tell the two
            // apart: request 10 expects confirm 11.
            DynamicModeManager dyn = new DynamicModeManager { DynamicMode = 2, RequestId = requestId, ConfirmId = (ushort) (requestId + 1) };
            m_Done.Reset();
            // The call must return 0 at once; the confirmation arrives separately through the
            // callback.
            Assert.Equal(0, call(dyn));
            // If no confirmation comes within five seconds, the test fails instead of hanging.
            Assert.True(m_Done.Wait(5000));
            Assert.Equal((int) requestId, m_RequestId);
            Assert.Equal((int) requestId + 1, m_ConfirmId);
            return dyn;
        }

        [Fact]
        public void AsyncRequestsReachCallbackAndKeepResults()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalMpiAddress(7));
            MessageLoopTests.InitializeFresh(OnConfirm, null);
            S7Conn conn = new S7Conn("S7ONLINE", ConnectTests.MpiStation(7));
            try
            {
                S7FunctionType type = S7FunctionType.Zero;
                ushort plcId = 0;
                byte[] buffer = new byte[0x100];
                uint count = 0;
                uint errorIndex = 0;
                long read = 0;
                // Open is also done in mode 2, so all later requests run on a connection that is
                // already open.
                DynamicModeManager dyn = Await(10, d => conn.Open(d, 0, null, ref errorIndex));
                Assert.Equal(0, conn.GetAsyncResult(dyn, ref type, ref plcId, ref buffer, ref count));
                Assert.Equal(S7FunctionType.Open, type);

                dyn = Await(11, d => conn.ReadSzl(d, 0x424, 0, ref buffer, ref read));
                Assert.Equal(0, conn.GetAsyncResult(dyn, ref type, ref plcId, ref buffer, ref count));
                Assert.Equal(S7FunctionType.ReadSzl, type);
                // A 0x424 list read yields 28 bytes, and the low four bits of byte 11 must equal
                // the station's run state.
                Assert.Equal(28u, count);
                Assert.Equal(S7DWStation.STATE_RUN, buffer[11] & 15);

                dyn = Await(12, d => conn.ReadSzl(d, 0x424, 0, ref buffer, ref read));
                // Aborting a request that was already confirmed still returns 0 and reports its
                // function type.
                int ret = conn.AbortAsyncRequest(dyn, ref type, ref plcId, ref count);
                Assert.Equal(0, ret);
                Assert.Equal(S7FunctionType.ReadSzl, type);
                // Cleared so that a ReadSzl left in the variable by the abort cannot pass for a
                // kept result; Zero afterwards shows the abort dropped it.
                type = S7FunctionType.Zero;
                Assert.Equal(0, conn.GetAsyncResult(dyn, ref type, ref plcId, ref buffer, ref count));
                Assert.Equal(S7FunctionType.Zero, type);

                dyn = Await(13, d => conn.Close(d));
                Assert.Equal(0, conn.GetAsyncResult(dyn, ref type, ref plcId, ref buffer, ref count));
                Assert.Equal(S7FunctionType.Close, type);
            }
            finally
            {
                // Runs even when an assert fails, so the next test starts without this connection
                // or callback on the static message loop.
                conn.Dispose();
                S7MessageLoopManager.Uninitialize();
            }
        }

        [Fact]
        public void MessageRegistration()
        {
            S7DWPlant.Reset();
            S7DWStation station = S7DWPlant.AddStation(new InternalMpiAddress(8));
            S7Conn conn = new S7Conn("S7ONLINE", ConnectTests.MpiStation(8));
            Assert.Equal(0, conn.Open(1, 1, 0));
            DynamicModeManager mode3 = new DynamicModeManager { DynamicMode = 3 };
            DynamicModeManager mode2 = new DynamicModeManager { DynamicMode = 2 };
            // Mode 2 is refused with 20754 (the code the stubs return for invalid parameters),
            // while mode 3 is accepted and records the user on the station.
            Assert.Equal(20754, conn.RegisterMsgMode(mode2, "USER", OamSystemNotificationTypes.None));
            Assert.Equal(0, conn.RegisterMsgMode(mode3, "USER", OamSystemNotificationTypes.None));
            Assert.True(station.MessageUsers.ContainsKey("USER"));
            Assert.Equal(20754, conn.UnregisterMsgMode(mode2, "USER"));
            Assert.Equal(0, conn.UnregisterMsgMode(mode3, "USER"));
            // The second unregister of the same user fails, which shows the first one removed it.
            Assert.Equal(20754, conn.UnregisterMsgMode(mode3, "USER"));
            conn.Close(null);
            conn.Dispose();
        }

        [Fact]
        public void EndpointWalkFillsCollection()
        {
            S7DWPlant.Reset();
            S7DWStation station = S7DWPlant.AddStation(new InternalIpAddress(new byte[] { 127, 0, 0, 9 }));
            // Endpoints 1 and 3 are added as device-type endpoints and endpoint 2 is not; the walk
            // below depends on this flag.
            S7DWPlant.AddPnioEndpoint(station, 1, 42, 0, "127.0.0.10", true);
            S7DWPlant.AddPnioEndpoint(station, 2, 42, 1, "127.0.0.11", false);
            S7DWPlant.AddPnioEndpoint(station, 3, 42, 2, "127.0.0.12", true);
            S7Conn conn = new S7Conn("S7ONLINE", ConnectTests.MpiStation(9));
            PnioEndpointCollection endpoints = new PnioEndpointCollection();
            byte[] ip = { 127, 0, 0, 9 };
            // A Multidevice walk keeps only the endpoints added with the device-type flag, in the
            // order they were added: ids 1 and 3. The second item is therefore endpoint 3, at
            // 127.0.0.12.
            Assert.Equal(0, conn.DirEndpointMap(endpoints, "S7ONLINE", ip, OamPnioTargetType.Multidevice));
            Assert.Equal(new[] { 1, 3 }, endpoints.Items.ConvertAll(e => e.DeviceId).ToArray());
            Assert.Equal("127.0.0.12", endpoints.Items[1].IpAddress);
            // Asking for the Device target type with the same setup gives 20754.
            Assert.Equal(20754, conn.DirEndpointMap(endpoints, "S7ONLINE", ip, OamPnioTargetType.Device));
            conn.Dispose();
        }
    }
}
