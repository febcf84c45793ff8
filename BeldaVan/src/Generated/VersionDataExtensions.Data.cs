/*
 * Fills the per-version lookup tables in the static constructor, which runs once before any member
 * of the class is first used. Each available version of each product gets a key built from
 * platform, product id and version. Under that key it gets fresh copies of the same menus,
 * engines, languages, texts, unit groups, units, conversions and value maps. Only the menu tree
 * differs, because CreateMenus adds or swaps entries by firmware version. The Texts table supplies
 * the English string behind the resource keys used here.
 */
namespace Generated;

public static partial class VersionDataExtensions {
    /// <summary>
    /// The 1.3 threshold that CreateMenus checks with &gt;=; it is built once here, while the
    /// 1.1-rc.1 threshold is built again on each call.
    /// </summary>
    private static readonly FirmwareVersion V13 = new("1.3", false);

    /// <summary>Fills the tables of every version of every product (the versions share one data set).</summary>
    static VersionDataExtensions() {
        // The loops run for each product and each of its AvailableVersions, so a version missing
        // from that list gets no table entries.
        foreach (var product in global::Generated.Resources.GetProducts())
        foreach (var version in product.AvailableVersions) {
            // Platform, product id and version are run together with no separator, so a lookup
            // must build the key the same way to find these entries.
            var key = $"{product.Platform}{product.Id}{version}";
            // Menus are the one table whose content depends on the version.
            _menus[key] = CreateMenus(version);
            // Both engines act on NV_RPM_MAX: the generic engine with 2200 and a Max of 3000, the
            // Tier 4 engine with 2400 and a Max of 2600. Only Tier 4 also acts on NV_RPM_IDLE,
            // with 1000 and the flag set to true. The names engGeneric and engTier4 are keys in
            // Texts.
            _engines[key] = new List<Engine> {
                new(1, "engGeneric", new[] { new EngineParameterAction("NV_RPM_MAX", false, 2200u, new() { ["Max"] = 3000u }) }),
                new(2, "engTier4", new[] { new EngineParameterAction("NV_RPM_MAX", false, 2400u, new() { ["Max"] = 2600u }),
                                           new EngineParameterAction("NV_RPM_IDLE", true, 1000d) }),
            };
            // English is the only language, which is why each text below is wrapped in a
            // one-element array.
            _languages[key] = new List<Language> { Language.eng_US };
            // ToDictionary throws on a duplicate key, so a repeated key in Texts makes the static
            // constructor fail and leaves the whole class unusable.
            _resources[key] = Texts.ToDictionary(x => x.Key, x => new[] { x.Text });
            // These group names are the ones each unit below lists as its group.
            _unitGroups[key] = new UnitGroup[] { new(1, "temperature"), new(2, "pressure"), new(3, "speed"), new(4, "percent"), new(5, "time") };
            // Each unit gives its id, its name, its groups, and the Texts keys of its full name
            // and its abbreviation.
            _units[key] = new Unit[] {
                new(1, "degC", new[] { "temperature" }, "unitDegC", "unitDegC_abbr"),
                new(2, "degF", new[] { "temperature" }, "unitDegF", "unitDegF_abbr"),
                new(3, "kPa", new[] { "pressure" }, "unitKpa", "unitKpa_abbr"),
                new(4, "psi", new[] { "pressure" }, "unitPsi", "unitPsi_abbr"),
                new(5, "bar", new[] { "pressure" }, "unitBar", "unitBar_abbr"),
                new(6, "rpm", new[] { "speed" }, "unitRpm", "unitRpm_abbr"),
                new(7, "percent", new[] { "percent" }, "unitPercent", "unitPercent_abbr"),
                new(8, "hours", new[] { "time" }, "unitHours", "unitHours_abbr"),
                new(9, "seconds", new[] { "time" }, "unitSeconds", "unitSeconds_abbr"),
            };
            // The numbers fit value × factor + offset in the listed direction: 100 degC × 1.8 + 32
            // = 212 degF, and 200 kPa × 0.01 = 2 bar. No reverse pairs are listed.
            _unitConversions[key] = new UnitConversion[] {
                new("degC", "degF", 1.8, 32), new("kPa", "psi", 0.1450377, 0), new("kPa", "bar", 0.01, 0), new("psi", "bar", 0.0689476, 0),
            };
            // Each map turns Texts keys such as lampBlink into stored values. Most values are
            // indices, with these exceptions: flywheelTeeth stores the tooth count itself
            // (teeth118 is 118), actionTypes and priorities start at 1, and transducers maps to an
            // array of parameter keys rather than a number. The array is why the value type is
            // object.
            _valueMaps[key] = new Dictionary<string, Dictionary<string, object>> {
                ["offOn"] = new() { ["off"] = 0, ["on"] = 1 },
                ["autoStartModes"] = new() { ["modeOff"] = 0, ["modeManual"] = 1, ["modeAuto"] = 2 },
                ["panelStates"] = new() { ["stateStopped"] = 0, ["stateStarting"] = 1, ["stateRunning"] = 2, ["stateCooldown"] = 3 },
                ["lampStates"] = new() { ["lampOff"] = 0, ["lampOn"] = 1, ["lampBlink"] = 2 },
                ["regenStates"] = new() { ["regenInactive"] = 0, ["regenActive"] = 1, ["regenImminent"] = 2 },
                ["filterStates"] = new() { ["filterClean"] = 0, ["filterLow"] = 1, ["filterModerate"] = 2, ["filterHigh"] = 3 },
                ["forcedRegenStates"] = new() { ["forcedInactive"] = 0, ["forcedBySwitch"] = 1, ["forcedByTool"] = 2 },
                ["alarmOutputs"] = new() { ["output1"] = 0, ["output2"] = 1, ["output3"] = 2 },
                ["flywheelTeeth"] = new() { ["teeth110"] = 110, ["teeth118"] = 118, ["teeth142"] = 142 },
                ["transducers"] = new() { ["TRANS_1"] = new[] { "TRANS_1_4MA", "TRANS_1_20MA", "TRANS_1_SETUP_UNIT", "TRANS_1_DISPLAY_UNIT" } },
                ["actionTypes"] = new() { ["ACTION_DB_WRITE"] = 1, ["ACTION_DB_WRITE_REF"] = 2, ["ACTION_UI_BANNER"] = 3, ["ACTION_FAULT"] = 4, ["ACTION_SYSTEM"] = 5 },
                ["priorities"] = new() { ["prioLow"] = 1, ["prioNormal"] = 2, ["prioHigh"] = 3 },
                ["messageTypes"] = new() { ["msgInfo"] = 0, ["msgWarning"] = 1, ["msgError"] = 2 },
                ["ledStates"] = new() { ["ledOff"] = 0, ["ledOn"] = 1, ["ledBlink"] = 2 },
                ["systemResponses"] = new() { ["sysNone"] = 0, ["sysShutdown"] = 1, ["sysCooldown"] = 2 },
            };
        }
    }

    /// <summary>
    /// Builds the menu tree: top-level menus hold parameter and event keys, and Protection also
    /// holds a nested transducer menu. From 1.3 on, START_ATTEMPTS takes the place of
    /// LEGACY_HORN_MODE in the engine menu. From 1.1-rc.1 on, IDLE_TIMEOUT is appended to the
    /// system menu. So a version at or above 1.1-rc.1 but below 1.3 gets both LEGACY_HORN_MODE and
    /// IDLE_TIMEOUT.
    /// </summary>
    private static List<MenuParameter> CreateMenus(FirmwareVersion version) => new() {
        new("menuEngine", new MenuParameter[] {
            new("ENGINE_TYPE"), new("NV_RPM_MIN"), new("NV_RPM_IDLE"), new("NV_RPM_RUN"), new("NV_RPM_MAX"), new("THROTTLE_TSC1_RPM"),
            new("SPEED_SOURCE_TEETH"), new(version >= V13 ? "START_ATTEMPTS" : "LEGACY_HORN_MODE"),
        }),
        new("menuProtection", new MenuParameter[] {
            new("COOLANT_SHUTDOWN_TEMP"), new("DISPLAY_TEMP_UNIT"),
            new("menuTransducer1", new MenuParameter[] {
                new("TRANS_1_4MA"), new("TRANS_1_20MA"), new("TRANS_1_SETUP_UNIT"), new("TRANS_1_DISPLAY_UNIT"), new("TRANS_1_SHUTDOWN") }),
            new("EVENT_LOW_OIL"), new("EVENT_HIGH_TEMP"),
        }),
        new("menuSystem", new MenuParameter[] {
            new("SITE_NAME"), new("AUTO_START_MODE"), new("BACKLIGHT_ON"), new("USER_PIN"), new("ADMIN_PIN"), new("DPF_REGEN_TIME"),
            new("ALARM_OUTPUTS"),
        }.Concat(version >= new FirmwareVersion("1.1-rc.1", false) ? new MenuParameter[] { new("IDLE_TIMEOUT") } : Array.Empty<MenuParameter>())),
    };

    /// <summary>
    /// Pairs each resource key with its English text, and the keys must be unique (see ToDictionary
    /// above). Keys such as menuEngine, engTier4, unitDegC_abbr and lampBlink give the captions
    /// named in the tables above. Keys ending in _comment or Comment carry longer descriptions.
    /// </summary>
    private static readonly (string Key, string Text)[] Texts = {
        ("cp500", "CP500"), ("cp500Comment", "CP500 engine controller"),
        ("pririLio200", "PririLio 200"), ("pririLio200Comment", "PririLio 200 engine controller"),
        ("menuEngine", "Engine"), ("menuProtection", "Protection"), ("menuTransducer1", "Transducer 1"), ("menuSystem", "System"),
        ("engGeneric", "Generic engine"), ("engTier4", "Tier 4 engine"),
        ("CONFIG_ACTIVE", "Configuration active"), ("AUTO_START_STATE_MACHINE", "Auto start state"), ("fREQUESTED_RPM", "Requested speed"),
        ("db_0096_FUEL_LEVEL_PERCENT_X100", "Fuel level"), ("db_0098_ENGINE_OIL_LEVEL", "Oil level"),
        ("db_0100_ENGINE_OIL_PRESSURE", "Oil pressure"), ("db_0109_COOLANT_PRESSURE", "Coolant pressure"),
        ("db_0110_ENGINE_COOLANT_TEMP", "Coolant temperature"), ("db_0111_COOLANT_LEVEL", "Coolant level"),
        ("db_0173_EXHAUST_GAS_TEMP", "Exhaust gas temperature"), ("db_0175_ENG_OIL_TEMP_1", "Oil temperature"),
        ("db_0190_ENGINE_RPM", "Engine speed"), ("db_0247_TOTAL_ENGINE_HOURS", "Engine hours"),
        ("db_3719_SOOT_PERCENT", "Soot level"), ("db_3720_ASH_PERCENT", "Ash level"), ("SCR_FUILD_LEVELx10", "SCR fluid level"),
        ("db_AT1T1I_SCR_TANK_TEMP_SPN65110", "SCR tank temperature"), ("db_DPFC1_LAMP_COMMAND_SPN3697", "DPF lamp"),
        ("EXHAUST_HIGH_TEMP_LAMP_SPN_3698", "Exhaust high temperature lamp"), ("REGEN_ACTIVE_SPN_3700", "Regeneration active"),
        ("db_DPFC1_FILTER_STATUS_SPN3701", "DPF filter status"), ("db_DPFC1_INHIBIT_STATUS_SPN3702", "Regeneration inhibited"),
        ("db_DPFC1_INHIBIT_DUE_TO_SWITCH_SPN3703", "Inhibited by switch"), ("FORCED_REGEN_ACTIVE_SPN_4175", "Forced regeneration active"),
        ("SWITCH_FLOAT1", "Float switch 1"), ("SWITCH_FLOAT2", "Float switch 2"), ("TRANS_1_PERCENT_x10", "Transducer 1 input"),
        ("ENGINE_TYPE", "Engine"), ("ENGINE_TYPE_comment", "Engine the controller runs; sets speed limits."),
        ("NV_RPM_MIN", "Minimum speed"), ("NV_RPM_MIN_comment", "Lowest speed the throttle may request."),
        ("NV_RPM_IDLE", "Idle speed"), ("NV_RPM_IDLE_comment", "Between minimum and run speed."),
        ("NV_RPM_RUN", "Run speed"), ("NV_RPM_RUN_comment", "Between idle and maximum speed."),
        ("NV_RPM_MAX", "Maximum speed"), ("NV_RPM_MAX_comment", "Highest speed the throttle may request."),
        ("THROTTLE_TSC1_RPM", "TSC1 speed"), ("tsc1Off", "TSC1 off"),
        ("DISPLAY_TEMP_UNIT", "Temperature unit"), ("COOLANT_SHUTDOWN_TEMP", "Coolant shutdown temperature"),
        ("AUTO_START_MODE", "Auto start mode"), ("BACKLIGHT_ON", "Backlight"), ("SITE_NAME", "Site name"),
        ("USER_PIN", "User PIN"), ("ADMIN_PIN", "Administrator PIN"), ("ADMIN_PIN_comment", "Must differ from the user PIN."),
        ("TRANS_1_4MA", "Transducer 1 at 4 mA"), ("TRANS_1_20MA", "Transducer 1 at 20 mA"),
        ("TRANS_1_SETUP_UNIT", "Transducer 1 unit"), ("TRANS_1_DISPLAY_UNIT", "Transducer 1 display unit"),
        ("TRANS_1_SHUTDOWN", "Transducer 1 shutdown level"), ("DPF_REGEN_TIME", "Regeneration time of day"),
        ("ALARM_OUTPUTS", "Alarm outputs"), ("SPEED_SOURCE_TEETH", "Flywheel teeth"), ("IDLE_TIMEOUT", "Idle timeout"),
        ("START_ATTEMPTS", "Start attempts"), ("LEGACY_HORN_MODE", "Horn on alarm"),
        ("EVENT_LOW_OIL", "Low oil pressure"), ("EVENT_LOW_OIL_comment", "Raised while the condition holds."),
        ("EVENT_HIGH_TEMP", "High coolant temperature"), ("highTempLimit", "Coolant temperature limit"),
        ("en", "Enabled"), ("cond", "Condition"), ("act", "Actions"), ("delay", "Delay"),
        ("sectionOnSet", "When raised"), ("sectionOnClear", "When cleared"),
        ("ACTION_DB_WRITE", "Write value"), ("ACTION_DB_WRITE_REF", "Copy value"), ("ACTION_UI_BANNER", "Show banner"),
        ("ACTION_FAULT", "Raise fault"), ("ACTION_SYSTEM", "System response"),
        ("act_id", "Target"), ("act_val", "Value"), ("act_ttl", "Time to live"), ("act_prio", "Priority"), ("act_msgType", "Message type"),
        ("act_spn", "SPN"), ("act_fmi", "FMI"), ("act_led", "LED"),
        ("off", "Off"), ("on", "On"), ("modeOff", "Off"), ("modeManual", "Manual"), ("modeAuto", "Automatic"),
        ("stateStopped", "Stopped"), ("stateStarting", "Starting"), ("stateRunning", "Running"), ("stateCooldown", "Cooling down"),
        ("lampOff", "Off"), ("lampOn", "On"), ("lampBlink", "Blinking"),
        ("regenInactive", "Not active"), ("regenActive", "Active"), ("regenImminent", "Needed, starting soon"),
        ("filterClean", "Regeneration not needed"), ("filterLow", "Regeneration needed, lowest level"),
        ("filterModerate", "Regeneration needed, moderate level"), ("filterHigh", "Regeneration needed, highest level"),
        ("forcedInactive", "Not active"), ("forcedBySwitch", "Forced by switch"), ("forcedByTool", "Forced by service tool"), ("output1", "Output 1"), ("output2", "Output 2"),
        ("output3", "Output 3"), ("teeth110", "110"), ("teeth118", "118"), ("teeth142", "142"),
        ("prioLow", "Low"), ("prioNormal", "Normal"), ("prioHigh", "High"), ("msgInfo", "Information"), ("msgWarning", "Warning"),
        ("msgError", "Error"), ("ledOff", "Off"), ("ledOn", "On"), ("ledBlink", "Blinking"),
        ("sysNone", "None"), ("sysShutdown", "Shut down"), ("sysCooldown", "Cool down and stop"),
        ("unitDegC", "Degrees Celsius"), ("unitDegC_abbr", "°C"), ("unitDegF", "Degrees Fahrenheit"), ("unitDegF_abbr", "°F"),
        ("unitKpa", "Kilopascal"), ("unitKpa_abbr", "kPa"), ("unitPsi", "Pounds per square inch"), ("unitPsi_abbr", "psi"),
        ("unitBar", "Bar"), ("unitBar_abbr", "bar"), ("unitRpm", "Revolutions per minute"), ("unitRpm_abbr", "rpm"),
        ("unitPercent", "Percent"), ("unitPercent_abbr", "%"), ("unitHours", "Hours"), ("unitHours_abbr", "h"),
        ("unitSeconds", "Seconds"), ("unitSeconds_abbr", "s"),
    };
}
