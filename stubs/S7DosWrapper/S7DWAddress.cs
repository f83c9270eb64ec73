// Stand-in for the driver wrapper assembly: the node address of a connection and the remote
// station addresses it holds. A station of the simulated plant is found by Key.
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWAddress
    {
        public S7DWAddress(int resourceId, byte vmdId)
        {
            ResourceId = (byte) resourceId;
            VmdId = vmdId;
        }
        public S7DWAddress(byte api, byte scl)
        {
            Api = api;
            Scl = scl;
        }
        public S7DWAddress(byte resourceId, byte rack, byte slot)
        {
            ResourceId = resourceId;
            Rack = rack;
            Slot = slot;
        }
        public byte ResourceId { get; set; }
        public byte VmdId { get; private set; }
        public byte Rack { get; private set; }
        public byte Slot { get; private set; }
        public byte Api { get; private set; }
        public byte Scl { get; private set; }
        public InternalAddress RemStationAddress { get; set; }
        public InternalAddress FirstRouterAddress { get; set; }
    }

    public class InternalAddress
    {
        protected InternalAddress(string kind, string value)
        {
            Key = kind + ":" + value;
        }

        /// <summary>
        /// Address family and value, e.g. "MPI:2"; the plant keys its stations by it.
        /// </summary>
        public string Key { get; private set; }
        public byte[] SubnetId { get; private set; }

        public void SetByteSubnetId(byte[] subnetId)
        {
            SubnetId = subnetId;
        }
    }

    public class InternalMpiAddress : InternalAddress
    {
        public InternalMpiAddress(byte mpiAddress) : base("MPI", mpiAddress.ToString())
        {
        }
    }

    public class InternalPbAddress : InternalAddress
    {
        public InternalPbAddress(byte profibusAddress) : base("PB", profibusAddress.ToString())
        {
        }
    }

    public class InternalIpAddress : InternalAddress
    {
        public InternalIpAddress(byte[] ipAddress) : base("IP", string.Join(".", ipAddress))
        {
        }
        public InternalIpAddress(byte[] ipAddress, byte[] ipMask) : this(ipAddress)
        {
            IpMask = ipMask;
        }
        public InternalIpAddress(byte[] ipAddress, byte[] ipMask, byte[] subnetId) : this(ipAddress, ipMask)
        {
            SetByteSubnetId(subnetId);
        }
        public byte[] IpMask { get; private set; }
    }

    public class InternalMacAddress : InternalAddress
    {
        public InternalMacAddress(byte[] macAddress) : base("MAC", BitConverter.ToString(macAddress))
        {
        }
    }

    public class InternalUsbAddress : InternalAddress
    {
        public InternalUsbAddress(int vendorId, int productId, string serialNumber) : base("USB", vendorId + "/" + productId + "/" + serialNumber)
        {
        }
    }

    public class InternalSinautWanAddress : InternalAddress
    {
        public InternalSinautWanAddress(byte wanAddress) : base("WAN", wanAddress.ToString())
        {
        }
    }
}
