// Stand-in for the devices behind the driver wrapper: memory cards inserted for a local device
// (a programmer's card slot) and the programmer flag of the PG/PC. A card's content is its byte
// image plus the blocks written to it.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// One memory card of the plant.
    /// </summary>
    public class S7DWMemoryCard
    {
        public string LocalDevice { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
        public short Type { get; set; }
        public string OrderNumber { get; set; }
        public string ApplicationId { get; set; }

        /// <summary>
        /// The card's bytes, Size long.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The blocks on the card.
        /// </summary>
        public S7DWBlockStore Blocks { get; } = new S7DWBlockStore();

        /// <summary>
        /// Name and length of the firmware written by a firmware update; null/0 for block content.
        /// </summary>
        public string FirmwareName { get; set; }
        public int FirmwareLength { get; set; }

        public byte[] DbInfoBlock { get; set; }

        /// <summary>
        /// The station the card belongs to: Boot restarts it from the card's blocks.
        /// </summary>
        public S7DWStation Station { get; set; }

        /// <summary>
        /// The wrapper object that has the card open; null while closed.
        /// </summary>
        internal S7DWEprom OpenedBy { get; set; }

        /// <summary>
        /// Bytes in use: the firmware, or the binaries of the blocks.
        /// </summary>
        public int UsedSpace
        {
            get
            {
                int used = FirmwareLength;
                foreach (S7DWStoredBlock block in Blocks.All)
                {
                    used += block.Binary.Length;
                }
                return used;
            }
        }
    }

    public static partial class S7DWPlant
    {
        /// <summary>
        /// Inserts (or replaces) an empty card of the given size for a local device.
        /// </summary>
        public static S7DWMemoryCard InsertMemoryCard(string localDevice, string cardName, int size, short type, string orderNumber, string applicationId)
        {
            lock (Sync)
            {
                S7DWMemoryCard card = new S7DWMemoryCard
                {
                    LocalDevice = localDevice, Name = cardName, Size = size, Type = type,
                    OrderNumber = orderNumber, ApplicationId = applicationId, Image = new byte[size]
                };
                s_Data.MemoryCards.RemoveAll(c => c.LocalDevice == localDevice && c.Name == cardName);
                s_Data.MemoryCards.Add(card);
                return card;
            }
        }

        public static S7DWMemoryCard FindMemoryCard(string localDevice, string cardName)
        {
            lock (Sync)
            {
                return s_Data.MemoryCards.Find(c => c.LocalDevice == localDevice && c.Name == cardName);
            }
        }

        /// <summary>
        /// Whether the PG/PC has an internal programmer (prommer).
        /// </summary>
        public static bool InternalProgrammer
        {
            get { return s_Data.InternalProgrammer; }
            set { s_Data.InternalProgrammer = value; }
        }
    }

    internal partial class S7DWPlantData
    {
        internal readonly List<S7DWMemoryCard> MemoryCards = new List<S7DWMemoryCard>();
        internal bool InternalProgrammer = false;
    }
}
