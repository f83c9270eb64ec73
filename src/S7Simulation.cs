using System;
using Siemens.Automation.OnlineAccess.S7DosWrapper;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Owns a simulation wrapper and, after InstallSimulationNotify, a share in the shared message
    /// loop.
    /// </summary>
    public class S7Simulation : IDisposable
    {
        // TRACE LOG OBJECTS
        private S7Trace m_Trace;

        // MY MEMBERS
        private bool m_MsgLoopActive;

        // S7DWWrapper class
        private S7DWSimulation m_S7DWSimulation; 

        // internal support
        private bool m_Disposed;

        // properties
        public IntPtr HWnd { get { return m_S7DWSimulation.HWnd; } set { m_S7DWSimulation.HWnd = value; } }

        /// <summary>
        /// True only between InstallSimulationNotify loading the loop and KillMsgHandler unloading
        /// it.
        /// </summary>
        public bool MsgLoopActive{ get { return m_MsgLoopActive; } }

        // constructor
        public S7Simulation()
        {
            m_Trace = new S7Trace();
            m_Trace.Trace("S7Simulation::S7Simulation()" );
            m_MsgLoopActive = false;
            m_S7DWSimulation = new S7DWSimulation();
        }

        // interface
        public void Dispose()
        {
            // A second Dispose returns at once, so the wrapper is disposed only once.
            if (m_Disposed)
                return;

            m_Disposed = true;

            // Releases the hook and the loop share here, since the finalizer is suppressed below.
            if (MsgLoopActive)
                UninstallSimulationNotify();
            m_S7DWSimulation.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called; it unhooks the notification only while this
        /// instance still owns the loop.
        /// </summary>
        ~S7Simulation()
        {
            if (MsgLoopActive)
                UninstallSimulationNotify();
        }


        /*
        * Function: KillMsgHandler
        * 
        * Param:    none
        * Returns:  0 for success or standard error code
        */
        public int KillMsgHandler()
        {
            // The wrapper's handler is killed first, before the loop is unloaded.
            m_S7DWSimulation.KillMsgHandler();

            // stop event handling and release msg loop
            if( m_MsgLoopActive )
            {
                // The loop is unloaded only if this instance loaded it, and the flag is cleared so
                // a second call does nothing.
                S7MessageLoopManager.UnloadMessageHandler();
                m_MsgLoopActive = false;
            }

            return 0;
        }

        /*
        * Function: SimulationOn
        * Registers the SIMATIC HMI Stations
        * 
        * Param:    none
        * Returns:  0 for success or error
        */
        public int SimulationOn()
        {
            m_Trace.Trace("S7Simulation: SimulationOn");
            int myResult = 0;
            myResult = m_S7DWSimulation.SimulationOn();
            
            // The wrapper signals success with 1: 1 becomes 0, 0 becomes OA_ENODEVICE, and any
            // other value is returned as it stands.
            if (myResult == 1)
                myResult = 0;
            else if (myResult == 0)
                myResult = (int)Error.OA_ENODEVICE;
            
            return myResult;
        }

        /*
        * Function: SimulationOff
        * Param:    none
        * Returns:  0 for success or standard error code
        */
        public int SimulationOff()
        {
            m_Trace.Trace("S7Simulation: SimulationOff");
            return m_S7DWSimulation.SimulationOff();
        }

        /*
        * Function: IsSimulationOn
        *
        * Param:    none
        * Returns:  TRUE if registered else FALSE
        */
        public int IsSimulationOn()
        {
            m_Trace.Trace("S7Simulation::IsSimulationOn()");
            return m_S7DWSimulation.IsSimulationOn();
        }

        /*
        * Function: SimulationOnOffCheck
        * first checks if there are running simulations on the S7 demo plugin (for the same Request ID)
        * then, if there are any and the first entry is turned on, and there's only one
        * then, it turns it off and calls the function back
        * if it turns off succesfully it adds one to the nSimulationCount
        * 
        * Param:    none
        * Returns:  0 if running simulations are found but were succesfully turned off, OA_ENODEVCIE else
        */
        public int SimulationOnOffCheck()
        {
            m_Trace.Trace("S7Simulation: SimulationOnOffCheck");
            return m_S7DWSimulation.SimulationOnOffCheck();
        }

        /*
        * Function: InstallSimulationNotify
        * Registers the C++ windows class to the set of applications, which get informed about simulation activities
        * also does some initialising - combined with the KillMsgHandler function it adds the ability to acces different
        * functions of the library
        * 
        * Param:    none
        * Returns:  0 for success or standard error code
        */
        
        public int InstallSimulationNotify(DynamicModeManager dynamicMode)
        {
            m_Trace.Trace("S7Simulation: InstallSimulationNotify");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            Int32 iId = 0;
            // A manager is required because its request id is given to the message loop; without
            // one the call returns OA_EINVAL.
            if (dynamicMode != null)
                iId = (Int32)dynamicMode.RequestId;
            else
                return (int)Error.OA_EINVAL;

            // The loop is loaded only once per instance; on later calls the request id is not
            // updated.
            if( m_MsgLoopActive == false )
            {
                // create msg loop
                S7MessageLoopManager.LoadMessageHandler();
                m_MsgLoopActive = true;
                HWnd = S7MessageLoopManager.HWnd;
                // The handle is read again after loading, because the one taken above may be from
                // before the loop existed.
                hWnd = S7MessageLoopManager.HWnd;
                S7MessageLoopManager.RequestId = iId;
            }

            // This message id must match the one used by UninstallSimulationNotify, or the hook is
            // not removed.
            return m_S7DWSimulation.InstallSimulationNotify(hWnd, S7Conn.SIMULATION_RECEIVE);
        }

        /*
        * Function: UninstallSimulationNotify
        * 
        * Param:    none
        * Returns:  0 for success or standard error code
        */
        public int UninstallSimulationNotify()
        {
            m_Trace.Trace("S7Simulation: UninstallSimulationNotify");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            var myResult = m_S7DWSimulation.UninstallSimulationNotify(hWnd, S7Conn.SIMULATION_RECEIVE);
            // The loop is released even when the uninstall fails, and the uninstall result is
            // still returned.
            KillMsgHandler();
            return myResult;
        }
    }
}
