/*
 * Describes a product by platform, id, firmware versions and the resource keys of its name and
 * comment. ProductLookup only stores these values; Product implements the same contract over its
 * loaded version data.
 */
namespace Generated;

public interface IProduct
{
    ProductId Id { get; }
    Platform Platform { get; }
    FirmwareVersion[] AvailableVersions { get; }
    string NameKey { get; }
    string CommentKey { get; }
}

public class ProductLookup : IProduct
{
    public ProductId Id { get; }
    public Platform Platform { get; }
    public FirmwareVersion[] AvailableVersions { get; }
    public string NameKey { get; }
    public string CommentKey { get; }

    public ProductLookup(Platform platform, ProductId id, FirmwareVersion[] availableVersions, string nameKey, string commentKey)
    {
        Platform = platform;
        Id = id;
        AvailableVersions = availableVersions;
        NameKey = nameKey;
        CommentKey = commentKey;
    }
}
