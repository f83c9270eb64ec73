/*
 * These tests drive S7Eprom against the simulated plant's memory card. Each test calls Insert
 * first to reset the global S7DWPlant and register a 64 KiB card as "PG_SLOT"/"CARD1". It then
 * calls OpenCard on that same slot and name, so Insert must always run before OpenCard. Blocks put
 * straight into card.Blocks before opening are seen by the opened S7Eprom, as the checksum and
 * boot tests show. The tests cover handle lifetime, byte and image access with range checks,
 * checksums, diagnostic block counts and firmware updates.
 */
using System;
using System.IO;
using System.Text;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class MemoryCardTests
    {
        /// <summary>
        /// Card capacity of 65536 bytes. An empty card reports exactly this as FreeSpace, and the
        /// out-of-range reads below are placed near its end.
        /// </summary>
        private const int Size = 64 * 1024;

        /// <summary>
        /// The plant is reset before the card is inserted, so the card is registered in a fresh
        /// plant rather than next to state left by an earlier test.
        /// </summary>
        private static S7DWMemoryCard Insert()
        {
            S7DWPlant.Reset();
            return S7DWPlant.InsertMemoryCard("PG_SLOT", "CARD1", Size, 4, "6ES7 953-8LF20-0AA0", "APP1");
        }

        /// <summary>
        /// Uses the same slot and name as Insert, and fails the test at once unless Open returns
        /// RET_OK. Callers get a handle that is already open.
        /// </summary>
        private static S7Eprom OpenCard()
        {
            S7Eprom eprom = new S7Eprom("PG_SLOT", "CARD1");
            Assert.Equal(S7DWDefines.RET_OK, eprom.Open(1, 1, S7EpromOpenMode.Eprom));
            return eprom;
        }

        /// <summary>
        /// ReadDiagnosticData fills the object it is given. The three parts are created here so
        /// tests can cast BlockData, PlcOsData and Information back to these concrete types
        /// afterwards.
        /// </summary>
        private static MemoryCardDiagnostics Diagnose(S7Eprom eprom)
        {
            MemoryCardDiagnostics diag = new MemoryCardDiagnostics { Information = new MemoryCardInformation(), BlockData = new EpromBlockData(), PlcOsData = new EpromPlcOsData() };
            Assert.Equal(0, eprom.ReadDiagnosticData(diag));
            return diag;
        }

        [Fact]
        public void OpenPingPropertiesClose()
        {
            Insert();
            // IsPgWithIntPrommer follows the plant's InternalProgrammer flag: it returns 0 after
            // Reset and 1 once the flag is set.
            Assert.Equal(0, S7Eprom.IsPgWithIntPrommer());
            S7DWPlant.InternalProgrammer = true;
            Assert.Equal(1, S7Eprom.IsPgWithIntPrommer());
            S7Eprom eprom = new S7Eprom("PG_SLOT", "CARD1");
            // Ping works before Open. A card name that was never inserted gives ERROR_NO_CONNECT
            // instead, as checked at the end of this test.
            Assert.Equal(S7DWDefines.RET_OK, eprom.Ping(null));
            byte[] info = new byte[64];
            uint readBytes = 0;
            // Open with an info buffer reports 34 bytes written into the 64-byte buffer and sets
            // Hs7dosIntPtr. Close sets that handle back to zero.
            Assert.Equal(S7DWDefines.RET_OK, eprom.Open(new DynamicModeManager(), S7EpromOpenMode.Eprom, info, ref readBytes));
            Assert.NotEqual(IntPtr.Zero, eprom.DwEprom.Hs7dosIntPtr);
            Assert.Equal(34u, readBytes);
            Assert.Equal("6ES7 953-8LF20-0AA0", eprom.Mlfb);
            Assert.Equal("APP1", eprom.ApplicationId);
            Assert.Equal("MMC", eprom.MemoryType);
            Assert.Equal(Size, eprom.FreeSpace);
            Assert.Equal(0, eprom.UsedSpace);
            Assert.Equal(S7DWDefines.RET_OK, eprom.Close(null));
            Assert.Equal(IntPtr.Zero, eprom.DwEprom.Hs7dosIntPtr);
            Assert.Equal(S7DWDefines.ERROR_NO_CONNECT, new S7Eprom("PG_SLOT", "NONE").Ping(null));
        }

        [Fact]
        public void WriteReadBytesAndBoot()
        {
            S7DWMemoryCard card = Insert();
            // The card is tied to a station held in STOP, so Boot can be seen to move it to RUN
            // and leave the card's OB 1 in the station's block list.
            card.Station = S7DWPlant.AddStation(new InternalMpiAddress(2));
            card.Station.OperatingState = S7DWStation.STATE_STOP;
            card.Blocks.Put(new S7DWStoredBlock { Type = Mc7.OB, Number = 1, Binary = Mc7.Build(Mc7.OB, 1, new byte[4]) });
            S7Eprom eprom = OpenCard();
            byte[] data = Encoding.ASCII.GetBytes("card bytes");
            Assert.Equal(S7DWDefines.RET_OK, eprom.WriteMemoryCardBytes(100, (uint) data.Length, data, 0));
            byte[] back = null;
            Assert.Equal(S7DWDefines.RET_OK, eprom.ReadMemoryCardBytes(100, (uint) data.Length, ref back, 0));
            Assert.Equal(data, back);
            // 65532 + 8 = 65540 runs 4 bytes past the 65536-byte card, so both ReadMemoryCardBytes
            // and ReadImage reject it with ERROR_PARAMETER.
            Assert.Equal(S7DWDefines.ERROR_PARAMETER, eprom.ReadMemoryCardBytes(Size - 4, 8, ref back, 0));
            Assert.Equal(S7DWDefines.ERROR_PARAMETER, eprom.ReadImage(Size - 4, 8, ref back, 0));
            // back is cleared so the next check sees only what ReadImage returns.
            back = null;
            Assert.Equal(S7DWDefines.RET_OK, eprom.WriteImage(200, 4, new byte[] { 9, 8, 7, 6 }, 0));
            Assert.Equal(S7DWDefines.RET_OK, eprom.ReadImage(200, 4, ref back, 0));
            Assert.Equal(new byte[] { 9, 8, 7, 6 }, back);
            byte[] info = null;
            Assert.Equal(S7DWDefines.RET_OK, eprom.SetDbInfoBlock(new byte[] { 0x44, 0x42, 1 }));
            Assert.Equal(S7DWDefines.RET_OK, eprom.GetDbInfoBlock(ref info));
            Assert.Equal(new byte[] { 0x44, 0x42, 1 }, info);
            Assert.Equal(S7DWDefines.RET_OK, eprom.Boot());
            Assert.Equal(S7DWStation.STATE_RUN, card.Station.OperatingState);
            Assert.NotNull(card.Station.Blocks.Get(Mc7.OB, 1));
        }

        [Fact]
        public void OpenTwiceAndUnopenedCard()
        {
            Insert();
            S7Eprom eprom = OpenCard();
            // While the card is open, a second Open gives ERROR_COMMAND_ACTIVE, whether it comes
            // from the same object or from a new S7Eprom for the same card.
            Assert.Equal(S7DWDefines.ERROR_COMMAND_ACTIVE, eprom.Open(1, 1, S7EpromOpenMode.Eprom));
            Assert.Equal(S7DWDefines.ERROR_COMMAND_ACTIVE, new S7Eprom("PG_SLOT", "CARD1").Open(1, 1, S7EpromOpenMode.Eprom));
            S7Eprom closed = new S7Eprom("PG_SLOT", "CARD1");
            byte[] buffer = new byte[4];
            // An S7Eprom that was never opened answers both reads and Close with ERROR_NO_OBJECT.
            Assert.Equal(S7DWDefines.ERROR_NO_OBJECT, closed.ReadMemoryCardBytes(0, 4, ref buffer, 0));
            Assert.Equal(S7DWDefines.ERROR_NO_OBJECT, closed.Close(null));
        }

        [Fact]
        public void CheckBitFromContent()
        {
            S7DWMemoryCard card = Insert();
            // Block length is 36 header bytes + 3 code bytes + 30 footer bytes = 69 bytes. The
            // card holds only this block.
            byte[] ob = Mc7.Build(Mc7.OB, 1, new byte[] { 1, 2, 3 });
            card.Blocks.Put(new S7DWStoredBlock { Type = Mc7.OB, Number = 1, Binary = ob });
            S7Eprom eprom = OpenCard();
            string app = null;
            uint checksum = 0, border = 0;
            Assert.Equal(S7DWDefines.RET_OK, eprom.CheckBit(ref app, ref checksum, ref border, 3));
            Assert.Equal("APP1", app);
            // With flag 3, the border is the stored block's full length (69 here), and the
            // checksum is the plain unsigned byte sum of that binary, rebuilt below.
            Assert.Equal((uint) ob.Length, border);
            uint sum = 0;
            foreach (byte b in ob)
            {
                sum += b;
            }
            Assert.Equal(sum, checksum);
            Assert.Equal(S7DWDefines.RET_OK, eprom.CheckEprom());
            // CheckBit accepts flag 3 here but rejects flag 1 with ERROR_PARAMETER.
            Assert.Equal(S7DWDefines.ERROR_PARAMETER, eprom.CheckBit(ref app, ref checksum, ref border, 1));

            // Card memory checksum (flag 3) over a card of blocks only: nonzero, moves with a new block.
            uint memory = 0;
            Assert.Equal(S7DWDefines.RET_OK, eprom.KBmemory(ref app, ref memory, 3));
            Assert.NotEqual(0u, memory);
            // Writing DB 2 through eprom.Block adds a block to the card. The variable checksum is
            // reused only as the output of the second KBmemory call.
            Assert.Equal(0, eprom.Block.WriteBlock(null, OamBlockType.DB, 2, Mc7.Build(Mc7.DB, 2, new byte[] { 5 }), OamBlockWriteFlags.None));
            Assert.Equal(S7DWDefines.RET_OK, eprom.KBmemory(ref app, ref checksum, 3));
            Assert.NotEqual(memory, checksum);
        }

        [Fact]
        public void DiagnosticsCountBlocks()
        {
            Insert();
            S7Eprom eprom = OpenCard();
            // OB and DB count as program blocks (2) and SDB as a system block (1). NrOfBlocks
            // reports the total of 3.
            Assert.Equal(0, eprom.Block.WriteBlock(null, OamBlockType.OB, 1, Mc7.Build(Mc7.OB, 1, new byte[4]), OamBlockWriteFlags.None));
            Assert.Equal(0, eprom.Block.WriteBlock(null, OamBlockType.DB, 5, Mc7.Build(Mc7.DB, 5, new byte[8]), OamBlockWriteFlags.None));
            Assert.Equal(0, eprom.Block.WriteBlock(null, OamBlockType.SDB, 0, Mc7.Build(Mc7.SDB, 0, new byte[2]), OamBlockWriteFlags.None));
            Assert.Equal(3, eprom.NrOfBlocks);
            MemoryCardDiagnostics diag = Diagnose(eprom);
            EpromBlockData blocks = (EpromBlockData) diag.BlockData;
            // Only blocks were written, so the content kind is BLOCK. Compare PLC after a firmware
            // update.
            Assert.Equal(OamEpromContent.BLOCK, diag.ContentInt);
            Assert.Equal(2u, blocks.BlockCountProgramInt);
            Assert.Equal(1u, blocks.BlockCountSystemInt);
            Assert.Equal(eprom.UsedSpace, blocks.UsedSpaceInt);
        }

        [Fact]
        public void FirmwareUpdateGivesPlcContent()
        {
            Insert();
            // A unique temp name keeps repeated or parallel runs apart. The file holds 1000 zero
            // bytes.
            string file = Path.Combine(Path.GetTempPath(), "fw_" + Guid.NewGuid().ToString("N") + ".upd");
            File.WriteAllBytes(file, new byte[1000]);
            S7Eprom eprom = OpenCard();
            // Each BesyUpdate replaces the card's application id with the string passed in, first
            // "APP2" and then "FW_UPDAT".
            Assert.Equal(S7DWDefines.RET_OK, eprom.BesyUpdate(null, file, "APP2", OamPlcOsRepresentation.None, OamPlcOsStorageFormat.None));
            Assert.Equal("APP2", eprom.ApplicationId);
            Assert.Equal(S7DWDefines.RET_OK, eprom.BesyUpdate(null, file, "FW_UPDAT", OamPlcOsRepresentation.None, OamPlcOsStorageFormat.None));
            // The file is deleted before Diagnose, yet the diagnostics still report length 1000
            // and the file name as the first component. The card therefore holds these values from
            // the update, not from the file.
            File.Delete(file);
            MemoryCardDiagnostics diag = Diagnose(eprom);
            EpromPlcOsData plcOs = (EpromPlcOsData) diag.PlcOsData;
            Assert.Equal(OamEpromContent.PLC, diag.ContentInt);
            Assert.Equal("FW_UPDAT", ((MemoryCardInformation) diag.Information).ApplicationIdInt);
            Assert.Equal(1000, plcOs.PlcOsLengthInt);
            Assert.Equal(Path.GetFileName(file), plcOs.Components[0].Item1);
        }
    }
}
