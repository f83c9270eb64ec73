/*
 * Tests S7MessageLoopManager, which gives out a window handle and turns messages posted to it into
 * calls to the async or progress callback passed to Initialize. Its state is static, so
 * InitializeFresh is shared with PcStationTests to clear any loop left loaded before new callbacks
 * are installed.
 */
using System;
using System.Collections.Concurrent;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class MessageLoopTests
    {
        /// <summary>
        /// Ends a loop that earlier tests left loaded, so the next load takes these callbacks.
        /// </summary>
        internal static void InitializeFresh(AsynchronousCommandCallback asyncCallback, AsynchronousCommandCallback progressCallback)
        {
            // This may take more than one unload. Once nothing is loaded, a further unload returns
            // -1, as shown below.
            while (S7MessageLoopManager.MessageHandler != null)
            {
                S7MessageLoopManager.UnloadMessageHandler();
            }
            S7MessageLoopManager.Initialize(asyncCallback, progressCallback);
        }

        [Fact]
        public void PostedMessagesReachTheirCallbacks()
        {
            BlockingCollection<string> calls = new BlockingCollection<string>();
            InitializeFresh((r, c) => calls.Add("async " + r + " " + c), (r, c) => calls.Add("progress " + r + " " + c));
            try
            {
                S7MessageLoopManager.LoadMessageHandler();
                IntPtr hWnd = S7MessageLoopManager.HWnd;
                Assert.NotEqual(IntPtr.Zero, hWnd);
                // WM_USER, JOB_CALL and BLOCK_WM_PROGRESS with a zero second value go to the async
                // callback with both values. A nonzero progress value such as 50 goes to the
                // progress callback. SIMULATION_RECEIVE passes RequestId (77) in place of its
                // first value.
                S7MessageLoopManager.RequestId = 77;
                Win32MessageHandler.PostMessage(hWnd, S7Conn.WM_USER, 1, 2);
                Win32MessageHandler.PostMessage(hWnd, S7Conn.JOB_CALL, 3, 4);
                Win32MessageHandler.PostMessage(hWnd, S7Conn.BLOCK_WM_PROGRESS, 5, 0);
                Win32MessageHandler.PostMessage(hWnd, S7Conn.BLOCK_WM_PROGRESS, 6, 50);
                Win32MessageHandler.PostMessage(hWnd, S7Conn.SIMULATION_RECEIVE, 0, 8);
                string[] expected = { "async 1 2", "async 3 4", "async 5 0", "progress 6 50", "async 77 8" };
                foreach (string call in expected)
                {
                    string got;
                    // The 5000 ms timeout makes a lost message fail the test instead of hanging
                    // it. Checking the expected list in order also checks delivery order.
                    Assert.True(calls.TryTake(out got, 5000));
                    Assert.Equal(call, got);
                }
                // After the last unload, posting to the old handle fails.
                Assert.Equal(0, S7MessageLoopManager.UnloadMessageHandler());
                Assert.Equal(-1, S7MessageLoopManager.UnloadMessageHandler());
                Assert.False(Win32MessageHandler.PostMessage(hWnd, S7Conn.WM_USER, 1, 2));
            }
            finally
            {
                // Uninitialize runs even on failure, so these callbacks do not reach later tests.
                S7MessageLoopManager.Uninitialize();
            }
        }
    }
}
