using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Thin P/Invoke layer over the window-message functions of user32. It creates the hidden
    /// window whose window procedure is S7CentralMessageHandler.MyEventHandler and runs the
    /// message loop of the thread that created it. On Windows the functions come from user32.dll,
    /// elsewhere from libuser32.so (stubs/user32), which exports the same entry points.
    /// </summary>
    public class Win32MessageHandler
    {
        #region Native declarations

        private const string User32 = "user32";
        private const string ClassNamePrefix = "S7SDDnetMsgWnd";

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public S7CentralMessageHandler.WindowProcCallback lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public POINT pt;
        }

        [DllImport(User32, EntryPoint = "RegisterClassW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClass([In] ref WNDCLASS wndClass);

        [DllImport(User32, EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style,
                                                    int x, int y, int width, int height,
                                                    IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr param);

        [DllImport(User32, EntryPoint = "GetMessageW", SetLastError = true)]
        private static extern int GetMessage(out MSG msg, IntPtr hWnd, uint msgFilterMin, uint msgFilterMax);

        [DllImport(User32, EntryPoint = "TranslateMessage")]
        private static extern bool TranslateMessage([In] ref MSG msg);

        [DllImport(User32, EntryPoint = "DispatchMessageW")]
        private static extern IntPtr DispatchMessage([In] ref MSG msg);

        /// <summary>
        /// Copies the class name of the window into className (at most maxCount characters
        /// including the terminating zero) and returns the number of characters copied, 0 on error.
        /// </summary>
        [DllImport(User32, EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        /// <summary>
        /// Destroys the window; its window procedure receives WM_DESTROY before this returns. Must be
        /// called on the thread that created the window.
        /// </summary>
        [DllImport(User32, EntryPoint = "DestroyWindow", SetLastError = true)]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// Unregisters a window class. Fails while a window of that class still exists.
        /// </summary>
        [DllImport(User32, EntryPoint = "UnregisterClassW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool UnregisterClass(string className, IntPtr hInstance);

        /// <summary>
        /// Makes the calling thread's GetMessage return 0 (WM_QUIT) once the messages already
        /// posted to it have been retrieved.
        /// </summary>
        [DllImport(User32, EntryPoint = "PostQuitMessage")]
        public static extern void PostQuitMessage(int exitCode);

        /// <summary>
        /// Default processing for messages the window procedure does not handle.
        /// </summary>
        [DllImport(User32, EntryPoint = "DefWindowProcW")]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Appends a message to the queue of the thread that owns the window and returns at once.
        /// Returns false for an unknown window.
        /// </summary>
        [DllImport(User32, EntryPoint = "PostMessageW", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        #endregion Native declarations

        #region Class Variables

        /// <summary>
        /// Makes every registered class name unique within the process.
        /// </summary>
        private static int s_ClassCounter = 0;

        /// <summary>
        /// The window procedure handed to native code; kept here so it stays reachable as long as
        /// this handler, and therefore its window, exists.
        /// </summary>
        private S7CentralMessageHandler.WindowProcCallback m_WindowProc;

        #endregion Class Variables

        #region Constructors

        public Win32MessageHandler()
        {
            S7DWTrace.TraceMe("Win32MessageHandler::Win32MessageHandler()");
            m_WindowProc = null;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Registers a window class with a new name whose window procedure is
        /// S7CentralMessageHandler.GetClass().m_WindowProc, and creates a hidden window of that
        /// class owned by the calling thread. Returns the window handle, or IntPtr.Zero on error.
        /// </summary>
        public IntPtr CreateForm()
        {
            S7DWTrace.TraceMe("Win32MessageHandler::CreateForm()");

            S7CentralMessageHandler vHandler = S7CentralMessageHandler.GetClass();
            if (vHandler == null || vHandler.m_WindowProc == null)
            {
                S7DWTrace.TraceMe("Win32MessageHandler::CreateForm() no window procedure");
                return IntPtr.Zero;
            }
            m_WindowProc = vHandler.m_WindowProc;

            string vClassName = ClassNamePrefix + Interlocked.Increment(ref s_ClassCounter).ToString();

            WNDCLASS vWndClass = new WNDCLASS();
            vWndClass.lpfnWndProc = m_WindowProc;
            vWndClass.lpszClassName = vClassName;

            if (RegisterClass(ref vWndClass) == 0)
            {
                S7DWTrace.TraceMe("RegisterClass, error = " + Marshal.GetLastWin32Error());
                return IntPtr.Zero;
            }

            // No WS_VISIBLE style: the window is never shown, it only receives messages.
            IntPtr vhWnd = CreateWindowEx(0, vClassName, vClassName, 0, 0, 0, 0, 0,
                                          IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (vhWnd == IntPtr.Zero)
            {
                S7DWTrace.TraceMe("CreateWindowEx, error = " + Marshal.GetLastWin32Error());
                UnregisterClass(vClassName, IntPtr.Zero);
                return IntPtr.Zero;
            }

            return vhWnd;
        }

        /// <summary>
        /// Retrieves and dispatches the messages of the calling thread until GetMessage returns 0
        /// (WM_QUIT) or -1 (error).
        /// </summary>
        public void RunMessageQueue()
        {
            S7DWTrace.TraceMe("Win32MessageHandler::RunMessageQueue()");

            MSG vMsg;
            int vResult;
            while ((vResult = GetMessage(out vMsg, IntPtr.Zero, 0, 0)) != 0)
            {
                if (vResult == -1)
                {
                    S7DWTrace.TraceMe("GetMessage, error = " + Marshal.GetLastWin32Error());
                    break;
                }
                TranslateMessage(ref vMsg);
                DispatchMessage(ref vMsg);
            }

            S7DWTrace.TraceMe("Win32MessageHandler::RunMessageQueue() end");
        }

        #endregion Methods
    }
}
