/*
 * Reports validation messages: Log copies the platform, product, version and key of a parameter
 * and its owner into a DataLogArgs and raises the static OnLog event, which does nothing when no
 * handler is attached.
 */
namespace Generated;

public class DataLogArgs : EventArgs
{
    public Platform? Platform { get; init; }
    public ProductId? Id { get; init; }
    public FirmwareVersion? Version { get; init; }
    public string Title { get; init; } = string.Empty;
    public DataLogType Type { get; init; }
    public string Data { get; init; } = string.Empty;
}

public static class DataLogger
{
    public static event EventHandler<DataLogArgs>? OnLog;

    public static void Log(Parameter param, DataLogType type, string data)
    {
        // Owner is null-checked, so a parameter without Owner logs null platform, id and version.
        OnLog?.Invoke(null, new DataLogArgs
        {
            Platform = param.Owner?.Platform, Id = param.Owner?.ProductId, Version = param.Owner?.Version,
            Title = param.Key, Type = type, Data = data
        });
    }
}
