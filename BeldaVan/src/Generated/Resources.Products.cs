/*
 * Builds the product model. CreateProduct looks up a product's name keys and versions through
 * GetProducts and creates one VersionData for each available version, with new Parameter and Event
 * objects from CreateParameters and CreateEvents. The factories P, Num, Map and Prop fill these
 * objects and use the key as the name key and key + "_comment" as the comment key. Differences
 * between versions come from comparisons with the parsed V11 and V13 constants.
 */
namespace Generated;

static internal partial class Resources {
    /// <summary>
    /// 1.1-rc.1 is a pre-release, so version &gt;= V11 holds for 1.1-rc.1 and for 1.1, but not for
    /// 1.0.
    /// </summary>
    private static readonly FirmwareVersion V11 = new("1.1-rc.1", false);
    /// <summary>
    /// Compared by FirmwareVersion ordering: 1.3.0 equals V13, and 1.3-beta ranks below it.
    /// </summary>
    private static readonly FirmwareVersion V13 = new("1.3", false);

    internal static Product CreateProduct(Platform platform, ProductId id) {
        // First throws when GetProducts has no entry for the platform and id.
        var lookup = GetProducts().First(x => x.Platform == platform && x.Id == id);
        return new Product(platform, id, lookup.NameKey, lookup.CommentKey,
            lookup.AvailableVersions.Select(v => new VersionData(platform, id, v, CreateParameters(v), CreateEvents(v))));
    }

    /// <summary>
    /// Min becomes 0 and Max double.MaxValue when not given. Default is stored as given, so its
    /// boxed type (uint, double, string or null) decides what an unset ValueRaw returns and what
    /// EvaluateVersionChange compares.
    /// </summary>
    private static Parameter P(int id, string key, ParameterType type, ViewBase view, object? def, object? min = null, object? max = null,
        double scale = 1, double offset = 0, double increment = 1, int resolution = 0, string? unit = null, string? displayUnit = null,
        bool runtime = false, bool readOnly = false, bool cbor = false, int maxSize = 4, IValidator[]? validators = null) =>
        new() {
            Id = id, Key = key, NameKey = key, CommentKey = key + "_comment", Type = type, DisplayType = view, Default = def,
            Min = Convert.ToDouble(min ?? 0), Max = max is null ? double.MaxValue : Convert.ToDouble(max), Scale = scale, Offset = offset, Increment = increment, Resolution = resolution, UnitKey = unit,
            DisplayUnitKey = displayUnit, IsRuntime = runtime, IsReadOnly = readOnly, IsCbor = cbor, MaxSize = maxSize, Validators = validators
        };

    /// <summary>
    /// Example: db_0110_ENGINE_COOLANT_TEMP has offset -40, so its default raw 40 shows 0 degC and
    /// raw 250 shows 210.
    /// </summary>
    private static Parameter Num(int id, string key, uint def, uint min, uint max, string? unit = null, double scale = 1, double offset = 0,
        double increment = 1, int resolution = 0, bool runtime = false, string? displayUnit = null, IValidator[]? validators = null) =>
        P(id, key, ParameterType.Int, new ViewBase(ViewType.NumericUpDown, ValueRangeType.MinMax), def, min, max, scale, offset,
            increment, resolution, unit, displayUnit, runtime, validators: validators);

    /// <summary>
    /// The range of a Map parameter comes from its view, a value map or a unit group; Min and Max
    /// keep the P defaults.
    /// </summary>
    private static Parameter Map(int id, string key, ViewBase view, uint def, bool runtime = false, IValidator[]? validators = null) =>
        P(id, key, ParameterType.Int, view, def, runtime: runtime, validators: validators);

    /// <summary>
    /// Value map names are keys into the version's value maps; a toggle value passes only when it
    /// equals one of the entries of its map.
    /// </summary>
    private static DisplayTypeToggle Toggle(string map) => new() { ValueMap = map };
    private static DisplayTypeDropdown Dropdown(string map) => new() { ValueMap = map };
    /// <summary>
    /// A unit dropdown value passes only when it is the Id of a unit that lists this group.
    /// </summary>
    private static DisplayTypeUnitDropdown Units(string group) => new() { UnitGroup = group };

    /// <summary>
    /// Parameters of a version. 1.1 adds IDLE_TIMEOUT; 1.3 adds START_ATTEMPTS, drops LEGACY_HORN_MODE and
    /// lowers the default of COOLANT_SHUTDOWN_TEMP.
    /// </summary>
    private static IEnumerable<Parameter> CreateParameters(FirmwareVersion version) {
        // Runtime entries are left out of GenerateConfiguration. Example: db_0173_EXHAUST_GAS_TEMP
        // has scale 0.03125 and offset -273, so default raw 8736 gives 8736 × 0.03125 − 273 = 0
        // degC and max 64255 gives 1734.96875. In the configuration part, COOLANT_SHUTDOWN_TEMP's
        // default depends on the version, USER_PIN and ADMIN_PIN each name the other in a
        // PinValidator, and the EVENT_ parameters are cbor Event parameters without a Default,
        // which LoadDefaultsInternal fills from the event with the same key.
        var rVal = new List<Parameter> {
            // Runtime values (device and simulator)
            Map(1, "CONFIG_ACTIVE", Toggle("offOn"), 0, runtime: true),
            Map(2, "AUTO_START_STATE_MACHINE", Dropdown("panelStates"), 0, runtime: true),
            P(3, "fREQUESTED_RPM", ParameterType.Float, new ViewBase(ViewType.NumericUpDown, ValueRangeType.MinMax), 0d, 0d, 4000d, unit: "rpm", runtime: true),
            Num(96, "db_0096_FUEL_LEVEL_PERCENT_X100", 10000, 0, 10000, "percent", 0.01, increment: 0.01, resolution: 2, runtime: true),
            Num(98, "db_0098_ENGINE_OIL_LEVEL", 250, 0, 250, "percent", 0.4, increment: 0.4, resolution: 1, runtime: true),
            Num(100, "db_0100_ENGINE_OIL_PRESSURE", 0, 0, 250, "kPa", 4, increment: 4, runtime: true, displayUnit: "psi"),
            Num(109, "db_0109_COOLANT_PRESSURE", 0, 0, 250, "kPa", 2, increment: 2, runtime: true),
            Num(110, "db_0110_ENGINE_COOLANT_TEMP", 40, 0, 250, "degC", offset: -40, runtime: true),
            Num(111, "db_0111_COOLANT_LEVEL", 250, 0, 250, "percent", 0.4, increment: 0.4, resolution: 1, runtime: true),
            Num(173, "db_0173_EXHAUST_GAS_TEMP", 8736, 0, 64255, "degC", 0.03125, -273, 0.03125, 5, runtime: true),
            Num(175, "db_0175_ENG_OIL_TEMP_1", 8736, 0, 64255, "degC", 0.03125, -273, 0.03125, 5, runtime: true),
            Num(190, "db_0190_ENGINE_RPM", 0, 0, 64255, "rpm", 0.125, increment: 0.125, resolution: 3, runtime: true),
            Num(247, "db_0247_TOTAL_ENGINE_HOURS", 0, 0, 4211081215, "hours", 0.05, increment: 0.05, resolution: 2, runtime: true),
            Num(3719, "db_3719_SOOT_PERCENT", 0, 0, 100, "percent", runtime: true),
            Num(3720, "db_3720_ASH_PERCENT", 0, 0, 100, "percent", runtime: true),
            Num(300, "SCR_FUILD_LEVELx10", 1000, 0, 1000, "percent", 0.1, increment: 0.1, resolution: 1, runtime: true),
            Num(301, "db_AT1T1I_SCR_TANK_TEMP_SPN65110", 60, 0, 250, "degC", offset: -40, runtime: true),
            Map(3697, "db_DPFC1_LAMP_COMMAND_SPN3697", Dropdown("lampStates"), 0, runtime: true),
            Map(3698, "EXHAUST_HIGH_TEMP_LAMP_SPN_3698", Dropdown("lampStates"), 0, runtime: true),
            Map(3700, "REGEN_ACTIVE_SPN_3700", Dropdown("regenStates"), 0, runtime: true),
            Map(3701, "db_DPFC1_FILTER_STATUS_SPN3701", Dropdown("filterStates"), 0, runtime: true),
            Map(3702, "db_DPFC1_INHIBIT_STATUS_SPN3702", Toggle("offOn"), 0, runtime: true),
            Map(3703, "db_DPFC1_INHIBIT_DUE_TO_SWITCH_SPN3703", Toggle("offOn"), 0, runtime: true),
            Map(4175, "FORCED_REGEN_ACTIVE_SPN_4175", Dropdown("forcedRegenStates"), 0, runtime: true),
            Map(310, "SWITCH_FLOAT1", Toggle("offOn"), 0, runtime: true),
            Map(311, "SWITCH_FLOAT2", Toggle("offOn"), 0, runtime: true),
            Num(312, "TRANS_1_PERCENT_x10", 0, 0, 1000, "percent", 0.1, increment: 0.1, resolution: 1, runtime: true),

            // Configuration
            P(10, "ENGINE_TYPE", ParameterType.Int, new DisplayTypeEngineDropdown(), 1u),
            Num(11, "NV_RPM_MIN", 800, 500, 3000, "rpm", validators: new IValidator[] { new NotifyOnlyValidator("NV_RPM_IDLE") }),
            Num(12, "NV_RPM_IDLE", 900, 500, 3000, "rpm", validators: new IValidator[] {
                new ThrottleRangeValidator(new ThrottleRangeValidatorArgs { Lesser = "NV_RPM_MIN", Greater = "NV_RPM_RUN" }, "NV_RPM_RUN") }),
            Num(13, "NV_RPM_RUN", 1800, 500, 3000, "rpm", validators: new IValidator[] {
                new ThrottleRangeValidator(new ThrottleRangeValidatorArgs { Lesser = "NV_RPM_IDLE", Greater = "NV_RPM_MAX" }, "NV_RPM_IDLE") }),
            Num(14, "NV_RPM_MAX", 2200, 500, 3000, "rpm", validators: new IValidator[] { new NotifyOnlyValidator("NV_RPM_RUN") }),
            P(15, "THROTTLE_TSC1_RPM", ParameterType.Int, new DisplayTypeNumericUpDownCheckbox { NameKey = "tsc1Off", Value = 0u, DisableInputWhenChecked = true },
                0u, 0u, 3000u, unit: "rpm"),
            Map(16, "DISPLAY_TEMP_UNIT", Units("temperature"), 1),
            Num(17, "COOLANT_SHUTDOWN_TEMP", version >= V13 ? 103u : 105u, 80, 120, "degC", displayUnit: "degF"),
            Map(18, "AUTO_START_MODE", Dropdown("autoStartModes"), 0),
            Map(19, "BACKLIGHT_ON", Toggle("offOn"), 1),
            P(20, "SITE_NAME", ParameterType.String, new ViewBase(ViewType.Entry, ValueRangeType.None), "Site 1", maxSize: 32),
            P(21, "USER_PIN", ParameterType.Int, new ViewBase(ViewType.PinControl, ValueRangeType.MinMax), 1111u, 0u, 9999u,
                validators: new IValidator[] { new PinValidator(new PinValidatorArgs { CompareTo = new[] { "ADMIN_PIN" } }) }),
            P(22, "ADMIN_PIN", ParameterType.Int, new ViewBase(ViewType.PinControl, ValueRangeType.MinMax), 2222u, 0u, 9999u,
                validators: new IValidator[] { new PinValidator(new PinValidatorArgs { CompareTo = new[] { "USER_PIN" } }) }),
            Num(23, "TRANS_1_4MA", 0, 0, 1000, "kPa"),
            Num(24, "TRANS_1_20MA", 700, 0, 1000, "kPa"),
            Map(25, "TRANS_1_SETUP_UNIT", Units("pressure"), 3, validators: new IValidator[] {
                new TransducerUnitValidator(new TransducerUnitValidatorArgs { CompareKey = "TRANS_1_DISPLAY_UNIT" }) }),
            Map(26, "TRANS_1_DISPLAY_UNIT", Units("pressure"), 4),
            P(27, "TRANS_1_SHUTDOWN", ParameterType.Int, new DisplayTypeTransducerUpDown { TransducerMap = "transducers", AdjustWith = "TRANS_1" },
                900u, 0u, 1000u, 0.1, increment: 0.1, resolution: 1, unit: "percent"),
            P(28, "DPF_REGEN_TIME", ParameterType.Int, new DisplayTypeTimeOfDay(), 120u, 0u, 1439u),
            P(29, "ALARM_OUTPUTS", ParameterType.Int, new DisplayTypeCheckboxList { ValueMap = "alarmOutputs" }, 1u),
            P(30, "SPEED_SOURCE_TEETH", ParameterType.Int, new DisplayTypeDropdownInput { ValueMap = "flywheelTeeth" }, 110u, 1u, 400u),
            P(40, "EVENT_LOW_OIL", ParameterType.Event, new DisplayTypeEvent(), null, cbor: true, maxSize: 512),
            P(41, "EVENT_HIGH_TEMP", ParameterType.Event, new DisplayTypeEvent(), null, cbor: true, maxSize: 512),
        };

        // IDLE_TIMEOUT exists from 1.1-rc.1 onward; TryGetParameterByKey returns false for it in
        // older versions.
        if (version >= V11)
            rVal.Add(Num(31, "IDLE_TIMEOUT", 300, 0, 3600, "seconds"));
        // Every version holds exactly one of START_ATTEMPTS and LEGACY_HORN_MODE, so a switch
        // across 1.3 reports one Added and one Removed parameter.
        if (version >= V13)
            rVal.Add(Num(32, "START_ATTEMPTS", 3, 1, 10));
        else
            rVal.Add(Map(33, "LEGACY_HORN_MODE", Toggle("offOn"), 0));

        // A new list on each call gives each version its own Parameter instances; version
        // switching depends on this, because defaulting the target must not reset the source
        // before its values are copied.
        return rVal;
    }

    /// <summary>
    /// Prop builds an EventProperty: String properties get MaxSize 256 and all others 4. No scale
    /// or offset is set, so raw and scaled values match unless a caller changes them.
    /// </summary>
    private static EventProperty Prop(int id, string key, ParameterType type, ViewBase view, object def, object? min = null, object? max = null, string? unit = null) =>
        new() {
            Id = id, Key = key, NameKey = key, CommentKey = key + "_comment", Type = type, DisplayType = view, Default = def,
            Min = Convert.ToDouble(min ?? 0), Max = max is null ? double.MaxValue : Convert.ToDouble(max), UnitKey = unit, MaxSize = type == ParameterType.String ? 256 : 4
        };

    /// <summary>
    /// A new view is built for each property. ActionTypeKey "type" names the JSON field that
    /// ValidateActionEdit reads to pick an ActionTypes entry. Types 1 and 2 list
    /// AllowedAddressTypes, so their actions are dropped when their "id" is not a parameter id of
    /// the version; types 3 to 5 are kept. Example: {"type":5,"id":1} stays even when no parameter
    /// has id 1.
    /// </summary>
    private static DisplayTypeActionEdit ActionEdit() => new() {
        ActionTypeKey = "type",
        ActionTypeMap = "actionTypes",
        Sections = new[] { new ActionEditSection { Key = "onSet", NameKey = "sectionOnSet", CommentKey = "sectionOnSet_comment" },
                           new ActionEditSection { Key = "onClear", NameKey = "sectionOnClear", CommentKey = "sectionOnClear_comment" } },
        ActionTypes = new Dictionary<int, ActionEditType> {
            [1] = new() { NameKey = "ACTION_DB_WRITE", PropResources = Items("id", "val", "ttl", "prio"),
                Args = new() { AllowedAddressTypes = new[] { ParameterType.Int, ParameterType.Float }, PriorityMap = "priorities" } },
            [2] = new() { NameKey = "ACTION_DB_WRITE_REF", PropResources = Items("id", "val", "ttl", "prio"),
                Args = new() { AllowedAddressTypes = new[] { ParameterType.Int, ParameterType.Float }, PriorityMap = "priorities" } },
            [3] = new() { NameKey = "ACTION_UI_BANNER", PropResources = Items("msgType", "val"), Args = new() { MessageTypeMap = "messageTypes" } },
            [4] = new() { NameKey = "ACTION_FAULT", PropResources = Items("spn", "fmi", "led"), Args = new() { LedStateMap = "ledStates" } },
            [5] = new() { NameKey = "ACTION_SYSTEM", PropResources = Items("id"), Args = new() { SystemResponseMap = "systemResponses" } },
        }
    };

    /// <summary>
    /// Maps each JSON field name to the resource keys act_&lt;name&gt; and
    /// act_&lt;name&gt;_comment; ToDictionary throws on a repeated name.
    /// </summary>
    private static Dictionary<string, ActionEditItem> Items(params string[] keys) =>
        keys.ToDictionary(k => k, k => new ActionEditItem { NameKey = "act_" + k, CommentKey = "act_" + k + "_comment" });

    private static IEnumerable<Event> CreateEvents(FirmwareVersion version) {
        // Each event matches the Event parameter with the same Key in CreateParameters.
        // EVENT_HIGH_TEMP is a SimpleCompareValue event that hides its act view and gives its cond
        // editor a SimpleCompareValue name; its default action has type 5.
        return new[] {
            new Event {
                // A Complex event with four properties. Its default act has one type 4 action in
                // onSet and none in onClear; type 4 lists no AllowedAddressTypes, so
                // ValidateActionEdit keeps it.
                Key = "EVENT_LOW_OIL", EventType = EventType.Complex,
                Properties = new[] {
                    Prop(1, "en", ParameterType.Int, Toggle("offOn"), 1u),
                    Prop(2, "cond", ParameterType.String, new DisplayTypeJsonEdit(), "db(100) < 20"),
                    Prop(3, "act", ParameterType.String, ActionEdit(), "{\"onSet\":[{\"type\":4,\"spn\":100,\"fmi\":1,\"led\":1}],\"onClear\":[]}"),
                    Prop(4, "delay", ParameterType.Int, new ViewBase(ViewType.NumericUpDown, ValueRangeType.MinMax), 5u, 0u, 600u, "seconds"),
                }
            },
            new Event {
                Key = "EVENT_HIGH_TEMP", EventType = EventType.SimpleCompareValue, HiddenViews = new[] { "act" },
                Properties = new[] {
                    Prop(1, "en", ParameterType.Int, Toggle("offOn"), 1u),
                    Prop(2, "cond", ParameterType.String, new DisplayTypeJsonEdit {
                        SimpleCompareValue = new JsonEditSimpleCompareValue { NameKey = "highTempLimit", CommentKey = "highTempLimit_comment" } }, "db(110) > 140"),
                    Prop(3, "act", ParameterType.String, ActionEdit(), "{\"onSet\":[{\"type\":5,\"id\":1}],\"onClear\":[]}"),
                }
            },
        };
    }
}
