// Stand-in for the driver wrapper assembly: S7DWNetPb.
// Works on the simulated plant (S7DWPlant) instead of real devices: the PROFIBUS bus of the local
// device, its settings, the plant's DP slaves and the stations with a PROFIBUS address.
using System;
using System.Linq;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNetPb
    {
        public const int BUS_ADDRESSES = 127;
        public const byte STATION_NONE = 0xFF;
        public const byte STATION_PASSIVE = 0x00;
        public const byte STATION_ACTIVE = 0x30;

        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly string m_Device;

        public S7DWNetPb(string localDevice)
        {
            m_Device = localDevice;
        }

        private static void Put16(byte[] b, int offset, int value)
        {
            b[offset] = (byte) (value >> 8);
            b[offset + 1] = (byte) value;
        }

        private static void Put32(byte[] b, int offset, int value)
        {
            Put16(b, offset, value >> 16);
            Put16(b, offset + 2, value);
        }

        /// <summary>
        /// PROFIBUS address of a plant station, -1 when it has none.
        /// </summary>
        private static int PbAddress(S7DWStation station)
        {
            return station.Address is InternalPbAddress ? int.Parse(station.Address.Key.Substring(3)) : -1;
        }

        /// <summary>
        /// One byte per bus address 0..126: active (the local device, stations), passive (DP
        /// slaves) or none.
        /// </summary>
        private static byte[] LifeList()
        {
            byte[] list = Enumerable.Repeat(STATION_NONE, BUS_ADDRESSES).ToArray();
            lock (S7DWPlant.Sync)
            {
                list[S7DWPlant.Data.PbBus.OwnAddress] = STATION_ACTIVE;
                foreach (int address in S7DWPlant.Data.Stations.Values.Select(PbAddress).Where(a => a >= 0 && a < BUS_ADDRESSES))
                {
                    list[address] = STATION_ACTIVE;
                }
                foreach (S7DWDpSlave slave in S7DWPlant.Data.DpSlaves)
                {
                    list[slave.Address] = STATION_PASSIVE;
                }
            }
            return list;
        }

        /// <summary>
        /// Hands the result over: kept for dynamic mode 2, else copied into the buffer (20501 when
        /// it is too small).
        /// </summary>
        private int Deliver(byte[] data, byte[] buffer, ref long readBytes, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            if (string.IsNullOrEmpty(m_Device))
            {
                return 20500;
            }
            if (S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, data))
            {
                return 0;
            }
            if (buffer == null || buffer.Length < data.Length)
            {
                return 20501;
            }
            Array.Copy(data, buffer, data.Length);
            readBytes = data.Length;
            return 0;
        }

        /// <summary>
        /// A null or short buffer is replaced by one of 127 bytes.
        /// </summary>
        public int GetLifeList(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWNetPb::GetLifeList()");
            if (resultBuffer == null || resultBuffer.Length < BUS_ADDRESSES)
            {
                resultBuffer = new byte[BUS_ADDRESSES];
            }
            return Deliver(LifeList(), resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }

        /// <summary>
        /// Byte 0: the lowest PROFIBUS address of a station (not a DP slave) on the bus; 276 when
        /// there is none.
        /// </summary>
        public int GetDirectPlc(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWNetPb::GetDirectPlc()");
            if (string.IsNullOrEmpty(m_Device))
            {
                return 20500;
            }
            byte[] list = LifeList();
            int address = Enumerable.Range(0, BUS_ADDRESSES).FirstOrDefault(a => a != S7DWPlant.Data.PbBus.OwnAddress && list[a] == STATION_ACTIVE, -1);
            if (address < 0)
            {
                return 276;
            }
            if (resultBuffer == null || resultBuffer.Length == 0)
            {
                resultBuffer = new byte[1];
            }
            long readBytes = 0;
            return Deliver(new byte[] { (byte) address }, resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }

        /// <summary>
        /// DP diagnosis: station status 1..3, master address, ident number u16, extended
        /// diagnosis; 276 when no slave has the address.
        /// </summary>
        public int SlaveDiagnose(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short dpSlaveAddress, byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWNetPb::SlaveDiagnose()");
            byte[] diagnosis;
            lock (S7DWPlant.Sync)
            {
                S7DWDpSlave slave = S7DWPlant.Data.DpSlaves.FirstOrDefault(s => s.Address == dpSlaveAddress);
                if (slave == null)
                {
                    return 276;
                }
                diagnosis = new byte[6 + slave.ExtDiagnosis.Length];
                diagnosis[0] = (byte) (slave.ExtDiagnosis.Length > 0 ? 0x08 : 0x00);
                diagnosis[1] = (byte) (0x04 | (slave.MasterAddress == 255 ? 0x01 : 0x00));
                diagnosis[3] = (byte) slave.MasterAddress;
                Put16(diagnosis, 4, slave.IdentNumber);
                Array.Copy(slave.ExtDiagnosis, 0, diagnosis, 6, slave.ExtDiagnosis.Length);
            }
            return Deliver(diagnosis, resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }

        /// <summary>
        /// Moves the slave at the old address: 276 when none is there, OA_EINVAL when the ident
        /// number differs, 0x5005 when it is locked, 20755 when the new address is taken.
        /// </summary>
        public int SetSlaveAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short oldDpSlaveAddress, short newDpSlaveAddress, bool noAddChange, int identNumber, byte[] requestBuffer)
        {
            m_Trace.Trace("S7DWNetPb::SetSlaveAddress()");
            if (string.IsNullOrEmpty(m_Device))
            {
                return 20500;
            }
            byte[] list = LifeList();
            lock (S7DWPlant.Sync)
            {
                S7DWDpSlave slave = S7DWPlant.Data.DpSlaves.FirstOrDefault(s => s.Address == oldDpSlaveAddress);
                if (slave == null)
                {
                    return 276;
                }
                if (slave.IdentNumber != identNumber)
                {
                    return (int) Error.OA_EINVAL;
                }
                if (slave.NoAddChange)
                {
                    return 0x5005;
                }
                if (newDpSlaveAddress != oldDpSlaveAddress && list[newDpSlaveAddress] != STATION_NONE)
                {
                    return 20755;
                }
                slave.Address = newDpSlaveAddress;
                slave.NoAddChange = noAddChange;
                slave.RemSlaveData = requestBuffer == null ? null : (byte[]) requestBuffer.Clone();
            }
            S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, null);
            return 0;
        }

        /// <summary>
        /// Bus report: own address, highest station address, baud rate u32, number of active and
        /// of passive stations answering.
        /// </summary>
        public int GetReport(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWNetPb::GetReport()");
            byte[] list = LifeList();
            S7DWPbBus bus = S7DWPlant.Data.PbBus;
            byte[] report = new byte[8];
            report[0] = (byte) bus.OwnAddress;
            report[1] = (byte) bus.Hsa;
            Put32(report, 2, bus.Baudrate);
            report[6] = (byte) list.Count(b => b == STATION_ACTIVE);
            report[7] = (byte) list.Count(b => b == STATION_PASSIVE);
            return Deliver(report, resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }

        /// <summary>
        /// Baud rate in bit/s, u32.
        /// </summary>
        public int GetBaudrate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWNetPb::GetBaudrate()");
            byte[] baudrate = new byte[4];
            Put32(baudrate, 0, S7DWPlant.Data.PbBus.Baudrate);
            return Deliver(baudrate, resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }

        /// <summary>
        /// Own address u8, baud rate u32, TSlot u16, min TSDR u16, max TSDR u16, TQUI u8, TSET u8,
        /// TTR u32, gap factor u8, HSA u8, retry limit u8.
        /// </summary>
        public int GetBusParams(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWNetPb::GetBusParams()");
            S7DWPbBus bus = S7DWPlant.Data.PbBus;
            byte[] p = new byte[20];
            p[0] = (byte) bus.OwnAddress;
            Put32(p, 1, bus.Baudrate);
            Put16(p, 5, bus.TSlot);
            Put16(p, 7, bus.MinTsdr);
            Put16(p, 9, bus.MaxTsdr);
            p[11] = (byte) bus.Tqui;
            p[12] = (byte) bus.Tset;
            Put32(p, 13, bus.Ttr);
            p[17] = (byte) bus.GapFactor;
            p[18] = (byte) bus.Hsa;
            p[19] = (byte) bus.RetryLimit;
            return Deliver(p, resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
    }
}
