// Stand-in for ReactiveUI.Validation.Contexts.ValidationContext (package ReactiveUI.Validation,
// not served): holds the validation rules of a view model and their current states.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI.Validation.Components;

namespace ReactiveUI.Validation.Contexts;

public class ValidationContext : IDisposable
{
    private readonly BehaviorSubject<IReadOnlyList<IPropertyValidationComponent>> _validations = new([]);

    /// <summary>The rules added so far.</summary>
    public IReadOnlyList<IPropertyValidationComponent> Validations => _validations.Value;

    /// <summary>The rules, now and after each one added.</summary>
    internal IObservable<IReadOnlyList<IPropertyValidationComponent>> ValidationsChanged => _validations.AsObservable();

    /// <summary>Current and future states of all rules: true while every rule passes.</summary>
    public IObservable<bool> Valid =>
        _validations.Select(list => list.Count == 0
                                ? Observable.Return(true)
                                : list.Select(v => v.ValidationStatusChange).CombineLatest(states => states.All(s => s.IsValid)))
                    .Switch()
                    .DistinctUntilChanged();

    public void Add(IPropertyValidationComponent validation) => _validations.OnNext([.. _validations.Value, validation]);

    public void Dispose()
    {
        foreach (var validation in _validations.Value)
            (validation as IDisposable)?.Dispose();
        _validations.OnCompleted();
    }
}
