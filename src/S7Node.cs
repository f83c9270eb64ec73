using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /*
	* Class: S7Node
	* Internal .net-wrapper class to expand the S7-Node-Class to NetConfiguration.Design
    * 
    * Refactored to be able to use the new DynamicModeManager classes in .net
    * and warper and core code implement the common used functions in the 
    * OLMs project

	*/
    public class S7Node
    {
        // MY MEMBERS
        S7Conn m_MyConn;
        /// <summary>
        /// Each node keeps its own trace object; the Boot trace lines show entry, the failing step
        /// and the final result.
        /// </summary>
        S7Trace m_Trace;

        // S7DWWrapper class
        S7DWNode m_S7DWNode;
             
        // DEFAULT
        public S7Node()
        {
            m_Trace = new S7Trace();
            m_S7DWNode = new S7DWNode();
        }

        /// <summary>
        /// The connection must not be null; its wrapper connection is used at once and kept for
        /// Boot, ClearRemoteMC and ShowLocation.
        /// </summary>
        public S7Node(S7Conn conn)
        {
            S7DWConn MyDwConn = conn.DWConn;
            m_MyConn = conn;
            m_Trace = new S7Trace();
            m_S7DWNode = new S7DWNode(MyDwConn);
        }
        
        /*
        * Function: Boot
        * Here called from Node.c .
        * Opens c++ windows for message handling.
        * Registers windows class for event notification.
        * 
        * Param:    objType DIRECT or SUBNET
        * Returns:  0 for success or standard error code
        */
        public int Boot(int objType)
        {
            // Boot needs the connection from the second constructor; with the default constructor
            // m_MyConn stays null.
            m_Trace.Trace("==> S7Node::Boot()");
            int result = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            bool bOpHack = false;
            bool bPcTcloc = false;

            // Only adaptor access and ISO PG/OS connections set a flag; every other connection
            // type boots with both flags false.
            switch (m_MyConn.ConnType)
            {
                case OamAddressFamily.AdaptorAccess:
                    bPcTcloc = true;
                    break;
                case OamAddressFamily.IsoPgOs:
                    bOpHack = true;
                    break;
            }

            result = m_S7DWNode.Boot(hWnd, objType, m_MyConn.DWConn, bPcTcloc, bOpHack);
            // On failure the wrapper's result flags are tested in order, so when several are set
            // the last one wins: no memory beats invalid parameters, which beats a wrong device
            // name.
            if (result != 0)
            {
                if (m_S7DWNode.Results.WrongDeviceName == true)
                {
                    result = (int)Error.OA_ENODENAME;
                }
                if (m_S7DWNode.Results.InvalidParameters == true)
                {
                    result = (int)Error.OA_EINVAL;
                }
                if (m_S7DWNode.Results.NoLocalMemoryAvailable == true)
                {
                    result = (int)Error.OA_ENOMEM;
                }
                // Any other failure code is returned as the wrapper gave it.
                m_Trace.Trace("<== S7Node::Boot() - PrepareAddressForOpen failed with " + result);
                return result;
            }

            // This flag is read only after a successful boot and turns the zero result into
            // OA_EREMOTETYPE, a warning the caller has to tell apart from hard errors.
            if (m_S7DWNode.Results.L7InconsistentTypeSpecification == true)
            {
                // we got an OS type for Type S7-300: Type accepted and set to S7-300; S7-400: not able to set; no error
                result = (int)Error.OA_EREMOTETYPE; 
            }

            m_Trace.Trace("<== S7Node::Boot() - finished. result=" + result);
            return result;
        }

        /*
        * Function: StartNode
        * Function to supoort StartNode functionality in Configuration
        * 
        */
        public int StartNode()
        {
            m_Trace.Trace("S7Node::StartNode()");
            return m_S7DWNode.StartNode( );
        }

        /*
        * Function: StopNode
        * Function to supoort StopNode functionality in Configuration
        * 
        */
        public int StopNode( )
        {
            m_Trace.Trace("S7Node::StopNode()");
            return m_S7DWNode.StopNode( );
        }

        /*
        * Function: ResumeNode
        * Function to supoort ResumeNode functionality in Configuration
        * 
        */
        public int ResumeNode( )
        {
            m_Trace.Trace("S7Node::ResumeNode()");
            return m_S7DWNode.ResumeNode();
        }

        /*
        * Function: MemMode
        * Function to supoort MemMode functionality in Configuration
        * 
        */
        public int MemMode(DynamicModeManager dynamicMode, OamMemModeFlag flags)
        {
            // With no manager, mode, request id and confirm id go out as zero, the same as a PG or
            // OP port access.
            m_Trace.Trace("S7Node::MemMode()");
            int result = 0;
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            ushort myDynMode = 0;
            UInt32 myRequestID = 0;
            UInt16 myConfirmID = 0;
            
            if (dynamicMode != null)
            {
                myDynMode = dynamicMode.DynamicMode;
                myRequestID = dynamicMode.RequestId;
                myConfirmID = dynamicMode.ConfirmId;
            }
            // Only Ram and Eprom are accepted; any other flag value returns OA_EINVAL without a
            // call to the node.
            switch (flags)
            {
                case OamMemModeFlag.Ram:
                    result = m_S7DWNode.MemMode_Ram(hWnd, myDynMode, myRequestID, myConfirmID);
                    break;
                case OamMemModeFlag.Eprom:
                    result = m_S7DWNode.MemMode_Eprom(hWnd, myDynMode, myRequestID, myConfirmID);
                    break;
                default:
                    return (int)Error.OA_EINVAL;
            }
            return result;
        }

        /*
        * Function: ClearRemoteMC
        * Simulates hardware reset with S7 function
        * 
        * 
        * Param:    none
        * Returns:  0 for success or standard error code
        */
        public int ClearRemoteMC()
        {
            m_Trace.Trace("S7Node::ClearRemoteMC()");
            IntPtr hWnd = S7MessageLoopManager.HWnd;
            // The reset goes through the debug wrapper of this connection, so the node must have
            // been built with a connection.
            return m_S7DWNode.ClearRemoteMC(m_MyConn.Debug.DWDebug, hWnd);
        }

        /*
        * Function: ShowLocation
        * Function to supoort ShowLocation functionality in Configuration
        * 
        */
        public int ShowLocation(DynamicModeManager dynamicMode)
        {
            m_Trace.Trace("S7Node::ShowLocation()");
            int result = 0;

            IntPtr hWnd = S7MessageLoopManager.HWnd;

            if (dynamicMode == null)
                result = m_S7DWNode.ShowLocation(hWnd, m_MyConn.NoMsgHandler, 0,0,0);
            else
                result = m_S7DWNode.ShowLocation(hWnd, m_MyConn.NoMsgHandler, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId);
            
            // A protocol error from the location request is reported as OA_ENODEVICE, so callers
            // see only that code for that case.
            if (result == (int)Error.OA_EPROTOCOL)
            {
                result = (int)Error.OA_ENODEVICE;
            }
            return result;
        }

        /*
        * Function: StartHNode
        * Function to supoort StartHNode functionality in Configuration
        * 
        */
        public int StartHNode(short cpu_id, ref byte state)
        {
            m_Trace.Trace("S7Node::StartHNode()");
            return m_S7DWNode.StartHNode(cpu_id, ref state);
        }

        /*
        * Function: StopHNode
        * Function to supoort StopHNode functionality in Configuration
        * 
        */
		public int StopHNode(short cpu_id, ref byte state)
        {
            m_Trace.Trace("S7Node::StopHNode()");
            return m_S7DWNode.StopHNode(cpu_id, ref state);
        }
    }
}
