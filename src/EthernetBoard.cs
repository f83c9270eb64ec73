/*
 * Holds the settings of one network adapter (addressing flags, status, flags, MAC address and
 * address lists) by passing every property straight through to a DWEthernetBoard instance.
 * ReadNetworkCardInformation checks its three text arguments and then lets that same instance read
 * the card. Because the properties and the read share one instance, the properties expose whatever
 * state that instance holds.
 */
using System.Collections.Generic;
using Siemens.Automation.OnlineAccess.S7DosWrapper;


namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
  public class EthernetBoard
  {
    private S7Trace m_Trace;
    /// <summary>
    /// Created once in the constructor and never replaced, so every property and
    /// ReadNetworkCardInformation act on the same object.
    /// </summary>
    private DWEthernetBoard m_DWEthernetBoard;
    
    public bool IsAutomaticPrivateAddressingActive
    {
      get { return m_DWEthernetBoard.IsAutomaticPrivateAddressingActive; }
      set { m_DWEthernetBoard.IsAutomaticPrivateAddressingActive = value; }
    }

    public bool IsDhcpEnabled
    {
      get { return m_DWEthernetBoard.IsDhcpEnabled; }
      set { m_DWEthernetBoard.IsDhcpEnabled = value; }
    }

    /// <summary>
    /// The wrapper stores a uint and this property exposes an int. In the default unchecked context
    /// a stored 0x80000000 reads as -2147483648, and writing that value back restores the same
    /// bits. Flags below converts the same way.
    /// </summary>
    public int OperationStatus
    {
      get { return (int)m_DWEthernetBoard.OperationStatus; }
      set { m_DWEthernetBoard.OperationStatus = (uint)value; }
    }

    public int Flags
    {
      get { return (int)m_DWEthernetBoard.Flags; }
      set { m_DWEthernetBoard.Flags = (uint)value; }
    }

    public string MacAddress
    {
      get { return m_DWEthernetBoard.MacAddress; }
      set { m_DWEthernetBoard.MacAddress = value; }
    }
    
    public List<string> DhcpServerAddresses
    {
      get { return m_DWEthernetBoard.DhcpServerAddresses; }
      set { m_DWEthernetBoard.DhcpServerAddresses = value; }
    }

    public List<string> DnsAddresses
    {
      get { return m_DWEthernetBoard.DnsAddresses; }
      set { m_DWEthernetBoard.DnsAddresses = value; }
    }

    public List<string> IpAddresses
    {
      get { return m_DWEthernetBoard.IpAddresses; }
      set { m_DWEthernetBoard.IpAddresses = value; }
    }

    public List<string> SubNetMasks
    {
      get { return m_DWEthernetBoard.SubNetMasks; }
      set { m_DWEthernetBoard.SubNetMasks = value; }
    }

    public EthernetBoard()
    {
      m_Trace = new S7Trace();
      m_DWEthernetBoard = new DWEthernetBoard();
    }

    /// <summary>
    /// The checks run in order and treat null and empty alike. An empty boardName returns 20500,
    /// which the trace labels OamWrongDeviceName, even when the other two arguments are also empty.
    /// An empty boardMap or hardwareInstanceId returns 20754, which the trace labels
    /// OamInvalidParameters. Only when all three are non-empty does the call reach the wrapper, and
    /// its result is returned unchanged.
    /// </summary>
    public int ReadNetworkCardInformation(string boardName, string boardMap, string hardwareInstanceId)
    {
      m_Trace.Trace(">> EthernetBoard::GetNetworkCardInformation");

      int ret = 0;

      if (boardName == null || boardName.Length == 0)
      {
        m_Trace.Trace("<< EthernetBoard::GetNetworkCardInformation boardName not available. return OamWrongDeviceName");
        return 20500;
      }
      if (boardMap == null || boardMap.Length == 0)
      {
        m_Trace.Trace("<< EthernetBoard::GetNetworkCardInformation boardMap not available. return OamInvalidParameters");
        return 20754;
      }
      if (hardwareInstanceId == null || hardwareInstanceId.Length == 0)
      {
        m_Trace.Trace("<< EthernetBoard::GetNetworkCardInformation hardwareInstanceId not available. return OamInvalidParameters");
        return 20754;
      }

      m_Trace.Trace(string.Format("EthernetBoard::GetNetworkCardInformation brdName={0};brdMap={1};instId{2}",boardName, boardMap, hardwareInstanceId));

      // The wrapper's return code is passed back as is, with no remapping.
      ret = m_DWEthernetBoard.ReadNetworkCardInformation(boardName, boardMap, hardwareInstanceId);

      m_Trace.Trace(string.Format("<< EthernetBoard::GetNetworkCardInformation return={0}", ret));
      return ret;
    }
  }
}
