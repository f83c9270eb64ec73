// Stand-in for the callers' interface assembly: the interfaces and enums the library uses.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.OnlineInterface
{
    /// <summary>
    /// Declares the enums and interfaces that the library and its callers use to exchange
    /// addresses, blocks, jobs, job items, datasets, memory-card data and Ethernet discovery
    /// results, and holds no logic of its own. Whatever is read through these interfaces comes from
    /// the implementing classes, such as the job classes in Jobs.cs. OamJobState and OamJobFlags
    /// declare no members here, so the only value they can name is 0, their default. Many other
    /// enums here declare a single member, None or unknown.
    /// </summary>
    [Flags]
    public enum OamConnectionOpenModes
    {
        OamOpenAsyncLockReadWrite_IND = 1,
        OamOpenAsyncLockRead_IND = 2,
    }

    public enum OamRemoteCondition
    {
        STATE_UNKNOWN,
        STATE_RUN,
        STATE_STOP,
        STATE_HALT,
        STATE_RESTART,
        STATE_ERROR,
    }

    public enum OamAddressFamily
    {
        OamAddressFamilyS7Sps7,
        OamAddressFamilyDpSlave,
        OamAddressFamilyRemoteS7DP,
        OamAddressFamilyPnioC2,
        OamAddressFamilyEthernetDiscover,
        AdaptorAccess,
        IsoPgOs,
    }

    public enum OamProtocolType
    {
        OamProtocolMpi,
        OamProtocolProfibus,
        OamProtocolVirtualS7MultipointInterface,
        OamProtocolInternetProtocol,
        OamProtocolEthernet,
        OamProtocolUsb,
        OamProtocolSinautWan,
    }

    public enum OamPnioTargetType
    {
        Device,
        Multidevice,
    }

    public enum OamBlockType
    {
        OB = 8,
        DB = 10,
        SDB = 11,
        FC = 12,
        SFC = 13,
        FB = 14,
        SFB = 15,
    }

    public enum OamBlockLanguage
    {
        unknown,
    }

    public enum OamBlockLocation
    {
        Unknown,
        Online,
        Offline,
    }

    public enum OamJobState
    {
    }

    [Flags]
    public enum OamJobFlags
    {
    }

    public enum OamCallbackMessage
    {
        Result,
        Error,
        OnlineChange,
    }

    public enum OamEventFlags
    {
        None,
    }

    public enum OamEpromContent
    {
        PLC,
        BLOCK,
    }

    public enum OamTypeOfIeFilter
    {
        OamIeFilterOnPnioType,
        OamIeFilterOnStationName,
        OamIeFilterOnStationId,
    }

    public enum OamMemModeFlag
    {
        Ram,
        Eprom,
    }

    public enum OamGenericErrorCode
    {
        InvalidParameterData = 20754,
    }

    public enum OamInternalErrorCode
    {
        InvalidParameterData = 20754,
        MissingJob = 20757,
        UsbDeviceNameEmpty = 20500,
        NoMoreLocalMemoryResource = 16416,
        UsbDeviceNotFound = 276,
        InvalidParameter = 20758,
    }

    public interface IOamAddress
    {
        OamAddressFamily Family { get; }
    }

    public interface IOamS7Address
    {
        int ResourceId { get; }
    }

    public interface IMediumAddress
    {
        OamProtocolType ProtocolType { get; }
        byte[] SubnetId { get; }
    }

    public interface ISPS7Address
    {
        IMediumAddress NextS7GatewayAddress { get; }
        IMediumAddress RemoteStationAddress { get; }
        bool IsVmdidAddress { get; }
        int VmdId { get; }
        int Rack { get; }
        int Slot { get; }
    }

    public interface IDpSlaveAddress
    {
        IOamDpv1Info DpV1Info { get; }
        IMediumAddress NextS7GatewayAddress { get; }
        ISPS7Address RemoteDatasetGateway { get; }
        IMediumAddress RemoteStationAddress { get; }
        bool IsS7Address { get; }
        int Rack { get; }
        int Slot { get; }
        int Api { get; }
        int Scl { get; }
    }

    public interface IOamDpv1Info
    {
    }

    public interface IPnioAddress
    {
        IMediumAddress RemoteStationAddress { get; }
        IOamPnioEndpoint Endpoint { get; }
        int PnioApi { get; }
        OamPnioTargetType TargetType { get; }
    }

    public interface IOamPnioEndpoint
    {
        int DeviceId { get; }
        int ManufactureId { get; }
        int LocalIndex { get; }
    }

    public interface IEthernetDiscoverAddress
    {
        IOamMacAddress RemoteStationAddress { get; }
    }

    public interface IOamMpiAddress
    {
        int MpiAddress { get; }
    }

    public interface IOamProfibusAddress
    {
        int ProfibusAddress { get; }
    }

    public interface IOamSoftbusAddress
    {
        int SoftbusAddress { get; }
    }

    public interface IOamSinautWanAddress
    {
        int WanAddress { get; }
    }

    public interface IOamInternetProtocolAddress
    {
        IPAddress InternetProtocolAddress { get; set; }
        IPAddress LocalIpv4SubnetMask { get; }
    }

    public interface IOamMacAddress : IMediumAddress
    {
        byte[] MacAddress { get; set; }
        bool UseCd7 { get; set; }
        bool PermanentStorage { get; }
    }

    public interface IOamS7USBAddress
    {
        int VendorId { get; }
        int ProductId { get; }
        string SerialNumber { get; }
        int DeviceAddress { get; }
    }

    public interface IOamS7USBAddressInternal
    {
        int VendorId { set; }
        int ProductId { set; }
        string SerialNumber { set; }
        int DeviceAddress { get; }
        int DeviceAddressInt { set; }
    }

    public interface IOamPnioEndpointCollection
    {
        void Create(int deviceId, int manufactureId, int localIndex, string ipAddress);
    }

    public interface IOamBlockCollection : System.Collections.ICollection
    {
        IOamBlock this[int index] { get; }
    }

    public interface IOamBlock
    {
        IOnlineBlockHeader Header { get; }
        byte[] LoadableBinary { get; set; }
        int Number { get; }
        OamBlockType Type { get; }
        OamBlockLocation Location { get; }
        OamBlockBitmaps Bitmap { set; }
        OamBlockLanguage Language { set; }
    }

    public interface IOamBlockDirectory
    {
        IOamBlock CreateBlock(OamBlockType type, int number, OamBlockLocation location);
    }

    public interface IOnlineBlockHeader
    {
        long TotalLength { get; set; }
        long CodeLength { set; }
        long SsbLength { set; }
        long AddInfoLength { set; }
        long LocalDataLength { set; }
        int Pwd { set; }
        byte Attribute { set; }
        byte[] Timestamp1 { set; }
        byte[] Timestamp2 { set; }
        bool KnowHowProtected { set; }
        OamBlockLanguage Language { set; }
    }

    public interface IExtOnlineBlockHeader
    {
        string Producer { set; }
        string Family { set; }
        string Name { set; }
        byte Version { set; }
        int CheckSum { set; }
        long PlcType { set; }
    }

    public interface IOamSystemStateRecord
    {
        int SzlId { get; }
        int Index { get; }
    }

    public interface IOamJob
    {
        OamJobState State { get; }
        OamJobFlags Flags { get; }
        IOamJobItems Items { get; }
    }

    public interface IOamJobItems : IEnumerable<IOamControlVariables>
    {
        void OamPostQueueSynchronize();
    }

    public interface IOamControlVariables
    {
        IOamClientInfo ClientInfo { get; }
    }

    public interface IOamClientInfo
    {
        IOamInfoEvent OnlinePoll { get; }
        IOamInfoEvent OnlineChange { get; }
    }

    public interface IOamInfoEvent
    {
        Delegate Handler { get; }
    }

    public interface IOamInfoEventInternal
    {
        void Fire(OamCallbackMessage msg, int error, int detail, byte[] result, DateTime startTime, TimeSpan duration, object sender, object tag, OamEventFlags flags);
    }

    public interface IOamJobItemBase
    {
        int ExecuteJobItem(out byte[] result);
        bool HasChanged(int error, byte[] result);
    }

    public interface IOamDptDataset
    {
        byte[] Record { get; }
    }

    public interface IOamDptDatasetInternal : IOamDptDataset
    {
        ushort Slot { get; }
        ushort Index { get; }
        byte[] RecordInt { get; set; }
        long ReadBytesInt { set; }
        byte[] Dpv1ErrorCodes { set; }
    }

    public interface IOamPnioDataset
    {
        byte[] Record { get; }
    }

    public interface IOamPnioDatasetInternal : IOamPnioDataset
    {
        ushort Slot { get; }
        ushort SubSlot { get; }
        ushort Index { get; }
        byte[] RecordInt { get; }
        long ReadBytesInt { set; }
    }

    public interface IOamIeDataset
    {
        byte[] Record { get; }
    }

    public interface IOamIeDatasetInternal
    {
        short Slot { get; }
        short Index { get; }
        byte[] RecordInt { get; set; }
        long ReadBytesInt { set; }
    }

    public interface IOamMemoryCardDiagnostics
    {
        IOamMemoryCardInformation Information { get; }
        IOamEpromBlockData BlockData { get; }
        IOamEpromPlcOsData PlcOsData { get; }
    }

    public interface IOamMemoryCardDiagnosticsInternal
    {
        string SerialNumberInt { set; }
        long DataStateInt { set; }
        short DataTypeInt { set; }
        OamEpromContent ContentInt { get; set; }
    }

    public interface IOamMemoryCardInformationInternal
    {
        string OrdernumberInt { set; }
        string ApplicationIdInt { get; set; }
        short HardwareVersionInt { set; }
        long RamBoundaryInt { set; }
        long ChecksumInt { set; }
        short ApplicationIdAddressInt { set; }
        short RegionCountInt { set; }
        void CreateRegionData(short regionType, long regionOffset, long regionSize, long regionFreeSpace, int regionCheckLevel, short regionAffiliation);
    }

    public interface IOamEpromBlockDataInternal
    {
        uint BlockCountProgramInt { set; }
        uint BlockCountSystemInt { set; }
        long UsedSpaceInt { set; }
        long FreeSpaceInt { set; }
        long ChecksumInt { set; }
    }

    public interface IOamEpromPlcOsDataInternal
    {
        long PlcOsLengthInt { set; }
        short CompCountInt { set; }
        short PlcTypeInt { set; }
        short HardwareVersionInt { set; }
        short SoftwareVersionInt { set; }
        long HardwareEditionInt { set; }
        short SoftwareEditionInt { set; }
        long LastObjectEditionInt { set; }
        long CurrentObjectEditionInt { set; }
        string OrdernumberInt { set; }
        void CreateComponent(string name, long size, long offset);
    }

    public interface IOamIeScan
    {
    }

    public interface IOamIeScanInternal
    {
        uint Flags { get; }
        IOamIeScanFilter Filter { get; }
    }

    public interface IOamIeScanFilter
    {
        IOamMacAddress MacAddress { get; }
        IList<IOamIeScanFilterItem> Items { get; }
    }

    public interface IOamIeScanFilterItem
    {
        OamTypeOfIeFilter TypeOfFilter { get; }
        string TypeOfStation { get; }
        string NameOfStation { get; }
        byte[] DeviceIdOfStation { get; }
    }

    public interface IEthernetDiscoverNode
    {
        IPAddress StationIpAddress { set; }
        string StationName { set; }
        string StationType { set; }
        byte DetailedTypeOfStation { set; }
        byte[] DetailedTypeOfStationData { set; }
        OamPnioTargetType TargetType { set; }
        OamIeInterfaces IeInterfaces { set; }
        OamIeFlags Flags { set; }
        OamIeNodeInfo NodeInfo { set; }
    }

    public interface IOamIpStationParam
    {
        byte[] MacAddress { get; }
        bool UseCd7 { get; }
        bool PermanentStorage { get; }
        IOamLocalIpParam LocalIpParam { get; }
        IOamDhcpAddress DhcpParam { get; }
        IOamDnsAddress DnsParam { get; }
    }

    public interface IOamLocalIpParam
    {
        int IpActive { get; set; }
        IPAddress InternetProtocolAddress { get; set; }
        IPAddress LocalIpv4SubnetMask { get; set; }
        IPAddress LocalDefaultRouter { get; set; }
    }

    public interface IOamDhcpAddress
    {
        int IpActive { get; set; }
        IPAddress InternetProtocolAddress { get; set; }
        IPAddress LocalIpv4SubnetMask { get; set; }
        IPAddress LocalDefaultRouter { get; set; }
        int NextDhcpDatasetId { get; set; }
        byte OptionCode1 { get; set; }
        byte[] OptionValues { get; set; }
    }

    public interface IOamDnsAddress
    {
        int IpActive { get; set; }
        IPAddress InternetProtocolAddress { get; set; }
        IPAddress LocalIpv4SubnetMask { get; set; }
        IPAddress LocalDefaultRouter { get; set; }
        string Hostname { get; set; }
    }

    public interface IOamIeNetworkParams
    {
        short MaximumOfRepeat { get; }
        int Timeout { get; }
        int DiscoverTime { get; }
    }

    public interface IOamItemContainer<T>
    {
        T CreateItem();
    }

    public interface IOamPgIpAddressItem
    {
        IPAddress AutoAddress { set; }
        IPAddress NetworkAddress { set; }
        IPAddress AutoSubnetMask { set; }
        IPAddress StartAutoAddress { set; }
        IPAddress EndAutoAddress { set; }
    }

    public interface IS7USBNode
    {
    }

    public interface IS7USBNodeInternal
    {
        IOamAddress Address { get; }
        byte[] DeviceReleaseInt { set; }
        byte DeviceProtocolInt { set; }
        string DeviceNameInt { set; }
    }

    public interface IS7USBDiscoverAddress
    {
        IMediumAddress RemoteStationAddress { get; }
    }

    public enum OamSystemNotificationTypes
    {
        None,
    }

    [Flags]
    public enum OamBlockBitmaps
    {
        None = 0,
        Online = 1,
        Offline = 2,
    }

    public enum OamBlockReadFlags
    {
        None,
    }

    public enum OamBlockWriteFlags
    {
        None,
    }

    public enum OamMemoryCardType
    {
        Unknown,
    }

    public enum OamPlcOsRepresentation
    {
        None,
    }

    public enum OamPlcOsStorageFormat
    {
        None,
    }

    public enum OamIeInterfaces
    {
        None,
    }

    public enum OamIeFlags
    {
        None,
    }

    public enum OamIeNodeInfo
    {
        None,
    }

    public enum OamBoardInfoDetail
    {
        None,
    }

    public interface IOamMemoryCardInformation
    {
    }

    public interface IOamEpromBlockData
    {
    }

    public interface IOamEpromPlcOsData
    {
    }
}
