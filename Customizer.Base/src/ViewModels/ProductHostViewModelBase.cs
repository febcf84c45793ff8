using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Customizer.Interfaces;
using Generated;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels;

/// <summary>
/// A page that edits one <see cref="Generated.Product"/> and hands it to the parameter view models.
/// </summary>
public class ProductHostViewModelBase : RoutingViewModelBase, IProductHost
{
    private readonly Subject<System.Reactive.Unit> _refreshRequested = new();

    public ProductHostViewModelBase(string name, Product product, string routerContract,
        IScheduler? mainThreadScheduler = null, IScheduler? taskPoolScheduler = null)
        : base(name, routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        Product = product;
        TargetVersion = product.CurrentVersion;
    }

    public Product Product { get; }

    public VersionData CurrentData => Product.Versions[Product.CurrentVersion];

    /// <summary>
    /// The firmware version the user chose to move the configuration to.
    /// </summary>
    [Reactive] public FirmwareVersion TargetVersion { get; set; }

    public Language Language { get; } = Language.eng_US;

    public IObservable<System.Reactive.Unit> RefreshRequested => _refreshRequested;

    public global::Generated.Parameter GetParameter(string key) => Product.GetParameter(key);

    public Event GetEvent(string key) => CurrentData.Events.First(x => x.Key == key);

    public global::Generated.Parameter GetEventProperty(string eventKey, string propertyKey) =>
        GetEvent(eventKey).Properties!.First(x => x.Key == propertyKey);

    public string GetResource(string key) => Product.GetResource(Language, key);

    public Unit GetUnit(int id) => CurrentData.Units().First(x => x.Id == id);

    /// <summary>
    /// The unit a parameter is shown in: its display unit (a unit key, as Product converts with), else its own unit.
    /// </summary>
    public Unit? GetDisplayUnit(global::Generated.Parameter parameter)
    {
        var key = parameter.DisplayUnitKey ?? parameter.UnitKey;
        if (key is not null && Product.TryGetUnitByKey(key, out Unit? unit))
        {
            return unit;
        }

        return null;
    }

    public string TryGetDisplayUnitString(global::Generated.Parameter parameter)
    {
        var unit = GetDisplayUnit(parameter);
        return unit?.AbbreviationKey is null ? string.Empty : GetResource(unit.AbbreviationKey);
    }

    public void CalcDisplayIncrementAndPrecision(global::Generated.Parameter parameter, out double increment, out int precision) =>
        Product.CalcDisplayIncrementAndPrecision(parameter, out increment, out precision);

    public double? ConvertForDisplay(global::Generated.Parameter parameter, double value) => Product.ConvertForDisplay(parameter, value);

    public double? ConvertToDefaultUnit(global::Generated.Parameter parameter, double value) => Product.ConvertToDefaultUnit(parameter, value);

    /// <summary>
    /// Converts a value from one unit to another with the product's unit conversions.
    /// </summary>
    public bool ConvertCustom(Unit from, Unit to, double value, out double result)
    {
        result = value;
        if (from.Key == to.Key)
        {
            return true;
        }

        var conversion = CurrentData.UnitConversions()
            .FirstOrDefault(x => (x.From == from.Key && x.To == to.Key) || (x.From == to.Key && x.To == from.Key));
        if (conversion is null)
        {
            return false;
        }

        result = conversion.Convert(from.Key, value);
        return true;
    }

    /// <summary>
    /// Asks every parameter view model of this product to reload its value.
    /// </summary>
    public void RequestRefresh() => _refreshRequested.OnNext(System.Reactive.Unit.Default);

    /// <summary>
    /// Runs the parameter's validators and those of the parameters they notify, then refreshes the parameter view models.
    /// </summary>
    public void VerifyAndRefresh(global::Generated.Parameter parameter)
    {
        Product.Verify(parameter);
        RequestRefresh();
    }
}
