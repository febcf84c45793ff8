using System;
using Generated;

namespace Customizer.Interfaces;

/// <summary>
/// The page that owns a product: the parameter view models read and write the product through it.
/// </summary>
public interface IProductHost
{
    Product Product { get; }

    VersionData CurrentData { get; }

    Language Language { get; }

    /// <summary>
    /// Emits when the parameter view models should reload their values.
    /// </summary>
    IObservable<System.Reactive.Unit> RefreshRequested { get; }

    Parameter GetParameter(string key);

    Event GetEvent(string key);

    Parameter GetEventProperty(string eventKey, string propertyKey);

    string GetResource(string key);

    Unit GetUnit(int id);

    string TryGetDisplayUnitString(Parameter parameter);

    void CalcDisplayIncrementAndPrecision(Parameter parameter, out double increment, out int precision);

    double? ConvertForDisplay(Parameter parameter, double value);

    double? ConvertToDefaultUnit(Parameter parameter, double value);

    bool ConvertCustom(Unit from, Unit to, double value, out double result);

    void RequestRefresh();

    void VerifyAndRefresh(Parameter parameter);
}
