/*
 * Wraps a DWDeviceChangeNotifications object so callers can register a GUID for hardware-change
 * notifications and then query the device behind a notification. Registration uses the window
 * handle of the shared S7MessageLoopManager. The constructor loads that message handler and
 * Cleanup unloads it, so registration calls belong between the two.
 */
using System;
using System.Runtime.InteropServices;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
  public class DeviceChangeNotifications
  {
    private S7Trace m_Trace;
    private DWDeviceChangeNotifications m_DWDeviceChangeNotifications;

    public DeviceChangeNotifications()
    {
      m_Trace = new S7Trace();
      m_Trace.Trace("DeviceChangeNotifications::DeviceChangeNotifications()");

      // The message handler is loaded before the wrapper is created, so S7MessageLoopManager.HWnd
      // is set up before any registration call reads it.
      S7MessageLoopManager.LoadMessageHandler();
      m_DWDeviceChangeNotifications = new DWDeviceChangeNotifications();
    }

    public void Cleanup()
    {
      S7MessageLoopManager.UnloadMessageHandler();
    }

    public int RegisterHardwareChanges(Guid Guid)
    {
      m_Trace.Trace("DeviceChangeNotifications::RegisterHardwareChanges()");
      // The handle is read on each call rather than cached, so each registration uses the message
      // loop's current window.
      IntPtr hWnd = S7MessageLoopManager.HWnd;

      return m_DWDeviceChangeNotifications.RegisterHardwareChanges(hWnd, Guid);
    }

    public void UnRegisterHardwareChanges(Guid Guid)
    {
      m_DWDeviceChangeNotifications.UnRegisterHardwareChanges(Guid);
    }

    public int GetDeviceInfo(int deviceHndl, ref int changeEventReason, ref string hrdwInsId)
    {
      return m_DWDeviceChangeNotifications.GetDeviceInfo(deviceHndl, ref changeEventReason, ref hrdwInsId);
    }
  }
}
