// Stands in for a controller's database: the items of the product version's parameters, by id, as the firmware keeps them.
using System.Globalization;
using BeldaVan;
using Generated;

namespace ControllerDevice;

/// <summary>
/// The in-memory database: one item per parameter of the product version, starting at the parameter's default.
/// Values are kept in their wire form: uint (Int, Bool), float (Float), text (String...) or bytes (CBOR parameters).
/// </summary>
internal sealed class Database
{
    // Item value types on the wire ("v" of the properties): 0 UInt32, 1 UInt16, 2 Float, 3 String, 4 CBOR.
    private const int UInt32Type = 0, FloatType = 2, StringType = 3, CborType = 4;

    private readonly Dictionary<int, Parameter> _parameters = new();
    private readonly Dictionary<int, object> _values = new();

    public Database(Product product, FirmwareVersion version, Database? previous = null)
    {
        product.TrySetCurrentVersion(version);
        product.LoadDefaults();
        foreach (var parameter in product.Versions[product.CurrentVersion].Parameters)
        {
            _parameters[parameter.Id] = parameter;
            _values[parameter.Id] = previous != null && previous._values.TryGetValue(parameter.Id, out var kept) &&
                                    previous.TypeOf(parameter.Id) == TypeOf(parameter.Id)
                ? kept
                : ToWire(parameter, (object)parameter.ValueRaw) ?? string.Empty;
        }
    }

    public bool Contains(int id) => _values.ContainsKey(id);

    public object Read(int id) => _values[id];

    public int TypeOf(int id)
    {
        var parameter = _parameters[id];
        return parameter.IsCbor ? CborType : parameter.Type switch
        {
            ParameterType.Int or ParameterType.Bool => UInt32Type,
            ParameterType.Float => FloatType,
            _ => StringType
        };
    }

    /// <summary>The properties of an item: v (type), n and x (limits, when the parameter has them), l (access level), p.</summary>
    public List<(string, object)> Properties(int id)
    {
        var parameter = _parameters[id];
        var props = new List<(string, object)> { ("id", (ulong)id), ("v", (ulong)TypeOf(id)) };
        if (parameter.Min != null && ToWire(parameter, parameter.Min) is { } min and not string)
            props.Add(("n", min));
        if (parameter.Max != null && ToWire(parameter, parameter.Max) is { } max and not string)
            props.Add(("x", max));
        props.Add(("l", 0UL));
        props.Add(("p", parameter.IsRuntime ? 3UL : 1UL));
        return props;
    }

    /// <summary>The value in the item's wire form, or null when it cannot be one (the request's syntax is wrong).</summary>
    public object? Convert(int id, object value) => ToWire(_parameters[id], value);

    public void Write(int id, object wireValue) => _values[id] = wireValue;

    private object? ToWire(Parameter parameter, object? value)
    {
        try
        {
            switch (TypeOf(parameter.Id))
            {
                case CborType:
                    return value switch
                    {
                        byte[] bytes => bytes,
                        string json when json.Length > 0 => System.Convert.FromHexString(Utility.ConvertJsonToCbor(json, out _)),
                        _ => null
                    };
                case StringType:
                    return value as string;
                case FloatType:
                    return value is string f ? float.Parse(f, CultureInfo.InvariantCulture) : System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
                default:
                    return value is string u ? ulong.Parse(u, CultureInfo.InvariantCulture) : System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            }
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException or System.Text.Json.JsonException)
        {
            return null;
        }
    }
}
