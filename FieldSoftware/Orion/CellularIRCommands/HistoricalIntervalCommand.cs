using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion.CellularIRCommands
{
    /// <summary>
    /// A cellular endpoint's interval history by page:
    ///   0x7B count [unit] → uint32; 0x7C page [unit][uint16 offset][page size] → [count] count × (uint32 time, uint32 reading, uint32 status bits)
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

        public IEnumerable<OrionCellularProfileRead> Get(Unit unit, ushort offset, byte pageSize)
        {
            var data = OrionIRExchange.Request(communications, 0x7C, 1, OrionIRExchange.Join(new[] { (byte)unit }, BitConverter.GetBytes(offset), new[] { pageSize }));
            var reads = new List<OrionCellularProfileRead>();
            for (var i = 0; i < data[0] && 13 + i * 12 <= data.Length; i++)
            {
                var read = new OrionCellularProfileRead { ReadingDate = OrionMeTime.ToOrionMeTime(BitConverter.ToUInt32(data, 1 + i * 12)), FullReading = BitConverter.ToUInt32(data, 5 + i * 12), Valid = true };
                var statuses = (StatusIndicator)BitConverter.ToUInt32(data, 9 + i * 12);
                foreach (StatusIndicator indicator in Enum.GetValues(typeof(StatusIndicator)))
                {
                    if ((statuses & indicator) != 0)
                        read.Statuses.Add(indicator);
                }
                reads.Add(read);
            }
            return reads;
        }
    }
}
