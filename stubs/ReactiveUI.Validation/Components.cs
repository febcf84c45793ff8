// Stand-in for the validation components of ReactiveUI.Validation (package not served): one rule
// over one view model property, fed by an observable of values.

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI.Validation.States;

namespace ReactiveUI.Validation.Components
{
    /// <summary>A validation rule tied to one property of a view model.</summary>
    public interface IPropertyValidationComponent
    {
        string PropertyName { get; }

        bool IsValid { get; }

        IObservable<IValidationState> ValidationStatusChange { get; }

        bool ContainsPropertyName(string propertyName, bool exclusively = false);
    }

    /// <summary>Validates the values an observable gives and keeps the last state.</summary>
    public sealed class ObservableValidation<TValue> : IPropertyValidationComponent, IDisposable
    {
        private readonly BehaviorSubject<IValidationState> _state = new(new ValidationState(true, string.Empty));
        private readonly IDisposable _subscription;

        public ObservableValidation(string propertyName, IObservable<TValue> values, Func<TValue, bool> isValid, Func<TValue, string> message)
        {
            PropertyName = propertyName;
            _subscription = values.Subscribe(value =>
            {
                var valid = isValid(value);
                _state.OnNext(new ValidationState(valid, valid ? string.Empty : message(value)));
            });
        }

        public string PropertyName { get; }

        public bool IsValid => _state.Value.IsValid;

        public IObservable<IValidationState> ValidationStatusChange => _state.AsObservable();

        public bool ContainsPropertyName(string propertyName, bool exclusively = false) => PropertyName == propertyName;

        public void Dispose()
        {
            _subscription.Dispose();
            _state.OnCompleted();
        }
    }
}

namespace ReactiveUI.Validation.Helpers
{
    using ReactiveUI.Validation.Components;

    /// <summary>Handle of one added rule: its state, and disposing removes its subscription.</summary>
    public class ValidationHelper : IDisposable
    {
        private readonly IPropertyValidationComponent _validation;
        private readonly IDisposable _cleanup;

        public ValidationHelper(IPropertyValidationComponent validation, IDisposable? cleanup = null)
        {
            _validation = validation;
            _cleanup = cleanup ?? Disposable.Empty;
        }

        public bool IsValid => _validation.IsValid;

        public IObservable<bool> ValidationChanged => _validation.ValidationStatusChange.Select(s => s.IsValid);

        public void Dispose() => _cleanup.Dispose();
    }
}
