/*
 * Concatenates two byte arrays into a new one, e.g. [1,2] and [3] give [1,2,3].
 */
namespace customizerDriversLib.Utility
{
    public static class BufferUtil
    {
        public static byte[] Combine(byte[] first, byte[] second)
        {
            var combined = new byte[first.Length + second.Length];
            first.CopyTo(combined, 0);
            second.CopyTo(combined, first.Length);
            return combined;
        }
    }
}
