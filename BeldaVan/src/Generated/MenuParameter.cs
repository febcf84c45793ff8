/*
 * Builds a menu tree for JSON. Each node is a submenu holding child nodes, an action with an id,
 * or a parameter, and every kind carries an optional valid list and an access level.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class MenuParameter
{
    public string? Name { get; set; }
    public string? Type { get; set; }
    public string? ActionId { get; set; }
    public string[]? Valid { get; set; }
    public MenuParameter[]? Menu { get; set; }

    [DefaultValue(0)] public int AccessLevel { get; init; }

    [JsonConstructor]
    public MenuParameter()
    {
        Name = null;
        Type = null;
        ActionId = null;
        Valid = null;
        Menu = null;
        AccessLevel = 0;
    }

    /// <summary>
    /// Submenu node: Type and ActionId stay null, and the children are copied to an array.
    /// </summary>
    public MenuParameter(string menuName, IEnumerable<MenuParameter> menu, string[]? valid = null, int accessLevel = 0)
    {
        Name = menuName;
        Type = null;
        ActionId = null;
        Valid = valid;
        Menu = menu?.ToArray();
        AccessLevel = accessLevel;
    }

    /// <summary>
    /// Two string arguments select this action overload; a single string selects the parameter
    /// overload below.
    /// </summary>
    public MenuParameter(string actionName, string actionId, string[]? valid = null, int accessLevel = 0)
    {
        Name = actionName;
        Type = "action";
        ActionId = actionId;
        Valid = valid;
        Menu = null;
        AccessLevel = accessLevel;
    }

    public MenuParameter(string parameterName, string[]? valid = null, int accessLevel = 0)
    {
        Name = parameterName;
        Type = "parameter";
        ActionId = null;
        Valid = valid;
        Menu = null;
        AccessLevel = accessLevel;
    }
}
