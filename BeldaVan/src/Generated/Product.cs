/*
 * Product owns the version data of one product and tracks the current firmware version. Most
 * lookups (parameters, resources, units, menus, engines) read the current version, so
 * TrySetCurrentVersion must succeed before they are used. A load runs in three steps: defaults,
 * then engine patches, then FinishInit, which runs the validators and marks the loaded values. A
 * version switch compares parameters by key through EvaluateVersionChange and carries over the
 * unchanged values. Verify follows validator Notify keys after an edit, and GenerateConfiguration
 * writes the writable parameters as comma-separated lines.
 */
using System.Globalization;
using System.Text;
using BeldaVan;
using BeldaVan.Models;

namespace Generated;

/// <summary>
/// Result of EvaluateVersionChange: one DataDifference for each parameter of the target version,
/// plus one for each parameter that only the source version has.
/// </summary>
public class VersionTransform
{
    public FirmwareVersion From { get; }
    public FirmwareVersion To { get; }
    public List<DataDifference> Data { get; }

    public VersionTransform(FirmwareVersion from, FirmwareVersion to, List<DataDifference> data)
    {
        From = from;
        To = to;
        Data = data;
    }
}

public class Product : IProduct
{
    public ProductId Id { get; }
    public Platform Platform { get; }
    public string NameKey { get; }
    public string CommentKey { get; }
    public Dictionary<FirmwareVersion, VersionData> Versions { get; }
    public FirmwareVersion[] AvailableVersions => Versions.Keys.ToArray();
    /// <summary>
    /// Null until the first successful TrySetCurrentVersion; Current fails before that.
    /// </summary>
    public FirmwareVersion CurrentVersion { get; private set; } = null!;

    private VersionData Current => Versions[CurrentVersion];

    public Product(Platform platform, ProductId id, string nameKey, string commentKey, IEnumerable<VersionData> versions)
    {
        Platform = platform;
        Id = id;
        NameKey = nameKey;
        CommentKey = commentKey;
        // ToDictionary throws if two VersionData have versions that compare equal, such as 1.2 and
        // 1.2.0.
        Versions = versions.ToDictionary(x => x.Version);
    }

    /// <summary>
    /// Sets the version to work on; the values of a configuration already loaded are carried to the
    /// new version where the parameter stays unchanged (see EvaluateVersionChange), others get their default.
    /// </summary>
    public bool TrySetCurrentVersion(FirmwareVersion version)
    {
        // The comparison with null uses the overloaded == operator. Lookup by key ignores the
        // build part.
        if (version == null || !Versions.ContainsKey(version)) return false;

        // The first call, or a call with the version already current, only sets the version;
        // values are carried over only when switching away from another version.
        if (CurrentVersion != null && CurrentVersion != version)
        {
            // Computed while CurrentVersion still names the old version, because
            // EvaluateVersionChange takes Current as its source.
            var transform = EvaluateVersionChange(version, Language.eng_US);
            var from = Current;
            // Every target parameter first gets its default, so Added and Reset parameters keep
            // their defaults after the loop.
            LoadDefaultsInternal(version);
            foreach (var diff in transform.Data.Where(x => x.State == TransformState.Unchanged))
            {
                // First cannot fail here, since Unchanged entries are made only for keys that both
                // versions hold.
                var source = from.Parameters.First(x => x.Key == diff.Key);
                var target = Versions[version].Parameters.First(x => x.Key == diff.Key);
                target.ValueRaw = source.ValueRaw;
                target.IsEnabled = source.IsEnabled;
                // Event parameters also hand their text to SetJsonValue of the event with the same
                // key.
                if (target.Type == ParameterType.Event)
                    Versions[version].Events.FirstOrDefault(x => x.Key == target.Key)?.SetJsonValue((string)target.ValueRaw);
            }

            // Takes the stored key instance, which may differ from the argument in build text
            // because equality ignores Build.
            CurrentVersion = Versions.Keys.First(x => x == version);
            // Reruns the validators on the carried values and marks them as the loaded ones.
            FinishInit(CurrentVersion);
            return true;
        }

        CurrentVersion = Versions.Keys.First(x => x == version);
        return true;
    }

    public void LoadDefaults()
    {
        // Order matters: the engine selection read by LoadEngineData is the default set just
        // before, and FinishInit validates and marks the values that result.
        LoadDefaultsInternal(CurrentVersion);
        LoadEngineData();
        FinishInit(CurrentVersion);
    }

    public void LoadDefaultsInternal(FirmwareVersion version)
    {
        var data = Versions[version];
        foreach (var p in data.Parameters)
        {
            p.SetDefault();
            p.IsEnabled = true;
        }

        foreach (var e in data.Events)
        {
            foreach (var prop in e.Properties ?? Array.Empty<EventProperty>())
                prop.SetDefault();
            // The event's own parameter gets the text built from the properties that were just
            // reset to their defaults.
            var param = data.Parameters.FirstOrDefault(x => x.Key == e.Key);
            if (param != null) param.ValueRaw = e.GetJsonValue();
        }
    }

    /// <summary>Applies the selected engine's parameter patches and values.</summary>
    public void LoadEngineData() => LoadEngineData(false);

    /// <summary>Applies the selected engine's parameter patches only (values come from elsewhere).</summary>
    public void LoadEngineDataPatchesOnly() => LoadEngineData(true);

    private void LoadEngineData(bool patchesOnly)
    {
        var data = Current;
        // The engine is picked by the value of the first parameter whose view is an
        // EngineDropdown; without such a parameter or a matching engine, nothing changes.
        var tap = data.Parameters.FirstOrDefault(x => x.DisplayType?.Type == ViewType.EngineDropdown);
        if (tap == null) return;
        // The raw value is converted with Convert.ToInt32, so raw 1u selects the engine with Id 1.
        var engine = data.Engines().FirstOrDefault(x => x.Id == Convert.ToInt32(tap.ValueRaw));
        if (engine?.Parameters == null) return;

        foreach (var action in engine.Parameters)
        {
            // Actions whose Target key is not in the current version are skipped.
            if (!TryGetParameterByKey(action.Target, out var target)) continue;

            foreach (var (name, value) in action.Patch ?? new Dictionary<string, object>())
            {
                // Patch names are Parameter property names found by reflection, and unknown or
                // read-only names are skipped. Values are converted to the property type with
                // invariant culture, using the underlying type for nullable properties, and object
                // properties such as Default take the value as it is. Example: {"Max": "2500"}
                // sets Max to 2500.0.
                var prop = typeof(Parameter).GetProperty(name);
                if (prop == null || !prop.CanWrite) continue;
                prop.SetValue(target, prop.PropertyType == typeof(object) ? value : Convert.ChangeType(value, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType, CultureInfo.InvariantCulture));
            }

            // With Type "scaled" the value is set through scaling. Any other type treats it as raw
            // and sends it through ToScaled and ToRaw, which rounds it and casts it to the
            // parameter's own raw form.
            if (patchesOnly || action.Value == null) continue;
            if (action.Type == "scaled") target.ValueScaled = Convert.ToDouble(action.Value, CultureInfo.InvariantCulture);
            else target.ValueRaw = target.ToRaw(target.ToScaled(action.Value));
        }
    }

    /// <summary>Runs every validator of the version and marks the values as the loaded ones.</summary>
    public void FinishInit(FirmwareVersion version)
    {
        var data = Versions[version];
        // Validators run in parameter list order. NotifyOnlyValidator entries are skipped because
        // they only name other parameters.
        foreach (var p in data.Parameters.Where(x => x.Validators != null))
            foreach (var v in p.Validators!.Where(x => x.Type != ValidatorType.NotifyOnlyValidator))
                v.Invoke(data, p.Key);

        // EventProperty is a Parameter, so event property values are also marked as loaded.
        foreach (var p in data.Parameters.Concat(data.Events.SelectMany(e => e.Properties ?? Array.Empty<EventProperty>())))
            p.MarkOriginal();
    }

    /// <summary>
    /// After a change of <paramref name="changed"/>: runs its validators and those of every parameter it
    /// notifies (and so on). Returns the parameters that were checked, the changed one first.
    /// </summary>
    public List<Parameter> Verify(Parameter changed)
    {
        // Breadth-first walk over the Notify keys. The visited list ends cycles, such as two
        // parameters that notify each other.
        var data = Current;
        var visited = new List<Parameter>();
        var queue = new Queue<Parameter>();
        queue.Enqueue(changed);
        while (queue.Count > 0)
        {
            var p = queue.Dequeue();
            // A parameter queued twice is checked only once; visited is a List, so this lookup is
            // linear.
            if (visited.Contains(p)) continue;
            visited.Add(p);
            foreach (var v in p.Validators ?? Array.Empty<IValidator>())
            {
                if (v.Type != ValidatorType.NotifyOnlyValidator) v.Invoke(data, p.Key);
                // Notify keys that the current version does not hold are skipped.
                foreach (var key in v.Notify ?? Array.Empty<string>())
                    if (TryGetParameterByKey(key, out var n)) queue.Enqueue(n);
            }
        }

        return visited;
    }

    public List<MenuParameter> GetMenus() => Current.Menus();

    public List<Engine> GetEngines() => Current.Engines();

    public bool TryGetParameterById(int id, out Parameter param)
    {
        // When no parameter has the id, param is null and the result is false.
        param = Current.Parameters.FirstOrDefault(x => x.Id == id)!;
        return param != null;
    }

    public bool TryGetParameterByKey(string key, out Parameter param)
    {
        param = Current.Parameters.FirstOrDefault(x => x.Key == key)!;
        return param != null;
    }

    public Parameter GetParameter(string key) => Current.Parameters.First(x => x.Key == key);

    public bool TryGetResource(Language language, string key, out string value)
    {
        value = string.Empty;
        // Resource texts hold one entry per language, at the language's position in Languages().
        var index = Current.Languages().IndexOf(language);
        // Fails when the language is not listed, the key is null or unknown, or the text array is
        // too short for the index.
        if (index < 0 || key == null || !Current.Resources().TryGetValue(key, out var texts) || index >= texts.Length) return false;
        value = texts[index];
        return true;
    }

    public string GetResource(Language language, string key) => TryGetResource(language, key, out var value) ? value : string.Empty;

    public bool TryGetUnitByKey(string key, out Unit? unit)
    {
        unit = Current.Units().FirstOrDefault(x => x.Key == key);
        return unit != null;
    }

    public string TryGetDisplayUnitString(Language language, Parameter param)
    {
        var key = param.DisplayUnitKey ?? param.UnitKey;
        // The display unit takes precedence over the unit; the result is empty when there is no
        // unit or no abbreviation key.
        if (key == null || !TryGetUnitByKey(key, out var unit) || unit!.AbbreviationKey == null) return string.Empty;
        return GetResource(language, unit.AbbreviationKey);
    }

    private double? ConvertUnit(string? from, string? to, double value)
    {
        // Missing or equal units return the value unchanged.
        if (from == null || to == null || from == to) return value;
        // A conversion entry matches in either direction, and Convert is given the source unit
        // key. The result is null when two different units have no entry.
        var conversion = Current.UnitConversions().FirstOrDefault(x => (x.From == from && x.To == to) || (x.From == to && x.To == from));
        return conversion?.Convert(from, value);
    }

    /// <summary>Scaled value in the parameter's unit -> its display unit.</summary>
    public double? ConvertForDisplay(Parameter param, double value) => ConvertUnit(param.UnitKey, param.DisplayUnitKey, value);

    /// <summary>Value in the parameter's display unit -> its own unit.</summary>
    public double? ConvertToDefaultUnit(Parameter param, double value) => ConvertUnit(param.DisplayUnitKey, param.UnitKey, value);

    public void CalcDisplayIncrementAndPrecision(Parameter param, out double increment, out int precision)
    {
        // The display step is the distance between the converted 0 and the converted Increment, so
        // a unit offset cancels out.
        var zero = ConvertForDisplay(param, 0) ?? 0;
        increment = Math.Abs((ConvertForDisplay(param, param.Increment) ?? param.Increment) - zero);
        precision = param.Resolution;
        if (increment > 0)
            precision = Math.Max(precision, (int)Math.Ceiling(-Math.Log10(increment) - 1e-9));
        // Digits are kept between 0 and 15, the range Math.Round accepts, which also removes
        // floating-point noise from the conversion.
        increment = Math.Round(increment, Math.Min(15, Math.Max(precision, 0)));
    }

    /// <summary>What a change from the current version to <paramref name="target"/> does to each parameter.</summary>
    public VersionTransform EvaluateVersionChange(FirmwareVersion target, Language language)
    {
        var from = Current;
        var to = Versions[target];
        var data = new List<DataDifference>();

        // Example for a switch from below 1.3 to 1.3: COOLANT_SHUTDOWN_TEMP's default changes from
        // 105 to 103, so it is Reset; START_ATTEMPTS is Added; LEGACY_HORN_MODE is reported by the
        // loop below as Removed.
        foreach (var p in to.Parameters)
        {
            var name = GetResource(language, p.NameKey);
            var old = from.Parameters.FirstOrDefault(x => x.Key == p.Key);
            // A parameter is Reset when its kind or boxed default differs, or when the old raw
            // value fails the target's validation; otherwise it is Unchanged. That validation may
            // log through DataLogger.
            if (old == null)
                data.Add(new AddedDataDifference(p.Key, name, p.ToScaled(p.Default)?.ToString()));
            else if (old.Type != p.Type || !Equals(old.Default, p.Default) || !p.ValidateRawDynamic(to, (object)old.ValueRaw, out object? _))
                data.Add(new ResetDataDifference(p.Key, name, old.GetScaledAsString(), p.ToScaled(p.Default)?.ToString()));
            else
                data.Add(new UnchangedDataDifference(p.Key, name, old.GetScaledAsString()));
        }

        // Keys that only the source version holds become Removed.
        foreach (var old in from.Parameters.Where(x => to.Parameters.All(p => p.Key != x.Key)))
            data.Add(new RemovedDataDifference(old.Key, GetResource(language, old.NameKey), old.GetScaledAsString()));

        // From is CurrentVersion, so the transform always describes a change away from the current
        // version.
        return new VersionTransform(CurrentVersion, target, data);
    }

    /// <summary>The .ccf text of the version's writable parameters.</summary>
    public string GenerateConfiguration(FirmwareVersion version)
    {
        var data = Versions[version];
        var sb = new StringBuilder();
        sb.AppendLine("format,1");
        sb.AppendLine($"version,{version}");
        sb.AppendLine($"platform,{Platform}");
        sb.AppendLine($"product,{Id}");

        // Runtime and read-only parameters are left out, after the header lines for format,
        // version, platform and product.
        foreach (var p in data.Parameters.Where(x => !x.IsRuntime && !x.IsReadOnly))
        {
            switch (p.Type)
            {
                case ParameterType.Bool:
                case ParameterType.Int:
                case ParameterType.Float:
                    // Bool, Int and Float are all written with type code 1 and their raw value;
                    // COOLANT_SHUTDOWN_TEMP at raw 105 writes "1,17,105".
                    sb.AppendLine($"{(int)ParameterType.Int},{p.Id},{p.GetRawAsString()}");
                    break;
                default:
                    // Other kinds are written with their own type code (String 3, Event 5) and are
                    // tagged cbor when IsCbor is set, their JSON text converted by
                    // Utility.ConvertJsonToCbor, or text otherwise.
                    var payload = p.IsCbor ? Utility.ConvertJsonToCbor(p.GetRawAsString(), out _) : p.GetRawAsString();
                    sb.AppendLine($"{(int)p.Type!},{p.Id},{(p.IsCbor ? "cbor" : "text")},{payload}");
                    break;
            }
        }

        return sb.ToString();
    }
}
