/*
 * Fills a byte array completely from raw communications, repeating Read at the next offset until
 * the whole array length has been read.
 */
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public static class SerialPortExtensions
    {
        public static void ReadByteArrayFromIRawCommunications(this byte[] array, IRawCommunications coms)
        {
            for (int r = coms.Read(array, 0, array.Length); r < array.Length; r += coms.Read(array, r, array.Length - r))
            {
            }
        }
    }
}
