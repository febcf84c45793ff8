// Stand-in for the maker's TS200Security assembly: the key algorithm of devices with USB version 2.1 and later.
// Own code: a running hash over the password and the seed (FNV-1a style).
namespace TS200Security
{
    public class Miniv2KeyAlgorithm : IKeyAlgorithm
    {
        public byte[] GenerateKey(byte[] seed, int password)
        {
            var key = new byte[seed.Length];
            var hash = 2166136261u ^ (uint)password;
            for (var i = 0; i < seed.Length; i++)
            {
                hash = (hash ^ seed[i]) * 16777619u;
                key[i] = (byte)(hash >> 16);
            }
            return key;
        }
    }
}
