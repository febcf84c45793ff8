/*
 * Looks up per-version tables of icons, menus, engines, languages, resources, unit groups, units,
 * unit conversions and value maps for a VersionData. Each accessor builds a key from the platform,
 * product id and version texts and reads its own static dictionary. On a miss, the accessor
 * returns a new empty collection. The initialisers here add no entries.
 */
namespace Generated;

public static partial class VersionDataExtensions {
    /// <summary>
    /// Keys must follow the format built in the accessors: platform, product id and version texts
    /// joined with no separator.
    /// </summary>
    private static readonly Dictionary<string, Icon[]> _icons  = new(){
        
    };

    private static readonly Dictionary<string, List<MenuParameter>> _menus  = new(){
        
    };

    private static readonly Dictionary<string, List<Engine>> _engines  = new(){
        
    };

    private static readonly Dictionary<string, List<Language>> _languages  = new(){
        
    };

    private static readonly Dictionary<string, Dictionary<string, string[]>> _resources  = new(){
        
    };

    private static readonly Dictionary<string, UnitGroup[]> _unitGroups  = new(){
        
    };

    private static readonly Dictionary<string, Unit[]> _units  = new(){
        
    };

    private static readonly Dictionary<string, UnitConversion[]> _unitConversions  = new(){
        
    };

    /// <summary>
    /// For each key, this holds an outer map of names to inner name-to-value maps, with the values
    /// typed as object.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> _valueMaps  = new(){
        
    };

    public static Icon[] Icons(this VersionData data) {
        // If the three parts render as TgMini, Cp500 and 1.2, the key is TgMiniCp5001.2.
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        // A miss returns a new empty array on each call, while a hit returns the stored instance.
        // Changes to a found result therefore persist in the shared static table, but changes to a
        // fallback are lost.
        if (!_icons.TryGetValue(key, out var rVal))
            return new Icon[0];

        return rVal;
    }

    public static List<MenuParameter> Menus(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        // This uses the same lookup as Icons. A list found here is shared, so adding to it changes
        // what later callers with the same key receive.
        if (!_menus.TryGetValue(key, out var rVal))
            return new List<MenuParameter>();

        return rVal;
    }

    public static List<Engine> Engines(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_engines.TryGetValue(key, out var rVal))
            return new List<Engine>();

        return rVal;
    }

    public static List<Language> Languages(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_languages.TryGetValue(key, out var rVal))
            return new List<Language>();

        return rVal;
    }

    public static Dictionary<string, string[]> Resources(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_resources.TryGetValue(key, out var rVal))
            return new Dictionary<string, string[]>();

        return rVal;
    }

    public static UnitGroup[] UnitGroups(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_unitGroups.TryGetValue(key, out var rVal))
            return new UnitGroup[0];

        return rVal;
    }

    public static Unit[] Units(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_units.TryGetValue(key, out var rVal))
            return new Unit[0];

        return rVal;
    }

    public static UnitConversion[] UnitConversions(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_unitConversions.TryGetValue(key, out var rVal))
            return new UnitConversion[0];

        return rVal;
    }

    /// <summary>
    /// On a hit, the stored nested maps are returned directly; only a miss yields a new, unshared
    /// empty map.
    /// </summary>
    public static Dictionary<string, Dictionary<string, object>> ValueMap(this VersionData data) {
        var key = $"{data.Platform}{data.ProductId}{data.Version}";
        if (!_valueMaps.TryGetValue(key, out var rVal))
            return new Dictionary<string, Dictionary<string, object>>();

        return rVal;
    }
}
