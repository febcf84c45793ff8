// Stand-in for the maker's TS200Security assembly: the key algorithm of devices with USB version below 2.1.
// Own code: each seed byte is mixed with one password byte and rotated.
namespace TS200Security
{
    public class Ts200SecurityOrig : IKeyAlgorithm
    {
        public byte[] GenerateKey(byte[] seed, int password)
        {
            var key = new byte[seed.Length];
            for (var i = 0; i < seed.Length; i++)
            {
                var mixed = (byte)(seed[i] ^ (byte)(password >> (8 * (i % 4))));
                key[i] = (byte)((mixed << 3) | (mixed >> 5));
            }
            return key;
        }
    }
}
