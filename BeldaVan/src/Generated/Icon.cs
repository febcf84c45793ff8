/*
 * JSON model pairing a required integer id with an icon file; Id starts at -1.
 */
using System.Text.Json.Serialization;

namespace Generated;

public class Icon
{
    [JsonRequired]
    public int Id { get; set; }
    [JsonRequired]
    public string File { get; set; }

    [JsonConstructor]
    public Icon()
    {
        Id = -1;
        File = string.Empty;
    }
}
