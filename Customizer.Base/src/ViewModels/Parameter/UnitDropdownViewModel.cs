/*
 * Shows one parameter as a dropdown of units from the unit group named by its display type, and
 * writes the chosen unit's id back as the parameter's raw value. OnRefresh rebuilds the item names
 * and the matching id array from the host product's current version. It then sends the index of
 * the current raw value through SetViewValue. A user change to ViewInputValue maps the index to an
 * id, validates it, stores the scaled value and asks the host to verify and refresh. The
 * isRefreshing and valueUpdating flags keep either path from running while the other is in
 * progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Customizer.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter;

/// <summary>String dropdown with related compatible values</summary>
public sealed class UnitDropdownViewModel : ParameterViewModelBase
{
    /// <summary>
    /// Emits -1 when the current raw value matches no listed unit.
    /// </summary>
    private readonly Subject<int?> _setViewValueSubject;
    /// <summary>
    /// Parallel to Items: dropdown entry i stands for unit id _values[i].
    /// </summary>
    private int[] _values;
    private bool isRefreshing;
    private bool valueUpdating;
    /// <summary>
    /// Stays false until the subscription exists, so the value WhenAnyValue emits on subscribing is
    /// not treated as a user choice.
    /// </summary>
    private bool initialized;

    /// <summary>Interaction for host to know which value to render</summary>
    public IObservable<int?> SetViewValue => _setViewValueSubject;

    /// <summary>Selected index</summary>
    [Reactive] public int ViewInputValue { get; set; }

    /// <summary>UI</summary>
    [Reactive] public string? Header { get; private set; }

    /// <summary>UI</summary>
    [Reactive] public string? Comment { get; private set; }

    /// <summary>UI</summary>
    [Reactive] public ObservableCollection<string> Items { get; private set; }

    /// <summary>UI</summary>
    [Reactive] public bool IsEnabled { get; private set; }

    /// <inheritdoc />
    public UnitDropdownViewModel(IProductHost host, string key)
        : base(host, key)
    {
        this._setViewValueSubject = new Subject<int?>();

        this.Items = new ObservableCollection<string>();
        this._values = Array.Empty<int>();

        this.WhenActivated(d =>
        {
            this.initialized = false;

            this.WhenAnyValue(x => x.ViewInputValue)
                .Subscribe(x =>
                {
                    if (this.isRefreshing || this.valueUpdating || !this.initialized)
                    {
                        return;
                    }

                    // Ignores indexes outside the current items, such as -1 for no selection.
                    if (x < 0 || x >= this._values.Length)
                    {
                        return;
                    }

                    this.valueUpdating = true;

                    // Convert.ToUInt32 throws OverflowException for a negative unit id.
                    uint newValue = Convert.ToUInt32(this._values[x]);

                    var parameter = this.Host.GetParameter(this.Key);
                    // If validation fails, the parameter keeps its value, but VerifyAndRefresh
                    // still runs below.
                    if (parameter.ValidateRaw(this.Host.CurrentData, newValue, out double scaledValue))
                    {
                        parameter.ValueScaled = scaledValue;
                    }

                    // Cleared before VerifyAndRefresh, so that if it leads back to OnRefresh, the
                    // guard there does not skip it.
                    this.valueUpdating = false;
                    this.Host.VerifyAndRefresh(parameter);
                }).DisposeWith(d);

            this.initialized = true;
        });
    }

    public override void OnRefresh()
    {
        if (this.isRefreshing || this.valueUpdating)
        {
            return;
        }

        this.isRefreshing = true;

        var parameter = this.Host.GetParameter(this.Key);
        // The cast throws InvalidCastException if the parameter has another display type.
        var actualDisplayType = (Generated.DisplayTypeUnitDropdown)parameter.DisplayType;

        this.Header = this.Host.GetResource(parameter.NameKey);
        var comment = this.Host.GetResource(parameter.CommentKey ?? string.Empty);
        this.Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
        this.IsEnabled = parameter is { IsReadOnly: false, IsEnabled: true };

        var ltNames = new System.Collections.Generic.List<string>();
        var ltValues = new System.Collections.Generic.List<int>();

        // Units with null Groups are left out, because the null comparison is not true.
        foreach (var unit in Generated.VersionDataExtensions.Units(this.Host.Product.Versions[this.Host.Product.CurrentVersion])
                     .Where(x => x.Groups?.Contains(actualDisplayType.UnitGroup) == true))
        {
            ltNames.Add(this.Host.GetResource(unit.NameKey));
            ltValues.Add(unit.Id);
        }

        this.Items = new ObservableCollection<string>(ltNames);
        this._values = ltValues.ToArray();

        // For example, a raw value of 3 selects the entry whose unit id is 3, at whatever index it
        // was placed.
        uint currentValue = (uint)parameter.ValueRaw;
        int indx = Array.IndexOf(this._values, (int)currentValue);
        this._setViewValueSubject.OnNext(indx);

        this.isRefreshing = false;
    }
}
