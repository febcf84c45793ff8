/*
 * Validator contract: Invoke checks version data for the invoking parameter key.
 */
namespace Generated;

public interface IValidator
{
    ValidatorType Type { get; }
    string[]? Notify { get; }
    bool NotifyOnly { get; }
    bool Invoke(VersionData versionData, string invokerId);
}
