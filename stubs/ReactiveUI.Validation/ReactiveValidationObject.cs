// Stand-in for ReactiveUI.Validation.Helpers.ReactiveValidationObject (package ReactiveUI.Validation,
// not served): a ReactiveObject that holds a ValidationContext.

using System;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;

namespace ReactiveUI.Validation.Helpers;

/// <summary>
/// Unlike the library's class, this stub does not implement INotifyDataErrorInfo.
/// </summary>
public abstract class ReactiveValidationObject : ReactiveObject, IValidatableViewModel, IDisposable
{
    protected ReactiveValidationObject()
    {
    }

    public ValidationContext ValidationContext { get; } = new();

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            ValidationContext.Dispose();
    }
}
