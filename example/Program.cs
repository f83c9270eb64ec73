using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;

// One station at MPI address 2 in the simulated plant, reached through S7ONLINE.
S7DWPlant.AddStation(new InternalMpiAddress(2));
SPS7Address address = new SPS7Address { ResourceId = 1, Rack = 0, Slot = 2, RemoteStationAddress = new OamMpiAddress { MpiAddress = 2 } };
S7Conn conn = new S7Conn("S7ONLINE", address);
Console.WriteLine("Open: " + conn.Open(1, 1, 0));

// DB1 in the MC7 layout: 36-byte header, two data bytes, a 30-byte footer.
byte[] db1 = new byte[36 + 2 + 30];
db1[0] = 0x70; db1[1] = 0x70; db1[2] = 1; db1[4] = 1; db1[5] = 0x0A; db1[7] = 1;
db1[11] = (byte) db1.Length; db1[35] = 2; db1[36] = 0x12; db1[37] = 0x34;
Console.WriteLine("WriteBlock DB1: " + conn.Block.WriteBlock(null, OamBlockType.DB, 1, db1, 0));

IOamBlock[][] blocks = null;
int ret = conn.Block.DirAllBlocks(new BlockDirectory(), S7BlockType.AllBlocks, ref blocks);
Console.WriteLine("DirAllBlocks: " + ret);
foreach (IOamBlock[] row in blocks ?? new IOamBlock[0][])
{
    foreach (IOamBlock block in row)
    {
        Console.WriteLine("  " + block.Type + " " + block.Number);
    }
}

// One item: DB1, two bytes from byte 0 (transport size byte, count 2, DB 1, area DB, address 0).
byte[] request = { 0x12, 0x0A, 0x10, 0x02, 0x00, 0x02, 0x00, 0x01, 0x84, 0x00, 0x00, 0x00 };
byte[] result = null;
ret = conn.Variables.ReadVariable(null, false, request, ref result, 1);
Console.WriteLine("ReadVariable: " + ret + ", item code 0x" + result[0].ToString("X2") + ", data " + result[4].ToString("X2") + " " + result[5].ToString("X2"));

Console.WriteLine("StopNode: " + conn.Node.StopNode());
Console.WriteLine("StartStateWatch: " + conn.StartStateWatch() + ", state " + conn.LastState);
Console.WriteLine("Close: " + conn.Close(null));
conn.Dispose();
