/*
 * Turns the validation states of one view-model property into an observable stream of non-empty,
 * single-line error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Customizer.ViewModels.Account;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;

namespace Customizer.Views.Account;

public partial class LoginView : ViewBase<LoginViewModel>
{
    /// <summary>
    /// Each emission is a lazily evaluated sequence built from the current states.
    /// </summary>
    private IObservable<IEnumerable<string>> WhenValidation<T>(T model, System.Linq.Expressions.Expression<Func<T, string>> propertySelector) where T : ReactiveUI.Validation.Helpers.ReactiveValidationObject
    {
        // Each state's text is flattened to one line, and empty results are dropped, so a state
        // without a message adds nothing and the emitted sequence may be empty.
        return model.ValidationContext
            .ObserveFor(propertySelector, true)
            .Select(states => states
            .Select(state => ReactiveUI.Validation.Formatters.SingleLineFormatter.Default.Format(state.Text))
            .Where(msg => !string.IsNullOrEmpty(msg)));
    }
}
