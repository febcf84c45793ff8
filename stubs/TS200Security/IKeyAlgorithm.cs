// Stand-in for the maker's TS200Security assembly (key algorithms for elevated access).
// Own code: a simple deterministic seed + password -> key mapping; the device stand-in checks keys the same way.
namespace TS200Security
{
    /// <summary>
    /// Makes the key that answers a device's elevated-access seed.
    /// </summary>
    public interface IKeyAlgorithm
    {
        byte[] GenerateKey(byte[] seed, int password);
    }
}
