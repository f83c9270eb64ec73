/*
 * Runs a hidden Win32 window on a dedicated worker thread and forwards the messages it receives to
 * two callbacks. S7MessageLoopManager keeps a load count guarded by a mutex. The first load starts
 * the thread, which builds an S7CentralMessageHandler with the callbacks stored by Initialize,
 * creates the window, signals the waiting loader and then runs the message queue. The static
 * MyEventHandler routes user, progress, simulation and device-change messages to the static async
 * or progress callback. The last unload posts WM_CLOSE, whose handling destroys the window and
 * unregisters its class; WM_DESTROY then posts the quit message, and the unloader joins the thread
 * for up to six seconds.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using System.Threading;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Holds a window handle and the Win32 helper for one loop. The callbacks and the last-built
    /// instance are static, so all instances share them and the static MyEventHandler reads them.
    /// </summary>
    public class S7CentralMessageHandler
    {
        private const uint WM_USER = 0x0400;
        /// <summary>
        /// Set by ThreadProc to a delegate for MyEventHandler; being a field, the delegate object
        /// stays referenced as long as this instance does.
        /// </summary>
        internal WindowProcCallback m_WindowProc;
        private Win32MessageHandler m_Win32Handler;
        
        internal delegate IntPtr WindowProcCallback(IntPtr hwnd, uint msg, uint wparam, IntPtr lparam);
        
        private IntPtr m_hWnd;
        public IntPtr hWnd {get {return m_hWnd;} set { m_hWnd = value;}}
        
        
        #region Start Handle Message loop	

        private const uint WM_CLOSE = 0x10;
        private const uint WM_DESTROY = 0x2;
        /// <summary>
        /// Equals WM_USER + 1; by the same arithmetic BLOCK_WM_PROGRESS is 0x040A and
        /// SIMULATION_RECEIVE is 0x040F.
        /// </summary>
        private const uint JOB_CALL = 0x0401;
        private const uint BLOCK_WM_PROGRESS = WM_USER + 10;
        private const uint SIMULATION_RECEIVE = WM_USER + 15;
        private const uint WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Static, so each constructor call replaces the callbacks for every instance.
        /// </summary>
        private static AsynchronousCommandCallback m_AsyncCallback;
        private static AsynchronousCommandCallback m_ProgressCallback;

        private static S7CentralMessageHandler m_class;

        public S7CentralMessageHandler()
        {
        }
        
        public S7CentralMessageHandler(AsynchronousCommandCallback asyncCallback, 
                                       AsynchronousCommandCallback progressCallback)
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::S7CentralMessageHandler()");
            // Records the newest instance for GetClass, so an earlier instance is no longer
            // returned.
            m_class = this;
            m_hWnd = IntPtr.Zero;
            m_AsyncCallback = asyncCallback;
            m_ProgressCallback = progressCallback;
        }

        public static S7CentralMessageHandler GetClass()
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::GetClass()");
            return m_class;
        }
        
        /// <summary>
        /// Each handled case except WM_CLOSE and WM_DESTROY leaves the switch with break, so after
        /// its callback runs the message still reaches DefWindowProc and that result is returned.
        /// Unlisted messages go to DefWindowProc directly.
        /// </summary>
        public static IntPtr MyEventHandler(IntPtr hwnd, uint msg, uint wparam, IntPtr lparam)
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler()");
            switch (msg)
            {
                case WM_USER  :
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_USER");
                    if (m_AsyncCallback != null)
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_USER  S7CentralMessageHandler.m_AsyncCallback != null");
                        m_AsyncCallback((int)wparam, lparam.ToInt32());
                    }
                    break;
                case SIMULATION_RECEIVE  :
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() SIMULATION_RECEIVE");
                    if (m_AsyncCallback != null)
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() SIMULATION_RECEIVE  S7CentralMessageHandler.m_AsyncCallback != null");
                        // The request id comes from S7MessageLoopManager.RequestId instead of
                        // wparam, so it must be set before this message arrives.
                        m_AsyncCallback(S7MessageLoopManager.RequestId, lparam.ToInt32());
                    }
                    break;
                case BLOCK_WM_PROGRESS:
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() BLOCK_WM_PROGRESS");
                    // A nonzero lparam is passed to the progress callback; zero goes to the async
                    // callback instead. For example, wparam 5 with lparam 0 calls
                    // m_AsyncCallback(5, 0).
                    if (lparam != IntPtr.Zero)
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() BLOCK_WM_PROGRESS lparam != IntPtr.Zero");
                        if (m_ProgressCallback != null)
                        {
                            S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() BLOCK_WM_PROGRESS lparam != IntPtr.Zero  m_ProgressCallback != null");
                            m_ProgressCallback((int)wparam, lparam.ToInt32());
                        }
                    }
                    else
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() BLOCK_WM_PROGRESS !(lparam != IntPtr.Zero)");
                        if (m_AsyncCallback != null)
                        {
                            S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() BLOCK_WM_PROGRESS !(lparam != IntPtr.Zero)  S7CentralMessageHandler.m_AsyncCallback != null");
                            m_AsyncCallback((int)wparam, lparam.ToInt32());
                        }
                    }
                    break;
                    
                case JOB_CALL:
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() JOB_CALL");
                    if (m_AsyncCallback != null)
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() JOB_CALL S7CentralMessageHandler.m_AsyncCallback != null");
                        m_AsyncCallback((int)wparam, lparam.ToInt32());
                    }
                    break;
                    
                // wparam is the event (arrival 0x8000, removal 0x8004), lparam the device handle.
                case WM_DEVICECHANGE:
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_DEVICECHANGE");
                    if (m_AsyncCallback != null)
                    {
                        S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_DEVICECHANGE S7CentralMessageHandler.m_AsyncCallback != null");
                        m_AsyncCallback((int)wparam, lparam.ToInt32());
                    }
                    break;

                case WM_CLOSE:
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_CLOSE");
                    {
                        int vMaxsize = 100;
                        // The class name is read before DestroyWindow because afterwards the
                        // handle no longer names a window; with a 100-character buffer,
                        // GetClassName keeps at most 99 characters of the name.
                        StringBuilder vClassName = new StringBuilder(vMaxsize);

                        Win32MessageHandler.GetClassName(hwnd, vClassName, vMaxsize);

                        // DestroyWindow sends WM_DESTROY to this procedure, which posts the quit
                        // message; failures here are only traced and the case still returns zero.
                        if (!Win32MessageHandler.DestroyWindow(hwnd))
                        {
                            S7DWTrace.TraceMe("DestroyWindow, error = " + Marshal.GetLastWin32Error());
                        }
                        if (!Win32MessageHandler.UnregisterClass(vClassName.ToString(), System.IntPtr.Zero))
                        {
                            S7DWTrace.TraceMe("UnregisterClass, error = " + Marshal.GetLastWin32Error());
                        }
                        return IntPtr.Zero;
                    }
                        
                
                case WM_DESTROY:
                    S7DWTrace.TraceMe("S7CentralMessageHandler::MyEventHandler() WM_DESTROY");

                    // PostQuitMessage puts WM_QUIT in this thread's queue, the standard signal for
                    // a GetMessage loop to end.
                    Win32MessageHandler.PostQuitMessage(0);
                    return IntPtr.Zero;

            }

            return Win32MessageHandler.DefWindowProc(hwnd, msg, (IntPtr)wparam, lparam);
        }
      
        #endregion End Handle Message loop			
         
    
        #region Start WM Message Handlers				

        /// <summary>
        /// Must follow CreateMsgHandler, since m_Win32Handler is null until then; the handle is
        /// both stored and returned.
        /// </summary>
        public IntPtr CreateHiddenWindow()
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::CreateHiddenWindow()");

            m_hWnd = m_Win32Handler.CreateForm();

            return m_hWnd;
        }

        /// <summary>
        /// Blocks the calling thread while it pumps messages; in ThreadProc it is the worker's last
        /// call.
        /// </summary>
        public void RunQueue()
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::RunQueue()");

            m_Win32Handler.RunMessageQueue();

        }

        public void CreateMsgHandler()
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::CreateMsgHandler()");

            m_Win32Handler = new Win32MessageHandler();
        }

        #endregion Stop WM Message Handlers

        /// <summary>
        /// Drops only the helper reference; the window and the static callbacks are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            S7DWTrace.TraceMe("S7CentralMessageHandler::Dispose()");
            m_Win32Handler = null;
        }
    }

    /// <summary>
    /// Static-only coordinator; the private constructor prevents instances.
    /// </summary>
    public class S7MessageLoopManager
    {
        #region Class Variables

        private static S7CentralMessageHandler s_MessageHandler;
        private static IntPtr s_hWnd;
        private static AsynchronousCommandCallback s_AsyncCallback;
        private static AsynchronousCommandCallback s_BlockProgressCallback;
        private static AutoResetEvent s_WindowsTrigger;
        private static Thread s_WorkerThread;
        private const uint WM_CLOSE = 0x10;
        /// <summary>
        /// Number of outstanding loads; it is changed only while s_Mutex is held.
        /// </summary>
        private static long s_LoadCounter = 0;
        private static Mutex s_Mutex = new Mutex();
	
        #endregion Class Variables

        #region Properties
	
        public static S7CentralMessageHandler MessageHandler {get {return s_MessageHandler;} set { s_MessageHandler = value;}}
        public static IntPtr HWnd { get { return s_hWnd; } set { s_hWnd = value; } }
        /// <summary>
        /// Passed as the request id for SIMULATION_RECEIVE messages.
        /// </summary>
        public static int RequestId { get; set; }

		#endregion Properties

        #region Constructors

        private S7MessageLoopManager()
        {
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Runs on the worker thread, so the window is created on that thread and its messages are
        /// pumped there. Set() wakes LoadMessageHandler only after s_hWnd has been assigned.
        /// </summary>
        private static void ThreadProc()
        {
            S7DWTrace.TraceMe("S7MessageLoopManager::ThreadProc()");

            Thread.CurrentThread.Name = "Message loop thread";

            s_MessageHandler = new S7CentralMessageHandler(s_AsyncCallback, s_BlockProgressCallback);

            s_MessageHandler.CreateMsgHandler();
            s_MessageHandler.m_WindowProc = new S7CentralMessageHandler.WindowProcCallback(S7CentralMessageHandler.MyEventHandler);

            s_hWnd = s_MessageHandler.CreateHiddenWindow();
            s_WindowsTrigger.Set();

            s_MessageHandler.RunQueue();	
        }

        /// <summary>
        /// Only stores the callbacks. They reach the handler when ThreadProc constructs it, so
        /// calls made after the thread has started do not change the running handler.
        /// </summary>
        public static void Initialize(AsynchronousCommandCallback asyncCallback, AsynchronousCommandCallback progressCallback)
        {
            S7DWTrace.TraceMe("S7MessageLoopManager::Initialize()");

            s_AsyncCallback = asyncCallback;
            s_BlockProgressCallback = progressCallback;
        }

        /// <summary>
        /// Clears the stored callbacks for the next load; a handler already built keeps its own
        /// static copies.
        /// </summary>
        public static void Uninitialize()
        {
            S7DWTrace.TraceMe("S7MessageLoopManager::Uninitialize()");

            s_AsyncCallback = null;
            s_BlockProgressCallback = null;
        }

        public static void LoadMessageHandler()
        {
            S7DWTrace.TraceMe("S7MessageLoopManager::LoadMessageHandler()");
            // Waits until an unload that holds the mutex (at most its 6-second join) is done, so
            // the counter and the worker are never changed without it.
            s_Mutex.WaitOne(); 
            Interlocked.Increment(ref s_LoadCounter);

            // Starts a thread on the first load, or when the previous worker is missing or has
            // exited. For example, a second load with a live worker only raises the count from 1
            // to 2.
            if (s_LoadCounter == 1 || s_WorkerThread == null || !s_WorkerThread.IsAlive)
            {
                if (s_WindowsTrigger == null)
                {
                    s_WindowsTrigger = new AutoResetEvent(false);
                }

                s_WorkerThread = new Thread(new ThreadStart(ThreadProc));
                s_WorkerThread.Start();

                // Waits up to 6000 ms for ThreadProc to signal that the window exists; the result
                // of the wait is not used.
                s_WindowsTrigger.WaitOne(6 * 1000, false);
            }

            s_Mutex.ReleaseMutex();

        }

        public static int UnloadMessageHandler()
        {
            S7DWTrace.TraceMe("S7MessageLoopManager::UnloadMessageHandler()");
            s_Mutex.WaitOne(); 
            Interlocked.Decrement(ref s_LoadCounter);
            // Turns -1 back into 0, so an unload with no matching load (count 0, then -1, then 0)
            // leaves the count at zero.
            Interlocked.CompareExchange(ref s_LoadCounter, 0, -1);
            // Teardown happens only when the count reaches zero and a handler exists. It returns 0
            // then and -1 otherwise, including while loads remain.
            if (s_LoadCounter == 0 &&  s_MessageHandler != null)
            {
                IntPtr hWnd = HWnd;

                // PostMessage returns without waiting. The worker handles WM_CLOSE on its own
                // thread, and the Join below waits for its loop to end.
                Win32MessageHandler.PostMessage(hWnd, WM_CLOSE, 0, 0);

                if (s_WorkerThread != null)
                {
                    s_WorkerThread.Join(6 * 1000);
                }

                // These fields are cleared even if Join timed out, so the next load starts a new
                // thread.
                s_MessageHandler = null;
                s_WorkerThread = null;
                s_WindowsTrigger.Dispose();
                s_WindowsTrigger = null;
                s_Mutex.ReleaseMutex();
                return 0;
            }

            s_Mutex.ReleaseMutex();
            return -1;
        }
		#endregion Methods
    }
}
