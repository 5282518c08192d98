/*
 * Declares the repeater link operations: reading state, writing serial numbers with a hopping
 * flag, starting and stopping packet listening, and transmitting.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public interface IOrionRepeater : IDisposable
    {
        RepeaterDataModel ReadState();
        bool SetState(List<uint> serialNumbers, bool frequencyHopping);
        void Listen(Action<OrionRepeaterPacket> packet, byte channel);
        void ListenStop();
        void Transmit(ushort delay, ushort time, byte channel,byte slot);
    }
}
