using System;
using System.Diagnostics;
using System.IO;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility {
  public class AutoSensingWakeupSender : IWakupSender {
    public IResponse Response { get; private set; }

    /// <summary>
    /// Sends a wakeup frame and parses one response. Returns false on timeout. Sync failure, end of
    /// stream or a bad checksum throw instead.
    /// </summary>
    public bool Wakeup(IRawCommunications communications) {
      Response = null;
      var packet = new MemoryStream();
      // Padding is followed by the wakeup byte 149.
      packet.AddPadding(0, 1000);
      packet.WriteByte(149);
      try {
        communications.Write(packet.ToArray());

        int val;
        var timer = Stopwatch.StartNew();
        // Sync to packet
        do {
          val = communications.ReadByte();
        } while (val != 0x4b && timer.ElapsedMilliseconds < 2000);
        timer.Stop();

        if (val != 0x4b) {
          throw new ApplicationException(Properties.Resources.Unexpected_data_stream_encountered__Please_ensure_the_correct_com_port_is_selected_for_the_IR_head);
        }
        // Sync data stream
        var dataLength = communications.ReadByte();
        if (dataLength == -1) {
          throw new ApplicationException(Properties.Resources.Unexpected_serial_port_end_of_stream_while_reading_Length);
        }
        // A length of 4 is preceded by one extra byte, which is dropped before the payload.
        if (dataLength == 04) {
          communications.ReadByte(); // Remove the mystery byte that is sent preceding a reading.
        }
        var data = new byte[dataLength];

        var readTotal = 0;
        int read;
        // This loop only exits once all bytes have arrived; a read of 0 or -1 is treated as end of
        // stream.
        while (readTotal != dataLength) {
          read = communications.Read(data, readTotal, dataLength - readTotal);
          if (read > 0) {
            readTotal += read;
          } else {
            throw new ApplicationException("Unexpected serial port end of stream while reading data");
          }
        }
        // Valid Crc
        var expectedCrc = 0x4b + dataLength; // Initial count
        for (var i = 0; i < dataLength - 1; ++i) {
          expectedCrc += data[i];
        }
        var actualCrc = data[dataLength - 1];
        if (actualCrc != (byte)expectedCrc) {
          throw new ApplicationException(string.Format(Properties.Resources.Checksum_Mismatch, expectedCrc, actualCrc));
        }

        // A 3-byte payload is a basic response; any other length is an extended one.
        Response = dataLength == 3 ? (IResponse)new IRResponse(data) : new ExtendedIRResponse(data);
      } catch (TimeoutException) {
        // if we time out then we couldn't find --let's move ont to the next thing!
      }
      return Response != null;
    }
  }

  public class StopIRDetectionException : Exception {}
}
