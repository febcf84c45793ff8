namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// Value type of a database item (wire "v": 0..4).
    /// </summary>
    public enum DatabaseItemValueType
    {
        UInt32 = 0,
        UInt16 = 1,
        Float = 2,
        String = 3,
        CBOR = 4
    }
}
