using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion.CellularIRCommands
{
    /// <summary>
    /// A cellular endpoint's interval history by page, newest first:
    ///   0x7B count [unit] → uint32; 0x7C reads [unit][uint16 offset][count] → [n] n × (uint32 time, uint32 reading, uint32 status bits),
    ///   n at most count and at most what one reply frame holds (20); 0 past the end.
    /// </summary>
    public class HistoricalIntervalCommand
    {
        private readonly ISuspendedCommunications communications;

        public HistoricalIntervalCommand(ISuspendedCommunications communications)
        {
            this.communications = communications;
        }

        public uint Count(Unit unit)
        {
            return BitConverter.ToUInt32(OrionIRExchange.Request(communications, 0x7B, 4, (byte)unit), 0);
        }

        /// <summary>
        /// The page of pageSize reads from offset on, asked for in as many requests as its replies
        /// take; fewer where the history ends.
        /// </summary>
        public IEnumerable<OrionCellularProfileRead> Get(Unit unit, ushort offset, byte pageSize)
        {
            var reads = new List<OrionCellularProfileRead>();
            byte[] data;
            do
            {
                data = OrionIRExchange.Request(communications, 0x7C, 1, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes((ushort)(offset + reads.Count)), new[] { (byte)(pageSize - reads.Count) }));
                Add(reads, data);
            }
            while (data[0] > 0 && reads.Count < pageSize);
            return reads;
        }

        private static void Add(List<OrionCellularProfileRead> reads, byte[] data)
        {
            for (var i = 0; i < data[0] && 13 + i * 12 <= data.Length; i++)
            {
                var read = new OrionCellularProfileRead { ReadingDate = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 1 + i * 12)), FullReading = BitConverter.ToUInt32(data, 5 + i * 12), Valid = true };
                var statuses = (StatusIndicator)BitConverter.ToUInt32(data, 9 + i * 12);
                read.Statuses.AddRange(Status.Indicators(statuses));
                reads.Add(read);
            }
        }
    }
}
