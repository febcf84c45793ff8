// Stand-in for ReactiveUI.Validation (package not served): the validatable view model contract,
// validation states and their text.

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI.Validation.Collections;
using ReactiveUI.Validation.Contexts;

namespace ReactiveUI.Validation.Abstractions
{
    /// <summary>A view model that holds a <see cref="ValidationContext"/>.</summary>
    public interface IValidatableViewModel
    {
        ValidationContext ValidationContext { get; }
    }
}

namespace ReactiveUI.Validation.States
{
    /// <summary>The result of one validation rule.</summary>
    public interface IValidationState
    {
        bool IsValid { get; }

        IValidationText Text { get; }
    }

    public sealed class ValidationState : IValidationState
    {
        public ValidationState(bool isValid, string message)
        {
            IsValid = isValid;
            Text = isValid || string.IsNullOrEmpty(message) ? ValidationText.None : new ValidationText(message);
        }

        public bool IsValid { get; }

        public IValidationText Text { get; }
    }
}

namespace ReactiveUI.Validation.Collections
{
    /// <summary>The messages of a validation state.</summary>
    public interface IValidationText : IEnumerable<string>
    {
        int Count { get; }

        string ToSingleLine(string? separator = ",");
    }

    public sealed class ValidationText : IValidationText
    {
        public static readonly ValidationText None = new();

        private readonly string[] _texts;

        public ValidationText(params string[] texts) => _texts = texts;

        public int Count => _texts.Length;

        public string ToSingleLine(string? separator = ",") => string.Join(separator, _texts);

        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)_texts).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ReactiveUI.Validation.Formatters
{
    using ReactiveUI.Validation.Collections;

    /// <summary>Formats the messages of a validation state on one line.</summary>
    public class SingleLineFormatter
    {
        public static SingleLineFormatter Default { get; } = new();

        private readonly string _separator;

        public SingleLineFormatter(string separator = " ") => _separator = separator;

        public string Format(IValidationText? validationText) =>
            validationText is null ? string.Empty : validationText.ToSingleLine(_separator);
    }
}
