/*
 * Edits one action that writes a value into a product parameter: the constructor reads the stored
 * JSON fields id, val, ttl and prio, and GenerateResult writes the same fields back, with val in
 * raw form. Only parameter addresses are offered; the constructor selects the stored one, or the
 * first if it is not found. It then calls UpdateForAddress, which finds the parameter and lets
 * SetupDisplayType set the view type, unit, range, increment and default. Values are set through
 * ValidateAndSetViewValue, which rounds them in the parameter's own unit, converts them back for
 * display and publishes them through SetViewValue. The first emission of the DatabaseIndex watcher
 * is skipped so the stored value survives, and later index changes reset Value to the new
 * parameter's default.
 */
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BeldaVan.Models;
using System.IO;
using System.Reactive.Subjects;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.Contexts;
using ReactiveUI;
using static Generated.VersionDataExtensions;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;

namespace Customizer.ViewModels.Control.ActionItem
{
    public sealed class DatabaseWriteViewModel : ViewModelBase, Interfaces.IActionItemViewModel
    {
        /// <summary>
        /// Receives each value that ValidateAndSetViewValue accepts, after rounding and conversion,
        /// so a subscriber can show the snapped value rather than what was typed.
        /// </summary>
        private readonly Subject<decimal?> SetViewValueSubject = new();
        public IObservable<decimal?> SetViewValue => SetViewValueSubject;

        /// <summary>
        /// Raw priority numbers in the same order as PriorityCollection; PriorityIndex selects from
        /// both, and GenerateResult writes the number at that index.
        /// </summary>
        private int[] _priorityValues;
        /// <summary>
        /// Default of the current parameter in display units, replaced by each UpdateForAddress;
        /// ValidateAndSetViewValue falls back to it when given null.
        /// </summary>
        private decimal? _defaultValue;
        private ActionEditItemViewModel _parent;
        private bool _isValueUpdating;
        /// <summary>
        /// Written as the "type" field of the JSON built by GenerateResult.
        /// </summary>
        private int _actionTypeKey;
        /// <summary>
        /// Scaled values of the transducer parameter at its Min and Max. They may come in either
        /// order, so every clamp takes Math.Min and Math.Max of the pair.
        /// </summary>
        private double _transScaledMin;
        private double _transScaledMax;
        /// <summary>
        /// _transScaledMax minus _transScaledMin, negative when Max scales below Min; both
        /// Transducer conversions divide or multiply by it.
        /// </summary>
        private double _transPercentageRange;
        /// <summary>
        /// Scaled values of the setup parameters for the 4 mA and 20 mA ends, in _transSetupUnit;
        /// the 4 mA value is 0 when its key is blank.
        /// </summary>
        private double _trans4MaScaledValue;
        private double _trans20MaScaledValue;
        private string _transSetupParamKey;
        private string _transDisplayParamKey;
        /// <summary>
        /// The unit the 4 mA and 20 mA values are stored in, and the unit shown to the user;
        /// ConvertCustom maps between the two.
        /// </summary>
        private Generated.Unit _transSetupUnit;
        private Generated.Unit _transDisplayUnit;

        /// <summary>
        /// Built from the same array as DatabaseIdCollection, so each entry's id is a position
        /// usable as DatabaseIndex.
        /// </summary>
        public List<Models.AddressDataSearchModel> SearchItems { get; private set; }

        [Reactive]
        public ObservableCollection<Models.EventTemplateStringModel> PriorityCollection { get; private set; }

        [Reactive]
        public int PriorityIndex { get; set; }

        [Reactive]
        public ObservableCollection<AddressData> DatabaseIdCollection { get; private set; }

        [Reactive]
        public int DatabaseIndex { get; set; }

        [Reactive]
        public decimal? TtlValue { get; set; }

        /// <summary>
        /// Bounds of Value in display units; for the list view types they are the smallest and
        /// largest raw list value instead.
        /// </summary>
        [Reactive]
        public decimal Minimum { get; private set; }

        [Reactive]
        public decimal Maximum { get; private set; }

        [Reactive]
        public decimal Increment { get; private set; }

        [Reactive]
        public int DecimalPlaces { get; private set; }

        [Reactive]
        public string UnitString { get; private set; }

        /// <summary>
        /// Current value in display units, or in the transducer display unit; only
        /// ValidateAndSetViewValue assigns it.
        /// </summary>
        [Reactive]
        public decimal? Value { get; private set; }

        [Reactive]
        public string VariableTitle { get; private set; }
        [Reactive]
        public string VariableComment { get; private set; }
        [Reactive]
        public string CompareTitle { get; private set; }
        [Reactive]
        public string CompareComment { get; private set; }
        [Reactive]
        public string TtlTitle { get; private set; }
        [Reactive]
        public string TtlComment { get; private set; }
        [Reactive]
        public string PriorityTitle { get; private set; }
        [Reactive]
        public string PriorityComment { get; private set; }

        /// <summary>
        /// Null for plain numeric parameters; otherwise it names the list or transducer editor, and
        /// TransducerUpDown switches ValidateAndSetViewValue and GenerateResult to transducer
        /// conversion.
        /// </summary>
        [Reactive]
        public Generated.ViewType? CompareValueViewType { get; private set; }

        [Reactive]
        public ObservableCollection<Models.EventTemplateStringModel> CompareValueDropdownItems { get; private set; }

        /// <summary>
        /// Raw values parallel to CompareValueDropdownItems, so the item at an index and the value
        /// at that index belong together.
        /// </summary>
        public int[] CompareValueDropdownValues { get; private set; }

        /// <summary>
        /// Parameter currently being written; SetupDisplayType sets it before any conversion of
        /// Value uses it.
        /// </summary>
        public Generated.Parameter _valueTargetParameter { get; private set; }
        public Interfaces.IProductHost Host { get; }

        public DatabaseWriteViewModel(Interfaces.IProductHost host, ActionEditItemViewModel parent, Generated.ActionEditType actionType, System.Text.Json.JsonElement data, int actionTypeKey)
            : base(nameof(DatabaseWriteViewModel))
        {
            Host = host;
            _parent = parent;
            _actionTypeKey = actionTypeKey;

            // Only parameter addresses are kept, so the casts to ParameterAddressData in
            // UpdateForAddress and UpdateSearchModels hold for every entry here.
            var allowedData = AddressLookupUtility
                .GetAllowedData(Host.Product, Host.Product.CurrentVersion, Host.Language, actionType.Args.AllowedAddressTypes)
                .Where(x => x.Type == AddressDataType.Parameter)
                .ToArray();

            SearchItems = UpdateSearchModels(allowedData).ToList();
            DatabaseIdCollection = new ObservableCollection<AddressData>(allowedData);

            // "id" is the stored parameter address; if no allowed parameter has it, index 0 is
            // chosen and that parameter's default replaces the stored value.
            var targetId = data.GetProperty("id").GetUInt32();
            var targetAddress = DatabaseIdCollection.FirstOrDefault(x => x.Address == targetId);
            DatabaseIndex = targetAddress != null ? DatabaseIdCollection.IndexOf(targetAddress) : 0;

            // A stored action shows its value, a new one the default of its variable
            UpdateForAddress(DatabaseIdCollection[DatabaseIndex], targetAddress == null);
            if (targetAddress != null)
            {
                // "val" is stored raw, so it is scaled first, then turned into the user's unit by
                // TransducerPercentToScaledUnit for transducers or by ConvertForDisplay otherwise,
                // and finally rounded by ValidateAndSetViewValue.
                var scaled = (double)_valueTargetParameter.ToScaled(data.GetProperty("val").GetDouble());
                var display = CompareValueViewType == Generated.ViewType.TransducerUpDown
                    ? TransducerPercentToScaledUnit(scaled)
                    : (double)Host.ConvertForDisplay(_valueTargetParameter, scaled);
                ValidateAndSetViewValue(Convert.ToDecimal(display));
            }

            var priorityItems = new List<Models.EventTemplateStringModel>();
            var priorityValues = new List<int>();
            // The action type names a value map of priorities; each key is a resource key for the
            // label and each value is the raw priority number.
            foreach (var prio in Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[actionType.Args.PriorityMap])
            {
                priorityItems.Add(new Models.EventTemplateStringModel(Host.GetResource(prio.Key)));
                priorityValues.Add(Convert.ToInt32(prio.Value));
            }

            PriorityCollection = new ObservableCollection<Models.EventTemplateStringModel>(priorityItems);
            _priorityValues = priorityValues.ToArray();
            // Array.IndexOf returns -1 for a stored priority that is not in the map, and Math.Max
            // turns that into the first entry.
            PriorityIndex = Math.Max(0, Array.IndexOf(_priorityValues, data.GetProperty("prio").GetInt32()));

            // JsonElement.GetUInt16 throws if the stored ttl is not an integer from 0 to 65535.
            TtlValue = data.GetProperty("ttl").GetUInt16();

            // Each title and comment comes from the action type's per-property resources and is an
            // empty string when no resources are defined.
            VariableTitle = GetPropResource(actionType, "id", false);
            VariableComment = GetPropResource(actionType, "id", true);
            CompareTitle = GetPropResource(actionType, "val", false);
            CompareComment = GetPropResource(actionType, "val", true);
            TtlTitle = GetPropResource(actionType, "ttl", false);
            TtlComment = GetPropResource(actionType, "ttl", true);
            PriorityTitle = GetPropResource(actionType, "prio", false);
            PriorityComment = GetPropResource(actionType, "prio", true);

            // Another variable takes that variable's display type and default value
            this.WhenAnyValue(x => x.DatabaseIndex)
                .Skip(1)
                .Where(x => x >= 0 && x < DatabaseIdCollection.Count)
                .Subscribe(x => UpdateForAddress(DatabaseIdCollection[x]));
        }

        /// <summary>
        /// Picks the comment or name resource key of one JSON property; a null PropResources gives
        /// an empty string without a resource lookup.
        /// </summary>
        private string GetPropResource(Generated.ActionEditType actionType, string prop, bool comment)
        {
            var key = comment ? actionType.PropResources?[prop].CommentKey : actionType.PropResources?[prop].NameKey;
            return key == null ? string.Empty : Host.GetResource(key);
        }

        /// <summary>
        /// Sets every display property for the target and stores it as _valueTargetParameter. The
        /// out default is in display units, and for transducers it depends on the transducer fields
        /// filled in the switch, so it is computed afterwards.
        /// </summary>
        void SetupDisplayType(Generated.Parameter target, out decimal? defaultValue)
        {
            if (target == null)
            {
                throw new InvalidOperationException();
            }

            _valueTargetParameter = target;

            // A missing DisplayType, and any view type not listed, falls through to the plain
            // numeric default case.
            switch (target.DisplayType?.Type)
            {
                case Generated.ViewType.Dropdown:
                    {
                        var typedViewBase = (Generated.DisplayTypeDropdown)target.DisplayType;

                        UnitString = Host.TryGetDisplayUnitString(target);
                        Host.CalcDisplayIncrementAndPrecision(target, out var increment, out var decimalPlaces);

                        Increment = Convert.ToDecimal(increment);
                        DecimalPlaces = decimalPlaces;

                        var a = new List<Models.EventTemplateStringModel>();
                        var rawValuesList = new List<int>();

                        // Each value-map entry gives a label from its resource key and a raw
                        // value; Min and Max below throw on an empty map, as LINQ does on an empty
                        // sequence.
                        foreach (var item in Host.CurrentData.ValueMap()[typedViewBase.ValueMap])
                        {
                            a.Add(new Models.EventTemplateStringModel(Host.GetResource(item.Key)));
                            rawValuesList.Add(Convert.ToInt32(item.Value));
                        }

                        // These bounds are raw list values, not converted for display; for
                        // example, values 0, 3 and 7 give a range of 0 to 7.
                        Minimum = Convert.ToDecimal(rawValuesList.Min());
                        Maximum = Convert.ToDecimal(rawValuesList.Max());

                        CompareValueDropdownItems = new ObservableCollection<Models.EventTemplateStringModel>(a);
                        CompareValueDropdownValues = rawValuesList.ToArray();
                        CompareValueViewType = Generated.ViewType.Dropdown;
                    }
                    break;
                case Generated.ViewType.UnitDropdown:
                    {
                        var actualDisplayType = (Generated.DisplayTypeUnitDropdown)target.DisplayType;

                        UnitString = Host.TryGetDisplayUnitString(target);
                        Host.CalcDisplayIncrementAndPrecision(target, out var increment, out var decimalPlaces);

                        Increment = Convert.ToDecimal(increment);
                        DecimalPlaces = decimalPlaces;

                        var a = new List<Models.EventTemplateStringModel>();
                        var rawValuesList = new List<int>();

                        // Only units whose groups include the display type's unit group are
                        // offered, each valued by its unit id.
                        foreach (var item in Host.CurrentData.Units().Where(x => x.Groups != null && x.Groups.Contains(actualDisplayType.UnitGroup)))
                        {
                            a.Add(new Models.EventTemplateStringModel(Host.GetResource(item.NameKey)));
                            rawValuesList.Add(Convert.ToInt32(item.Id));
                        }

                        Minimum = Convert.ToDecimal(rawValuesList.Min());
                        Maximum = Convert.ToDecimal(rawValuesList.Max());

                        CompareValueDropdownItems = new ObservableCollection<Models.EventTemplateStringModel>(a);
                        CompareValueDropdownValues = rawValuesList.ToArray();
                        CompareValueViewType = Generated.ViewType.UnitDropdown;
                    }
                    break;
                case Generated.ViewType.EngineDropdown:
                    {
                        var typedViewBase = (Generated.DisplayTypeEngineDropdown)target.DisplayType;

                        UnitString = Host.TryGetDisplayUnitString(target);
                        Host.CalcDisplayIncrementAndPrecision(target, out var increment, out var decimalPlaces);

                        Increment = Convert.ToDecimal(increment);
                        DecimalPlaces = decimalPlaces;

                        var a = new List<Models.EventTemplateStringModel>();
                        var rawValuesList = new List<int>();

                        // Every engine of the current data is offered, labelled by its name
                        // resource and valued by its id.
                        foreach (var item in Host.CurrentData.Engines())
                        {
                            string key = Host.GetResource(item.NameKey);
                            a.Add(new Models.EventTemplateStringModel(key));
                            rawValuesList.Add(Convert.ToInt32(item.Id));
                        }

                        Minimum = Convert.ToDecimal(rawValuesList.Min());
                        Maximum = Convert.ToDecimal(rawValuesList.Max());

                        CompareValueDropdownItems = new ObservableCollection<Models.EventTemplateStringModel>(a);
                        CompareValueDropdownValues = rawValuesList.ToArray();
                        CompareValueViewType = Generated.ViewType.EngineDropdown;
                    }
                    break;
                case Generated.ViewType.Toggle:
                    {
                        var typedViewBase = (Generated.DisplayTypeToggle)target.DisplayType;

                        UnitString = Host.TryGetDisplayUnitString(target);
                        Host.CalcDisplayIncrementAndPrecision(target, out var increment, out var decimalPlaces);

                        Increment = Convert.ToDecimal(increment);
                        DecimalPlaces = decimalPlaces;

                        var a = new List<Models.EventTemplateStringModel>();
                        var rawValuesList = new List<int>();

                        var displayValues = Host.CurrentData.ValueMap()[typedViewBase.ValueMap];

                        for (int i = 0; i < displayValues.Count; i++)
                        {
                            var item = displayValues.ElementAt(i);

                            // Only the first two value-map entries are used, one for each toggle
                            // state; any later entries are ignored.
                            if (i >= 2)
                            {
                                break;
                            }

                            a.Add(new Models.EventTemplateStringModel(Host.GetResource(item.Key)));
                            rawValuesList.Add(Convert.ToInt32(item.Value));
                        }

                        Minimum = Convert.ToDecimal(rawValuesList.Min());
                        Maximum = Convert.ToDecimal(rawValuesList.Max());

                        CompareValueDropdownItems = new ObservableCollection<Models.EventTemplateStringModel>(a);
                        CompareValueDropdownValues = rawValuesList.ToArray();
                        CompareValueViewType = Generated.ViewType.Toggle;
                    }
                    break;
                case Generated.ViewType.TransducerUpDown:
                    {
                        var typedViewBase = (Generated.DisplayTypeTransducerUpDown)target.DisplayType;
                        // Each transducer map value is an array of four parameter keys: the 4 mA
                        // value, the 20 mA value, the setup unit and the display unit.
                        var transMap = Host.CurrentData.ValueMap()[typedViewBase.TransducerMap];

                        var adjustWith = String.Empty;

                        // Any exception from the lookup or from the string conversion is
                        // discarded, which leaves adjustWith empty for the fallback below.
                        try
                        {
                            adjustWith = Host.GetParameter(typedViewBase.AdjustWith).GetScaledAsString();
                        }
                        catch
                        {
                        }

                        // If the param given in the transducer is not known, or that parameter's
                        // scaled value/string is invalid or non-existent, then use the given param (if it is valid), or
                        // use the param from the first selection in the enum transducer dict
                        if (string.IsNullOrWhiteSpace(adjustWith))
                        {
                            if (transMap.ContainsKey(typedViewBase.AdjustWith))
                            {
                                adjustWith = typedViewBase.AdjustWith;
                            }
                            else
                            {
                                // Keys.First throws if the transducer map is empty.
                                adjustWith = transMap.Keys.First();
                            }
                        }

                        // The map value must be a string array with at least four keys, or the
                        // cast or the indexing below throws.
                        var paramsToMeasureBetween = (string[])transMap[adjustWith];

                        // Read each config param to setup the transducer input
                        if (!string.IsNullOrWhiteSpace(paramsToMeasureBetween[0]))
                        {
                            // For example, a sensor set up for 0 to 10 in its setup unit gives 0
                            // here and 10 for the 20 mA end.
                            _trans4MaScaledValue = (double)Host.GetParameter(paramsToMeasureBetween[0]).ValueScaled;
                        }
                        else
                        {
                            _trans4MaScaledValue = 0;
                        }

                        _trans20MaScaledValue = (double)Host.GetParameter(paramsToMeasureBetween[1]).ValueScaled;
                        _transSetupParamKey = paramsToMeasureBetween[2];
                        var value = (double)Host.GetParameter(paramsToMeasureBetween[2]).ValueScaled;

                        // The setup parameter's scaled value is a unit id, and the display unit is
                        // read the same way.
                        _transSetupUnit = Host.GetUnit((int)value);

                        // Read the current config param to setup the transducer output, and to initialize the UI state
                        _transDisplayParamKey = paramsToMeasureBetween[3];
                        value = (double)Host.GetParameter(paramsToMeasureBetween[3]).ValueScaled;
                        _transDisplayUnit = Host.GetUnit((int)value);

                        // Get the transducer's scaled minimum and maximum
                        // These are not guaranteed to be well ordered, so min/max is still required

                        _transScaledMin = target.ToScaled(target.Min);
                        _transScaledMax = target.ToScaled(target.Max);

                        // Scales should have an inverted range to the other
                        // For example 0-100% -> 4-20mA or 100%-0 -> 20-4mA
                        _transPercentageRange = _transScaledMax - _transScaledMin;

                        // Setup the decimal places and increments for the parameter change
                        TransducerUpdateIncrementAndDecimalPlaces(target.Increment);

                        // Here we calculate the minimum and maximum of the percentage range. The problem is some transducers are inverted, meaning 0% -> Some high value
                        // Confusing to the user, without this code.
                        var scaledAtMax = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMax));
                        // For a target scaling 0 to 100, with 4 mA at 0 and 20 mA at 10, these are
                        // 0 and 10 before unit conversion; an inverted setup with 4 mA at 10 and
                        // 20 mA at 0 gives 10 and 0, which the branch below swaps.
                        var scaledAtMin = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMin));

                        if (scaledAtMax < scaledAtMin)
                        {
                            Minimum = scaledAtMax;
                            Maximum = scaledAtMin;
                        }
                        else
                        {
                            Minimum = scaledAtMin;
                            Maximum = scaledAtMax;
                        }

                        // The unit shown is the abbreviation of the transducer display unit, not
                        // the parameter's own unit.
                        UnitString = Host.GetResource(_transDisplayUnit.AbbreviationKey);
                        CompareValueViewType = Generated.ViewType.TransducerUpDown;
                    }
                    break;
                default:
                    // Plain numeric parameters, including NumericUpDownCheckbox and CheckboxList,
                    // get bounds from Min and Max, converted for display.
                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var inc, out var dp);

                    Increment = Convert.ToDecimal(inc);
                    DecimalPlaces = dp;

                    double min = target.Min;
                    double max = target.Max;

                    // Allow range greater than normal for 0/1 entries under the normal display type
                    if (target.DisplayType?.Type == Generated.ViewType.NumericUpDownCheckbox)
                    {
                        var t = (Generated.DisplayTypeNumericUpDownCheckbox)target.DisplayType;

                        // The checkbox's value is added to the range so it can be entered even
                        // outside Min..Max; for example, Min 1, Max 10 and value 0 give 0 to 10.
                        if (t.Value > max)
                        {
                            max = t.Value;
                        }

                        if (t.Value < min)
                        {
                            min = t.Value;
                        }
                    }
                    else if (target.DisplayType?.Type == Generated.ViewType.CheckboxList)
                    {
                        var actualType = (Generated.DisplayTypeCheckboxList)target.DisplayType;

                        // Each value-map value is a bit index, and max is all of those bits set;
                        // for example, indices 0, 2 and 3 give 1 | 4 | 8 = 13.
                        var values = Host.CurrentData.ValueMap()[actualType.ValueMap].Select(x => Convert.ToUInt32(x.Value)).ToArray();

                        min = 0;
                        max = values.Aggregate(0, (current, val) => current | (1 << (int)val));
                    }

                    // min and max are raw here, so they are scaled and then converted for display.
                    Minimum = Convert.ToDecimal((double)Host.ConvertForDisplay(target, target.ToScaled(min)));
                    Maximum = Convert.ToDecimal((double)Host.ConvertForDisplay(target, target.ToScaled(max)));
                    CompareValueViewType = null;
                    break;
            }

            // For a transducer, the raw default is scaled and then mapped into the display unit;
            // for all other types Minimum is the starting default.
            defaultValue = CompareValueViewType switch
            {
                Generated.ViewType.TransducerUpDown => Convert.ToDecimal(
                    TransducerPercentToScaledUnit(
                        (double)target.ToScaled(
                           (double)Convert.ChangeType(target.Default, typeof(double))))),
                _ => (decimal?)Minimum,
            };

            // Runtime parameters keep Minimum as their default, while others convert their raw
            // default according to its type; a type other than Int or Float throws
            // InvalidDataException.
            if (CompareValueViewType != Generated.ViewType.TransducerUpDown && !target.IsRuntime)
            {
                switch (target.Type)
                {
                    case Generated.ParameterType.Int:
                        {
                            defaultValue = Convert.ToDecimal((double)Host.ConvertForDisplay(target, target.ToScaled(
                                (uint)Convert.ChangeType(target.Default, typeof(uint)))));
                        }

                        break;

                    case Generated.ParameterType.Float:
                        {
                            defaultValue = Convert.ToDecimal((double)Host.ConvertForDisplay(target, target.ToScaled(
                                (double)Convert.ChangeType(target.Default, typeof(double)))));
                        }

                        break;

                    default: throw new InvalidDataException();
                }
            }
        }

        /// <summary>
        /// Finds the parameter with the variable's address in the current product version and sets
        /// up its display; First throws if no parameter has that id. With setDefault false, used
        /// for a stored action, Value is left for the caller to set.
        /// </summary>
        private void UpdateForAddress(AddressData variable, bool setDefault = true)
        {
            Generated.Parameter target = null;

            var tempVariable = (ParameterAddressData)variable;
            var paramId = tempVariable.Address;

            target = Host.Product.Versions[Host.Product.CurrentVersion]
                .Parameters.First(x => x.Id == paramId);

            SetupDisplayType(target, out _defaultValue);

            if (setDefault)
            {
                ValidateAndSetViewValue(_defaultValue);
            }
        }

        #region Transducer
        /// <summary>
        /// Maps a scaled parameter value linearly onto the range from 4 mA to 20 mA in the setup
        /// unit, then converts it into the display unit.
        /// </summary>
        public double TransducerPercentToScaledUnit(double inValue)
        {
            // Example: with a scaled range of 0 to 100, 4 mA at 0 and 20 mA at 10, an input of 25
            // gives 0 + 25 / 100 * 10 = 2.5 in the setup unit.
            var interpolatedScaled = _trans4MaScaledValue + (inValue - _transScaledMin) /
                _transPercentageRange * (_trans20MaScaledValue - _trans4MaScaledValue);

            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, interpolatedScaled, out var convertedToUsersUnit);
            return convertedToUsersUnit;
        }

        /// <summary>
        /// Inverse of TransducerPercentToScaledUnit: it converts into the setup unit first, then
        /// interpolates back onto the scaled range.
        /// </summary>
        public double TransducerScaledUnitToPercent(double inValue)
        {
            Host.ConvertCustom(_transDisplayUnit, _transSetupUnit, inValue, out var convertToConfigUnit);

            // Continuing the example, 2.5 gives 100 * (2.5 - 0) / (10 - 0) + 0 = 25.
            return _transPercentageRange * (convertToConfigUnit - _trans4MaScaledValue) /
                (_trans20MaScaledValue - _trans4MaScaledValue) + _transScaledMin;
        }

        /// <summary>
        /// Sets Increment to the display-unit distance covered by one parameter increment, and
        /// DecimalPlaces from how much smaller the 4 to 20 mA span is than the scaled range.
        /// </summary>
        void TransducerUpdateIncrementAndDecimalPlaces(double paramIncrement)
        {
            // Measured between the first and second steps above the scaled minimum; with the
            // example above and an increment of 0.1, these are 0.01 and 0.02, so Increment is
            // 0.01.
            var a = TransducerPercentToScaledUnit(_transScaledMin + paramIncrement);
            var b = TransducerPercentToScaledUnit(_transScaledMin + paramIncrement * 2);

            var c = Convert.ToDecimal(a);
            var d = Convert.ToDecimal(b);

            // Some transducers are inverted, so do this check so we don't set a negative increment
            var reallyInc = Math.Max(c, d) - Math.Min(c, d);

            Increment = reallyInc;

            int dp = 0;

            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, _trans4MaScaledValue, out var convert4ma);
            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, _trans20MaScaledValue, out var convert20ma);

            // Span of the transducer in display units, compared against the scaled range to size
            // the precision.
            var val = Math.Abs(convert20ma - convert4ma);

            // dp is ceil(|log10(span / range)|); for example, span 10 and range 100 give
            // log10(0.1) = -1, so 1 place, and span 16 gives ceil(0.80) = 1. A zero span or one
            // wider than the range leaves 0.
            if (val <= _transPercentageRange && val > 0)
            {
                dp = (int)Math.Ceiling(Math.Abs(Math.Log10(val / _transPercentageRange)));
            }

            DecimalPlaces = dp;
        }
        #endregion

        /// <summary>
        /// Rounds the value in the parameter's scaled or default unit using its Resolution and
        /// Increment, then converts it back, so Value holds a value GenerateResult can write. Null
        /// uses the default, and null with no default throws InvalidDataException.
        /// </summary>
        public void ValidateAndSetViewValue(decimal? value)
        {
            if (value == null && _defaultValue != null)
            {
                Value = _defaultValue;
            }
            else
            {
                if (value != null)
                {
                    if (CompareValueViewType == Generated.ViewType.TransducerUpDown)
                    {
                        double oneValue = Convert.ToDouble(value);
                        // The displayed value is turned back into the scaled value and rounded
                        // there before being clamped.
                        double converted = Generated.PrecisionRounder.Round(TransducerScaledUnitToPercent(oneValue), _valueTargetParameter.Resolution, _valueTargetParameter.Increment);

                        // Negative zero compares equal to 0, so IsNegative is what detects it;
                        // replacing it with positive zero keeps "-0" from appearing.
                        if (double.IsNegative(converted) && converted == 0)
                        {
                            converted = 0;
                        }

                        // Clamps into the scaled range whichever way round Min and Max scale.
                        if (converted < Math.Min(_transScaledMin, _transScaledMax))
                        {
                            converted = Math.Min(_transScaledMin, _transScaledMax);
                        }

                        if (converted > Math.Max(_transScaledMin, _transScaledMax))
                        {
                            converted = Math.Max(_transScaledMin, _transScaledMax);
                        }

                        Value = Convert.ToDecimal(TransducerPercentToScaledUnit(converted));
                    }
                    else
                    {
                        double oneValue = Convert.ToDouble(value);
                        // Converts to the parameter's default unit, rounds there, then converts
                        // back for display.
                        double v = Generated.PrecisionRounder.Round((double)Host.ConvertToDefaultUnit(_valueTargetParameter, oneValue), _valueTargetParameter.Resolution, _valueTargetParameter.Increment);

                        Value = Convert.ToDecimal((double)Host.ConvertForDisplay(_valueTargetParameter, v));
                    }
                }
                else
                {
                    throw new InvalidDataException();
                }
            }
            
            // Published even when Value is unchanged, so the view can replace what was typed with
            // the rounded value.
            SetViewValueSubject.OnNext(Value);
        }

        /// <summary>
        /// Each entry's id is its position in the list; event entries carry the event title and
        /// address, and parameter entries carry their group.
        /// </summary>
        IEnumerable<Models.AddressDataSearchModel> UpdateSearchModels(AddressData[] availableAddresses)
        {
            var searchItems = new List<Models.AddressDataSearchModel>();

            foreach (var item in availableAddresses)
            {
                if (item.Type == AddressDataType.Event)
                {
                    var tempItem = (EventAddressData)item;
                    searchItems.Add(new Models.AddressDataSearchModel(searchItems.Count, tempItem.Title, tempItem.Address.ToString(), tempItem.EventTitle, tempItem.EventAddress.ToString()));
                }
                else
                {
                    var tempItem = (ParameterAddressData)item;
                    searchItems.Add(new Models.AddressDataSearchModel(searchItems.Count, tempItem.Title, tempItem.Address.ToString(), tempItem.Group, ""));
                }
            }

            return searchItems;
        }

        /// <summary>
        /// Builds the JSON object the constructor reads, with val as a raw value. Value must be
        /// set, since Value.Value throws InvalidOperationException on null.
        /// </summary>
        public string GenerateResult()
        {
            double convertedValue;

            if (CompareValueViewType == Generated.ViewType.TransducerUpDown)
            {
                double oneValue = Decimal.ToDouble(Value.Value);
                // Same rounding, negative-zero and clamping steps as ValidateAndSetViewValue,
                // except that the result stays as a scaled value instead of being converted back.
                double converted = Generated.PrecisionRounder.Round(TransducerScaledUnitToPercent(oneValue), _valueTargetParameter.Resolution, _valueTargetParameter.Increment);

                if (double.IsNegative(converted) && converted == 0)
                {
                    converted = 0;
                }

                if (converted < Math.Min(_transScaledMin, _transScaledMax))
                {
                    converted = Math.Min(_transScaledMin, _transScaledMax);
                }

                if (converted > Math.Max(_transScaledMin, _transScaledMax))
                {
                    converted = Math.Max(_transScaledMin, _transScaledMax);
                }

                convertedValue = converted;
            }
            else
            {
                double oneValue = Convert.ToDouble(Value.Value);
                var v = Host.ConvertToDefaultUnit(_valueTargetParameter, oneValue);

                convertedValue = (double)v;
            }

            // Both branches produce a scaled value, which ToRaw turns into the stored raw form.
            var raw = _valueTargetParameter.ToRaw(convertedValue);

            string outputString;

            switch (_valueTargetParameter.Type)
            {
                case Generated.ParameterType.Int:
                    var uVal = (uint)Convert.ChangeType(raw, typeof(uint));
                    // Int values are written as unsigned integers in invariant culture, so no
                    // group or culture separators appear.
                    outputString = uVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Generated.ParameterType.Float:
                    var fVal = (float)Convert.ChangeType(raw, typeof(float));

                    // Whole floats use "F1", so 5 is written as 5.0 and still reads as a float;
                    // others use "G9", enough significant digits for a float to read back as the
                    // same value.
                    if(fVal % 1 == 0)
                    {
                        outputString = fVal.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        outputString = fVal.ToString("G9", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    break;
                default:
                    // Parameter types other than Int and Float cannot be written.
                    throw new NotSupportedException();
            }

            // The JSON is built by hand in the order type, id, val, ttl, prio, using the same
            // property names the constructor reads.
            System.Text.StringBuilder bs = new System.Text.StringBuilder("{");

            bs.Append($"\"type\":{_actionTypeKey},");

            bs.Append($"\"id\":{DatabaseIdCollection[DatabaseIndex].Address},");

            bs.Append($"\"val\":{outputString},");
            // TTL is written with no decimal places.
            bs.Append($"\"ttl\":{TtlValue:F0},");
            // Writes the raw priority number that PriorityIndex selects, not the index itself.
            bs.Append($"\"prio\":{_priorityValues[PriorityIndex]}");
            bs.Append("}");

            return bs.ToString();
        }
    }
}
