// Stand-in for ReactiveUI.Validation.Extensions (package ReactiveUI.Validation, not served):
// ValidationRule forms that Customizer calls, and ObserveFor on a ValidationContext.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Components;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.States;

namespace ReactiveUI.Validation.Extensions;

public static class ValidatableViewModelExtensions
{
    /// <summary>A rule on a property with a fixed message.</summary>
    public static ValidationHelper ValidationRule<TViewModel, TProperty>(
        this TViewModel viewModel,
        Expression<Func<TViewModel, TProperty>> property,
        Func<TProperty, bool> isPropertyValid,
        string message)
        where TViewModel : IReactiveObject, IValidatableViewModel =>
        viewModel.ValidationRule(property, isPropertyValid, _ => message);

    /// <summary>A rule on a property with a message made from its value.</summary>
    public static ValidationHelper ValidationRule<TViewModel, TProperty>(
        this TViewModel viewModel,
        Expression<Func<TViewModel, TProperty>> property,
        Func<TProperty, bool> isPropertyValid,
        Func<TProperty, string> message)
        where TViewModel : IReactiveObject, IValidatableViewModel =>
        viewModel.ValidationRule(property, viewModel.WhenAnyValue(property), isPropertyValid, message);

    /// <summary>A rule shown on a property, computed from any observable.</summary>
    public static ValidationHelper ValidationRule<TViewModel, TViewModelProperty, TValue>(
        this TViewModel viewModel,
        Expression<Func<TViewModel, TViewModelProperty>> property,
        IObservable<TValue> observable,
        Func<TValue, bool> isValidFunc,
        Func<TValue, string> messageFunc)
        where TViewModel : IReactiveObject, IValidatableViewModel
    {
        var validation = new ObservableValidation<TValue>(PropertyName(property), observable, isValidFunc, messageFunc);
        viewModel.ValidationContext.Add(validation);
        // Disposing the returned helper stops the rule's subscription and completes its state, but
        // the rule stays in the context with its last state, whereas the library's helper also
        // removes it from the context.
        return new ValidationHelper(validation, validation);
    }

    internal static string PropertyName<TViewModel, TProperty>(Expression<Func<TViewModel, TProperty>> property)
    {
        Expression body = property.Body;
        while (body is UnaryExpression unary)
            body = unary.Operand;
        return body is MemberExpression member
            ? member.Member.Name
            : throw new ArgumentException("The expression must name a property of the view model.", nameof(property));
    }
}

public static class ValidationContextExtensions
{
    /// <summary>
    /// The states of the rules on one property, each time one of them changes.
    /// </summary>
    public static IObservable<IList<IValidationState>> ObserveFor<TViewModel, TProperty>(
        this ValidationContext context,
        Expression<Func<TViewModel, TProperty>> property,
        bool strict = true)
    {
        var name = ValidatableViewModelExtensions.PropertyName(property);
        return context.ValidationsChanged
                      .Select(all => all.Where(v => v.ContainsPropertyName(name, strict)).ToList() is { Count: > 0 } validations
                                         ? validations.Select(v => v.ValidationStatusChange).CombineLatest()
                                         : Observable.Return<IList<IValidationState>>([]))
                      .Switch();
    }
}
