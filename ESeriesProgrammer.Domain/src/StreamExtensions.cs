/*
 * Stream helpers for padding and zero-terminated strings; ReadString and WriteString use the same
 * format, text followed by one zero byte.
 */
using System.IO;
using System.Text;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
  public static class StreamExtensions
  {
    public static void AddPadding(this Stream stream, byte padValue, int length)
    {
        for (var i = 0; i < length; i++)
            stream.WriteByte(padValue);
    }

    public static bool NotAtEnd(this Stream stream)
    {
        return stream.Position < stream.Length;
    }

    public static string ReadString(this Stream stream, Encoding encoding)
    {
        var buffer = new MemoryStream();
        // Any nonzero seed lets the loop run. It stops after copying the first zero byte or at end
        // of stream, so bytes 'H','i',0,'X' return "Hi" and leave the stream on 'X'.
        var character = (byte)2;

        while (stream.NotAtEnd() && character != 0)
        {
            character = (byte)stream.ReadByte();
            buffer.WriteByte(character);
        }

        var data = buffer.ToArray();
        return encoding.GetString(data, 0, data.Length).Replace("\0", string.Empty);
    }

    public static void WriteString(this Stream stream, string value, Encoding encoding)
    {
        var sb = new StringBuilder(value).Append('\0');
        value = sb.ToString();

        var data = encoding.GetBytes(value);
        stream.Write(data, 0, data.Length);
    }
  }
}
