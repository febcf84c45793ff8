namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// One database item value: its id and its value.
    /// </summary>
    [JsonInterfaceConverter(typeof(IValJsonConverter))]
    public interface IVal
    {
        int Name { get; }

        object ObjValue { get; }
    }
}
