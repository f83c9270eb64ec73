// Stand-in for the callers' interface assembly: plain classes implementing the interfaces
// that the library's public calls take, so a caller can build its arguments.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.OnlineInterface
{
    public class SPS7Address : IOamAddress, IOamS7Address, ISPS7Address
    {
        public OamAddressFamily Family { get { return OamAddressFamily.OamAddressFamilyS7Sps7; } }
        public int ResourceId { get; set; }
        public IMediumAddress NextS7GatewayAddress { get; set; }
        public IMediumAddress RemoteStationAddress { get; set; }
        public bool IsVmdidAddress { get; set; }
        public int VmdId { get; set; }
        public int Rack { get; set; }
        public int Slot { get; set; }
    }

    public class DpSlaveAddress : IOamAddress, IOamS7Address, IDpSlaveAddress
    {
        public OamAddressFamily Family { get { return OamAddressFamily.OamAddressFamilyDpSlave; } }
        public int ResourceId { get; set; }
        public IOamDpv1Info DpV1Info { get; set; }
        public IMediumAddress NextS7GatewayAddress { get; set; }
        public ISPS7Address RemoteDatasetGateway { get; set; }
        public IMediumAddress RemoteStationAddress { get; set; }
        public bool IsS7Address { get; set; }
        public int Rack { get; set; }
        public int Slot { get; set; }
        public int Api { get; set; }
        public int Scl { get; set; }
    }

    public class PnioAddress : IOamAddress, IOamS7Address, IPnioAddress
    {
        public OamAddressFamily Family { get { return OamAddressFamily.OamAddressFamilyPnioC2; } }
        public int ResourceId { get; set; }
        public IMediumAddress RemoteStationAddress { get; set; }
        public IOamPnioEndpoint Endpoint { get; set; }
        public int PnioApi { get; set; }
        public OamPnioTargetType TargetType { get; set; }
    }

    public class EthernetDiscoverAddress : IOamAddress, IOamS7Address, IEthernetDiscoverAddress
    {
        public OamAddressFamily Family { get { return OamAddressFamily.OamAddressFamilyEthernetDiscover; } }
        public int ResourceId { get; set; }
        public IOamMacAddress RemoteStationAddress { get; set; }
    }

    public class S7USBDiscoverAddress : IOamAddress, IS7USBDiscoverAddress
    {
        public OamAddressFamily Family { get; set; }
        public IMediumAddress RemoteStationAddress { get; set; }
    }

    public class OamMpiAddress : IMediumAddress, IOamMpiAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolMpi; } }
        public byte[] SubnetId { get; set; }
        public int MpiAddress { get; set; }
    }

    public class OamProfibusAddress : IMediumAddress, IOamProfibusAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolProfibus; } }
        public byte[] SubnetId { get; set; }
        public int ProfibusAddress { get; set; }
    }

    public class OamSoftbusAddress : IMediumAddress, IOamSoftbusAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolVirtualS7MultipointInterface; } }
        public byte[] SubnetId { get; set; }
        public int SoftbusAddress { get; set; }
    }

    public class OamInternetProtocolAddress : IMediumAddress, IOamInternetProtocolAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolInternetProtocol; } }
        public byte[] SubnetId { get; set; }
        public IPAddress InternetProtocolAddress { get; set; }
        public IPAddress LocalIpv4SubnetMask { get; set; }
    }

    public class OamMacAddress : IOamMacAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolEthernet; } }
        public byte[] SubnetId { get; set; }
        public byte[] MacAddress { get; set; }
        public bool UseCd7 { get; set; }
        public bool PermanentStorage { get; set; }
    }

    public class OamS7USBAddress : IMediumAddress, IOamS7USBAddress, IOamS7USBAddressInternal
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolUsb; } }
        public byte[] SubnetId { get; set; }
        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public string SerialNumber { get; set; }
        public int DeviceAddress { get; set; }
        public int DeviceAddressInt { get { return DeviceAddress; } set { DeviceAddress = value; } }
    }

    public class OamSinautWanAddress : IMediumAddress, IOamSinautWanAddress
    {
        public OamProtocolType ProtocolType { get { return OamProtocolType.OamProtocolSinautWan; } }
        public byte[] SubnetId { get; set; }
        public int WanAddress { get; set; }
    }

    public class PnioEndpoint : IOamPnioEndpoint
    {
        public int DeviceId { get; set; }
        public int ManufactureId { get; set; }
        public int LocalIndex { get; set; }
    }

    public class Dpv1Info : IOamDpv1Info
    {
    }

    public class OnlineBlockHeader : IOnlineBlockHeader, IExtOnlineBlockHeader
    {
        public long TotalLength { get; set; }
        public long CodeLength { get; set; }
        public long SsbLength { get; set; }
        public long AddInfoLength { get; set; }
        public long LocalDataLength { get; set; }
        public int Pwd { get; set; }
        public byte Attribute { get; set; }
        public byte[] Timestamp1 { get; set; }
        public byte[] Timestamp2 { get; set; }
        public bool KnowHowProtected { get; set; }
        public OamBlockLanguage Language { get; set; }
        public string Producer { get; set; }
        public string Family { get; set; }
        public string Name { get; set; }
        public byte Version { get; set; }
        public int CheckSum { get; set; }
        public long PlcType { get; set; }
    }

    public class OamBlock : IOamBlock
    {
        public IOnlineBlockHeader Header { get; set; }
        public byte[] LoadableBinary { get; set; }
        public int Number { get; set; }
        public OamBlockType Type { get; set; }
        public OamBlockLocation Location { get; set; }
        public OamBlockBitmaps Bitmap { get; set; }
        public OamBlockLanguage Language { get; set; }
    }

    public class SystemStateRecord : IOamSystemStateRecord
    {
        public int SzlId { get; set; }
        public int Index { get; set; }
    }

    public class DptDataset : IOamDptDatasetInternal
    {
        public byte[] Record { get; set; }
        public ushort Slot { get; set; }
        public ushort Index { get; set; }
        public byte[] RecordInt { get { return Record; } set { Record = value; } }
        public long ReadBytesInt { get; set; }
        public byte[] Dpv1ErrorCodes { get; set; }
    }

    public class PnioDataset : IOamPnioDatasetInternal
    {
        public byte[] Record { get; set; }
        public ushort Slot { get; set; }
        public ushort SubSlot { get; set; }
        public ushort Index { get; set; }
        public byte[] RecordInt { get { return Record; } set { Record = value; } }
        public long ReadBytesInt { get; set; }
    }

    public class IeDataset : IOamIeDataset, IOamIeDatasetInternal
    {
        public byte[] Record { get; set; }
        public short Slot { get; set; }
        public short Index { get; set; }
        public byte[] RecordInt { get { return Record; } set { Record = value; } }
        public long ReadBytesInt { get; set; }
    }

    public class MemoryCardDiagnostics : IOamMemoryCardDiagnostics, IOamMemoryCardDiagnosticsInternal
    {
        public IOamMemoryCardInformation Information { get; set; }
        public IOamEpromBlockData BlockData { get; set; }
        public IOamEpromPlcOsData PlcOsData { get; set; }
        public string SerialNumberInt { get; set; }
        public long DataStateInt { get; set; }
        public short DataTypeInt { get; set; }
        public OamEpromContent ContentInt { get; set; }
    }

    public class MemoryCardInformation : IOamMemoryCardInformation, IOamMemoryCardInformationInternal
    {
        public string OrdernumberInt { get; set; }
        public string ApplicationIdInt { get; set; }
        public short HardwareVersionInt { get; set; }
        public long RamBoundaryInt { get; set; }
        public long ChecksumInt { get; set; }
        public short ApplicationIdAddressInt { get; set; }
        public short RegionCountInt { get; set; }
        public List<long[]> Regions { get; } = new List<long[]>();
        public void CreateRegionData(short regionType, long regionOffset, long regionSize, long regionFreeSpace, int regionCheckLevel, short regionAffiliation)
        {
            Regions.Add(new long[] { regionType, regionOffset, regionSize, regionFreeSpace, regionCheckLevel, regionAffiliation });
        }
    }

    public class EpromBlockData : IOamEpromBlockData, IOamEpromBlockDataInternal
    {
        public uint BlockCountProgramInt { get; set; }
        public uint BlockCountSystemInt { get; set; }
        public long UsedSpaceInt { get; set; }
        public long FreeSpaceInt { get; set; }
        public long ChecksumInt { get; set; }
    }

    public class EpromPlcOsData : IOamEpromPlcOsData, IOamEpromPlcOsDataInternal
    {
        public long PlcOsLengthInt { get; set; }
        public short CompCountInt { get; set; }
        public short PlcTypeInt { get; set; }
        public short HardwareVersionInt { get; set; }
        public short SoftwareVersionInt { get; set; }
        public long HardwareEditionInt { get; set; }
        public short SoftwareEditionInt { get; set; }
        public long LastObjectEditionInt { get; set; }
        public long CurrentObjectEditionInt { get; set; }
        public string OrdernumberInt { get; set; }
        public List<Tuple<string, long, long>> Components { get; } = new List<Tuple<string, long, long>>();
        public void CreateComponent(string name, long size, long offset)
        {
            Components.Add(Tuple.Create(name, size, offset));
        }
    }

    public class IeScan : IOamIeScan, IOamIeScanInternal
    {
        public uint Flags { get; set; }
        public IOamIeScanFilter Filter { get; set; }
    }

    public class IeScanFilter : IOamIeScanFilter
    {
        public IOamMacAddress MacAddress { get; set; }
        public IList<IOamIeScanFilterItem> Items { get; set; }
    }

    public class IeScanFilterItem : IOamIeScanFilterItem
    {
        public OamTypeOfIeFilter TypeOfFilter { get; set; }
        public string TypeOfStation { get; set; }
        public string NameOfStation { get; set; }
        public byte[] DeviceIdOfStation { get; set; }
    }

    public class EthernetDiscoverNode : IEthernetDiscoverNode
    {
        public IPAddress StationIpAddress { get; set; }
        public string StationName { get; set; }
        public string StationType { get; set; }
        public byte DetailedTypeOfStation { get; set; }
        public byte[] DetailedTypeOfStationData { get; set; }
        public OamPnioTargetType TargetType { get; set; }
        public OamIeInterfaces IeInterfaces { get; set; }
        public OamIeFlags Flags { get; set; }
        public OamIeNodeInfo NodeInfo { get; set; }
    }

    public class IpStationParam : IOamIpStationParam
    {
        public byte[] MacAddress { get; set; }
        public bool UseCd7 { get; set; }
        public bool PermanentStorage { get; set; }
        public IOamLocalIpParam LocalIpParam { get; set; }
        public IOamDhcpAddress DhcpParam { get; set; }
        public IOamDnsAddress DnsParam { get; set; }
    }

    public class LocalIpParam : IOamLocalIpParam
    {
        public int IpActive { get; set; }
        public IPAddress InternetProtocolAddress { get; set; }
        public IPAddress LocalIpv4SubnetMask { get; set; }
        public IPAddress LocalDefaultRouter { get; set; }
    }

    public class DhcpAddress : IOamDhcpAddress
    {
        public int IpActive { get; set; }
        public IPAddress InternetProtocolAddress { get; set; }
        public IPAddress LocalIpv4SubnetMask { get; set; }
        public IPAddress LocalDefaultRouter { get; set; }
        public int NextDhcpDatasetId { get; set; }
        public byte OptionCode1 { get; set; }
        public byte[] OptionValues { get; set; }
    }

    public class DnsAddress : IOamDnsAddress
    {
        public int IpActive { get; set; }
        public IPAddress InternetProtocolAddress { get; set; }
        public IPAddress LocalIpv4SubnetMask { get; set; }
        public IPAddress LocalDefaultRouter { get; set; }
        public string Hostname { get; set; }
    }

    public class IeNetworkParams : IOamIeNetworkParams
    {
        public short MaximumOfRepeat { get; set; }
        public int Timeout { get; set; }
        public int DiscoverTime { get; set; }
    }

    public class PgIpAddressItem : IOamPgIpAddressItem
    {
        public IPAddress AutoAddress { get; set; }
        public IPAddress NetworkAddress { get; set; }
        public IPAddress AutoSubnetMask { get; set; }
        public IPAddress StartAutoAddress { get; set; }
        public IPAddress EndAutoAddress { get; set; }
    }

    public class S7USBNode : IS7USBNode, IS7USBNodeInternal
    {
        public IOamAddress Address { get; set; }
        public byte[] DeviceReleaseInt { get; set; }
        public byte DeviceProtocolInt { get; set; }
        public string DeviceNameInt { get; set; }
    }

    public class PnioEndpointCollection : IOamPnioEndpointCollection
    {
        public List<OamPnioEndpoint> Items { get; } = new List<OamPnioEndpoint>();
        public void Create(int deviceId, int manufactureId, int localIndex, string ipAddress)
        {
            Items.Add(new OamPnioEndpoint { DeviceId = deviceId, ManufactureId = manufactureId, LocalIndex = localIndex, IpAddress = ipAddress });
        }
    }

    public class OamPnioEndpoint : PnioEndpoint
    {
        public string IpAddress { get; set; }
    }

    public class BlockCollection : List<IOamBlock>, IOamBlockCollection
    {
    }

    public class BlockDirectory : IOamBlockDirectory
    {
        public List<OamBlock> Blocks { get; } = new List<OamBlock>();
        public IOamBlock CreateBlock(OamBlockType type, int number, OamBlockLocation location)
        {
            OamBlock block = new OamBlock { Type = type, Number = number, Location = location, Header = new OnlineBlockHeader() };
            Blocks.Add(block);
            return block;
        }
    }

    public class PgIpAddressItemContainer : IOamItemContainer<IOamPgIpAddressItem>
    {
        public List<PgIpAddressItem> Items { get; } = new List<PgIpAddressItem>();
        public IOamPgIpAddressItem CreateItem()
        {
            PgIpAddressItem item = new PgIpAddressItem();
            Items.Add(item);
            return item;
        }
    }
}
