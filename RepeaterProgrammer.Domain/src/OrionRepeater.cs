using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    /// <summary>
    /// Speaks the repeater's serial protocol: every operation first sends a wake-up packet, then
    /// reads a fixed-size reply.
    /// </summary>
    public class OrionRepeater : IOrionRepeater
    {
        IRawCommunications coms;

        Action<OrionRepeaterPacket> packetAction;

        public OrionRepeater(IRawCommunications coms)
        {
            this.coms = coms;
        }

        public void Dispose()
        {
            if (coms != null)
            {
                coms.SafeDispose();
                coms = null;
            }
        }

        /// <summary>
        /// The reply sizes must match what the device sends exactly, or the next read starts
        /// mid-packet.
        /// </summary>
        public RepeaterDataModel ReadState()
        {

            // The 10-byte login reply carries the version and serial number, and the 123-byte
            // reply carries the stored entries.
            coms.Write(new OrionSerialRepeaterWakeUpPacket('G').ByteCommand);

            byte[] bytes = new byte[10];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
            OrionSerialRepeaterLogInResponse loginResponse = new OrionSerialRepeaterLogInResponse(bytes);
            coms.Write(new OrionSerialRepeaterSingleCharReply('G').ByteCommand);
            bytes = new byte[123];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
            OrionSerialRepeaterGetResponsePacket getResponse = new OrionSerialRepeaterGetResponsePacket(bytes);
            // Each version byte is shown as a character, so bytes '1', '0', '3' read as "1.0.3".
            return new RepeaterDataModel(
                string.Format("{0}.{1}.{2}", (char)loginResponse.MajorVersion, (char)loginResponse.MinorVersion, (char)loginResponse.FirmwareBuild),
                loginResponse.SerialNumber.ToString(),
                getResponse.Entries,
                getResponse.FrequencyHopping);

        }

        /// <summary>
        /// Little-endian order: 0x12345678 is sent as 78 56 34 12.
        /// </summary>
        byte[] SendSerialNunmber(uint number)
        {
            return new byte[] 
            {
                (byte)(number),
                (byte)(number >> 8),
                (byte)(number >> 16),
                (byte)(number >> 24)
            };
        }

        /// <summary>
        /// Always writes all twelve slots; numbers past the twelfth in the list are not sent.
        /// </summary>
        public bool SetState(List<uint> serialNumbers, bool frequencyHopping)
        {

            // put the repeater into the correct language mode
            var p = new OrionSerialRepeaterWakeUpPacket('P');
            coms.Write(p.ByteCommand);

            byte[] bytes = new byte[10];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);

            OrionSerialRepeaterLogInResponse loginResponse = new OrionSerialRepeaterLogInResponse(bytes);

            // we have entered the correct language mode
            // Send the command to the repeater along with the desired frequency and the total number of slots that we
            // are going to be sending.
            byte freq = (byte)(frequencyHopping ? 'C' : 'N');
            // The slot count of 12 is a raw byte, not the character '1' or '2'.
            bytes = new byte[] { (byte)'P', freq, 12, (byte)'\r', (byte)'\n' };

            coms.Write(bytes);
            bytes = new byte[4];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
            OrionSerialRepeaterPutResponsePacket putResponse = new OrionSerialRepeaterPutResponsePacket(bytes);
            // The device echoes the mode and slot count; any mismatch stops programming before
            // serial numbers are written.
            if (putResponse.FrequencyHopping != frequencyHopping || putResponse.SlotsUsed != 12) throw new ApplicationException("Repeater Programming Error");

            // We are ready to send the serial numbers to the repeater now.

            bytes = new byte[3];
            // Unused slots are filled with 0xFF bytes, so a shorter list clears the remaining
            // slots.
            for (int i = 0; i < 12; i++)
            {
                if (i < serialNumbers.Count)
                    coms.Write(SendSerialNunmber(serialNumbers[i]));
                else
                    coms.Write(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }); // Fill the remainder with 0xFF's.

                // We are not sending the serial numbers with checksums. Just get the response.
                if (i == 11) break;

                // If we are not on the last serial number, read the next line start hex.
                SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
                // The whole three-byte reply is read before this check.
                if (bytes[0] != (byte)'P') throw new ApplicationException("Repeater Programming Error");
            }

            // Now we are at the end of all of the serial numbers, we need to go through the summary output
            bytes = new byte[48];
            // The 48-byte summary is read only to consume it, then '+' and CR LF acknowledge it.
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);

            coms.Write(new byte[] { (byte)'+', 0x0D, 0x0A });

            return true;
        }

        /// <summary>
        /// Blocks the calling thread until the repeater sends 0x04 or a read times out.
        /// </summary>
        public void Listen(Action<OrionRepeaterPacket> packetAction, byte channel)
        {
            // hold on to it.
            this.packetAction = packetAction;

            var p = new OrionSerialRepeaterWakeUpPacket('L');
            coms.Write(p.ByteCommand);

            byte[] bytes = new byte[10];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);

            // Send the command to the repeater to signal a listen.
            byte[] command = new byte[]
            {
                (byte)'L',
                channel,
                0x0D,
                0x0A,
            };

            coms.Write(command);

            int? marker = null;

            bool stillListening = true;
            while (stillListening)
            {
                try
                {
                    // marker already holds a value only when a bad listen packet's last byte is retried
                    // as the next marker.
                    if (!marker.HasValue) marker = coms.ReadByte();
                    switch (marker.GetValueOrDefault())
                    {
                        case 0x01:
                            bytes = new byte[2];
                            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
                            this.packetAction(new OrionRepeaterPacketListenTime(bytes));
                            break;
                        case 0x02:
                            bytes = new byte[16];
                            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
                            // Listen packet bytes must be ASCII hex digits '0' to 'F'; any other
                            // byte causes a resync.
                            if (bytes.Where(item => item < 0x30 || item > 0x46).Count() > 0)
                            {
                                // The last byte is used as the next packet marker, on the guess
                                // that the frame was misaligned.
                                marker = bytes[15];
                                continue;
                            }
                            this.packetAction(new OrionRepeaterPacketListen(bytes));
                            break;
                        case 0x04:
                            this.packetAction(new OrionRepeaterPacketListenComplete(new byte[] { 0x04 }));
                            stillListening = false;
                            break;
                        default: break;
                    }

                }
                catch (TimeoutException e)
                {
                    // exit the loop, shutting down the monitor. They got tired of waiting for packets.
                    this.packetAction(new OrionRepeaterPacketListenComplete(new byte[] { 0x04 }));
                    // A timeout is reported as a completed listen, so the caller sees the same end
                    // as a normal 0x04.
                    stillListening = false;

                }
                catch (Exception e)
                {
                    // Errors while handling a packet are ignored and listening goes on with a fresh marker byte.
                    e.ToString();
                    // received bad data (or some other failure...
                    if (!marker.HasValue)
                    {
                        // Reading the marker byte itself failed, so the port cannot be read; end the listen.
                        this.packetAction(new OrionRepeaterPacketListenComplete(new byte[] { 0x04 }));
                        stillListening = false;
                    }
                }
                marker = null;
            }
        }

        /// <summary>
        /// The time and delay values are sent as little-endian 16-bit values, time before delay,
        /// e.g. 300 is sent as 2C 01.
        /// </summary>
        public void Transmit(ushort delay, ushort time, byte channel, byte slot)
        {

            var p = new OrionSerialRepeaterWakeUpPacket('T');

            coms.Write(p.ByteCommand);

            byte[] bytes = new byte[10];
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);

            // Send the command to the repeater

            bytes = new byte[9]
            {
                (byte)'T',
                slot,
                channel,
                (byte)(time & 0xFF), (byte)(time >> 8),
                (byte)(delay & 0xFF),(byte)(delay >> 8),
                0x0D,
                0x0A,
            };

            coms.Write(bytes);

            // Get the results from the serial repeater.
            bytes = new byte[8];
            // The 8-byte result is read only to drain it, and is not checked.
            SerialPortExtensions.ReadByteArrayFromIRawCommunications(bytes, coms);
        }

        /// <summary>
        /// Sends 0x18 to end listening; write errors are ignored because the port may already be
        /// closed.
        /// </summary>
        public void ListenStop()
        {
            try
            {
                coms.Write(new byte[] { 0x18 });
            }
            catch { }
        }
    }
}
