/*
 * Edits one AND condition: a variable, an operator, and a compare value that is either a number or
 * another variable. The constructor reads an existing ConjunctStatement, selects the matching
 * variable and operator, and resolves the variable's parameter through UpdateTarget.
 * SetupDisplayType then sets the editor bounds, step, precision, dropdown items and default value
 * for that parameter. Typed numbers pass through ValidateAndSetViewValue, which rounds them in the
 * parameter's own unit and publishes the result on SetViewValue; GenerateStatement turns the state
 * back into a statement. Transducer targets share a set of mapping fields that SetupDisplayType
 * fills before any transducer conversion can use them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Customizer.Interfaces;
using Customizer.Models;
using BeldaVan.Models;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace Customizer.ViewModels.Control
{
    /// <summary>
    /// Owned by a JsonEditOrBlockViewModel parent, which is asked to drop this instance through
    /// RemoveCommand.
    /// </summary>
    public sealed class JsonEditAndBlockViewModel : ViewModelBase
    {
        /// <summary>
        /// Emits CompareValueNumber at the end of every ValidateAndSetViewValue call, including
        /// calls that leave the value unchanged.
        /// </summary>
        public IObservable<decimal?> SetViewValue => SetViewValueSubject;

        private readonly Subject<decimal?> SetViewValueSubject = new(); 

        /// <summary>
        /// Built once in the constructor; each entry's id is its position in availableAddresses, so
        /// it matches the same index in Variables.
        /// </summary>
        public List<AddressDataSearchModel> SearchItems { get; private set; }

        [Reactive] public ObservableCollection<AddressData> Variables { get; private set; }
        [Reactive] public ObservableCollection<EventTemplateStringModel> Operators { get; private set; }
        [Reactive] public ObservableCollection<EventTemplateStringModel> CompareValueTypes { get; private set; }

        /// <summary>
        /// Index into Variables. After construction, any change to an index inside the list
        /// re-resolves the target and resets the compare number to the new target's default.
        /// </summary>
        [Reactive] public System.Int32 VariableIndex { get; set; }
        [Reactive] public EventTemplateStringModel Operator { get; set; }
        [Reactive] public EventTemplateStringModel CompareValueType { get; set; }
        /// <summary>
        /// Index into Variables, read only when the second CompareValueTypes entry ("Parameter") is
        /// selected.
        /// </summary>
        [Reactive] public int CompareValueParameterIndex { get; set; }
        /// <summary>
        /// Minimum and Maximum are in display units; for the dropdown and toggle kinds they are the
        /// smallest and largest item value.
        /// </summary>
        [Reactive] public decimal Minimum { get; private set; }
        [Reactive] public decimal Maximum { get; private set; }
        [Reactive] public decimal Increment { get; private set; }
        [Reactive] public int DecimalPlaces { get; private set; }
        [Reactive] public string UnitString { get; private set; }
        /// <summary>
        /// Display-unit value shown in the number box; it is set only through
        /// ValidateAndSetViewValue.
        /// </summary>
        [Reactive] public decimal? CompareValueNumber { get; private set; }
        [Reactive] public ObservableCollection<EventTemplateStringModel>? CompareValueDropdownItems { get; private set; }
        /// <summary>
        /// Null means a plain numeric editor; otherwise it names the special editor chosen by
        /// SetupDisplayType.
        /// </summary>
        [Reactive] public ViewType? CompareValueViewType { get; private set; }

        /// <summary>
        /// Default display value computed by the last SetupDisplayType call;
        /// ValidateAndSetViewValue falls back to it when given null.
        /// </summary>
        private decimal? _defaultNumber = null;
        private JsonEditOrBlockViewModel _parent;

        public ICommand RemoveCommand { get; private set; }

        public IProductHost Host { get; }

        /// <summary>
        /// Parallel to CompareValueDropdownItems: the value at position i belongs to the label at
        /// position i.
        /// </summary>
        public int[] CompareValueDropdownValues { get; private set; }

        /// <summary>
        /// Parameter behind the current variable, set at the start of every SetupDisplayType call
        /// and used by every later conversion.
        /// </summary>
        public Generated.Parameter _compareValueTargetParameter { get; private set; }
        
        
        //used for transducers
        private double _transScaledMin;
        /// <summary>
        /// The transducer fields are written only in the TransducerUpDown branch of
        /// SetupDisplayType. For other targets they keep whatever the last transducer target left.
        /// </summary>
        private double _transScaledMax;
        private double _transPercentageRange;
        /// <summary>
        /// The 4 mA and 20 mA values mark the two ends of the linear mapping, expressed in the
        /// setup unit; the 4 mA end is 0 when its config entry is blank.
        /// </summary>
        private double _trans4MaScaledValue;
        private double _trans20MaScaledValue;
        private string _transSetupParamKey;
        private string _transDisplayParamKey;
        private Unit _transSetupUnit;
        private Unit _transDisplayUnit;
        


        /// <summary>
        /// Step order matters: Variables must exist before the lookups, and UpdateTarget must run
        /// before the compare value is parsed. The parse needs _compareValueTargetParameter and
        /// CompareValueViewType, and on the transducer path it also needs the transducer fields.
        /// Operators.First throws if the statement's operator is not in the supported list.
        /// </summary>
        public JsonEditAndBlockViewModel(IProductHost host, JsonEditOrBlockViewModel parent, ConjunctStatement statement, AddressData[] availableAddresses)
            : base(nameof(JsonEditAndBlockViewModel))
        {
            Host = host;
            _parent = parent;

            Variables = new ObservableCollection<AddressData>(availableAddresses);
            SearchItems = UpdateSearchModels(availableAddresses).ToList();
            Operators = new ObservableCollection<EventTemplateStringModel>(
                ConditionalStatementOperator.SupportedOperators.Select(x => new EventTemplateStringModel(x.Value)));
            CompareValueTypes = new ObservableCollection<EventTemplateStringModel>
            {
                new EventTemplateStringModel("Value"),
                new EventTemplateStringModel("Parameter"),
            };

            var variable = Variables.FirstOrDefault(x => x.GetJsonValue() == statement.Variable);
            // An unmatched variable falls back to the first entry; an empty availableAddresses
            // makes the Variables[VariableIndex] read below throw.
            VariableIndex = variable != null ? Variables.IndexOf(variable) : 0;
            Operator = Operators.First(x => x.Value == statement.Operator.Value);
            // setDefault is false so the default does not get published and then immediately
            // replaced by the stored compare value.
            UpdateTarget(Variables[VariableIndex], false);

            // The compare value is another variable, or a raw number of the variable
            var compareVariable = Variables.FirstOrDefault(x => x.GetJsonValue() == statement.CompareValue);
            if (compareVariable != null)
            {
                // Entry 1 is "Parameter". The null call below still fills the number box with the
                // default, so switching to "Value" shows a sensible number.
                CompareValueType = CompareValueTypes[1];
                CompareValueParameterIndex = Variables.IndexOf(compareVariable);
                ValidateAndSetViewValue(null);
            }
            else
            {
                CompareValueType = CompareValueTypes[0];
                // The stored text is a raw value parsed with the invariant culture, so it matches
                // the "F1"/"G9" text that GenerateStatement writes.
                if (double.TryParse(statement.CompareValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var raw))
                {
                    // Raw is converted to the parameter's scaled value, then either through the
                    // transducer mapping or to the host's display unit.
                    var scaled = (double)_compareValueTargetParameter.ToScaled(raw);
                    var display = CompareValueViewType == ViewType.TransducerUpDown
                        ? TransducerPercentToScaledUnit(scaled)
                        : Host.ConvertForDisplay(_compareValueTargetParameter, scaled).Value;
                    // Passing the number through validation applies the same rounding as user
                    // input, so a loaded value snaps to a storable step.
                    ValidateAndSetViewValue(Convert.ToDecimal(display));
                }
                else
                {
                    // Text that is neither a known variable nor a number falls back to the
                    // target's default.
                    ValidateAndSetViewValue(null);
                }
            }

            // Another variable takes that variable's display type and default value
            this.WhenAnyValue(x => x.VariableIndex)
                .Skip(1)
                .Where(x => x >= 0 && x < Variables.Count)
                .Subscribe(x => UpdateTarget(Variables[x]));

            // RemoveCommand is created on activation and disposed with that activation, so it is
            // null until the view first activates.
            this.WhenActivated(d =>
            {
                RemoveCommand = ReactiveCommand.Create(() => _parent.RemoveAndStatement(this)).DisposeWith(d);
            });
        }

        /// <summary>
        /// Configures the editor for target and returns its default through defaultValue. Every
        /// branch except transducer reads increment and precision from the host. For the dropdown
        /// kinds, Minimum and Maximum come from the item values. A null target throws before any
        /// state changes.
        /// </summary>
        private void SetupDisplayType(Generated.Parameter target, out decimal? defaultValue)
        {
            if (target == null)
            {
                throw new InvalidOperationException();
            }

            _compareValueTargetParameter = target;

            // A null DisplayType falls through to the numeric default branch.
            switch (target.DisplayType?.Type)
            {
                case ViewType.Dropdown:
                    var actualDisplayType1 = (DisplayTypeDropdown)target.DisplayType;

                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var increment, out var decimalPlaces);
                    Increment = Convert.ToDecimal(increment);
                    DecimalPlaces = decimalPlaces;

                    List<EventTemplateStringModel> dropdownItems1 = new();
                    List<int> dropdownValues1 = new();
                    // Items follow the map's enumeration order; labels are resource lookups of the
                    // keys, and values are the map values converted to int.
                    var references1 = Host.CurrentData.ValueMap()[actualDisplayType1.ValueMap];
                    foreach (var item in references1)
                    {
                        dropdownItems1.Add(new EventTemplateStringModel(Host.GetResource(item.Key)));
                        dropdownValues1.Add(Convert.ToInt32(item.Value));
                    }

                    // An empty item list makes Min() and Max() throw InvalidOperationException;
                    // this applies in every dropdown branch.
                    Minimum = Convert.ToDecimal(dropdownValues1.Min());
                    Maximum = Convert.ToDecimal(dropdownValues1.Max());

                    CompareValueDropdownItems = new ObservableCollection<EventTemplateStringModel>(dropdownItems1);
                    CompareValueDropdownValues = dropdownValues1.ToArray();
                    CompareValueViewType = ViewType.Dropdown;
                    break;

                case ViewType.UnitDropdown:
                    var actualDisplayType2 = (DisplayTypeUnitDropdown)target.DisplayType;
                    
                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var incrementUnit, out var decimalPlacesUnit);
                    Increment = Convert.ToDecimal(incrementUnit);
                    DecimalPlaces = decimalPlacesUnit;

                    List<EventTemplateStringModel> dropdownItems2 = new();
                    List<int> dropdownValues2 = new();

                    // Units whose Groups is null are excluded by the ?? false.
                    var units = Host.CurrentData.Units().Where(x => x.Groups?.Contains(actualDisplayType2.UnitGroup) ?? false);
                    foreach (Unit item in units)
                    {
                        dropdownItems2.Add(new EventTemplateStringModel(Host.GetResource(item.NameKey)));
                        dropdownValues2.Add(Convert.ToInt32(item.Id));
                        
                    }
                    
                    Minimum = Convert.ToDecimal(dropdownValues2.Min());
                    Maximum = Convert.ToDecimal(dropdownValues2.Max());

                    CompareValueDropdownItems = new ObservableCollection<EventTemplateStringModel>(dropdownItems2);
                    CompareValueDropdownValues = dropdownValues2.ToArray();
                    CompareValueViewType = ViewType.UnitDropdown;
                    break;
                 
                case ViewType.EngineDropdown:
                    var actualDisplayType3 = (DisplayTypeEngineDropdown)target.DisplayType;
                    
                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var incrementEng, out var decimalPlacesEng);
                    Increment = Convert.ToDecimal(incrementEng);
                    DecimalPlaces = decimalPlacesEng;

                    List<EventTemplateStringModel> dropdownItems3 = new();
                    List<int> dropdownValues3 = new();
                    foreach (var item in Host.CurrentData.Engines())
                    {
                        var key = Host.GetResource(item.NameKey);
                        dropdownItems3.Add(new EventTemplateStringModel(key));
                        dropdownValues3.Add(Convert.ToInt32(item.Id));
                    }
                    Minimum = Convert.ToDecimal(dropdownValues3.Min());
                    Maximum = Convert.ToDecimal(dropdownValues3.Max());

                    CompareValueDropdownItems = new ObservableCollection<EventTemplateStringModel>(dropdownItems3);
                    CompareValueDropdownValues = dropdownValues3.ToArray();
                    CompareValueViewType = ViewType.EngineDropdown;
                    break;

                case ViewType.Toggle:
                    var actualDisplayType4 = (DisplayTypeToggle)target.DisplayType;
                    
                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var incrementBool, out var decimalPlacesBool);
                    Increment = Convert.ToDecimal(incrementBool);
                    DecimalPlaces = decimalPlacesBool;

                    List<EventTemplateStringModel> dropdownItems4 = new();
                    List<int> dropdownValues4 = new();
                    
                    var refs4 = Host.CurrentData.ValueMap()[actualDisplayType4.ValueMap];
                    // Only the first two map entries are kept; the break at i >= 2 stops after
                    // items 0 and 1.
                    for(int i = 0; i < refs4.Count; ++i)
                    {
                        var item = refs4.ElementAt(i);
                        if(i >= 2)
                        {
                            break;
                        }
                        dropdownItems4.Add(new EventTemplateStringModel(Host.GetResource(item.Key)));
                        dropdownValues4.Add(Convert.ToInt32(item.Value));
                    }
                    
                    Minimum = Convert.ToDecimal(dropdownValues4.Min());
                    Maximum = Convert.ToDecimal(dropdownValues4.Max());

                    CompareValueDropdownItems = new ObservableCollection<EventTemplateStringModel>(dropdownItems4);
                    CompareValueDropdownValues = dropdownValues4.ToArray();
                    CompareValueViewType = ViewType.Toggle;
                    break;

                case ViewType.TransducerUpDown:
                    var actualDisplayTypeTransducer = (DisplayTypeTransducerUpDown)target.DisplayType;
                    // The mapping key is chosen in this order. First, the current scaled value of
                    // the AdjustWith parameter, with any exception from that lookup swallowed.
                    // Next, the AdjustWith name itself if the mapping contains it. Otherwise, the
                    // first key, which throws when the mapping is empty.
                    var mapping = Host.CurrentData.ValueMap()[actualDisplayTypeTransducer.TransducerMap];
                    var sourceParameterId = string.Empty;
                    try
                    {
                        sourceParameterId = Host.GetParameter(actualDisplayTypeTransducer.AdjustWith).GetScaledAsString();
                    }
                    catch
                    {
                        //ignored
                    }
                    if (string.IsNullOrWhiteSpace(sourceParameterId))
                    {
                        if (mapping.ContainsKey(actualDisplayTypeTransducer.AdjustWith))
                        {
                            sourceParameterId = actualDisplayTypeTransducer.AdjustWith;
                        }
                        else
                        {
                            //Get the first parameter id
                            sourceParameterId = mapping.Keys.First();
                        }
                    }

                    // Config layout: [0] holds the 4 mA parameter key and may be blank, [1] the 20
                    // mA parameter key, [2] the setup unit parameter key and [3] the display unit
                    // parameter key. Unit ids are read as scaled values and truncated to int.
                    var setupParamConfig = (string[])mapping[sourceParameterId];
                 
                    if (!string.IsNullOrWhiteSpace(setupParamConfig[0]))
                    {
                        _trans4MaScaledValue = Convert.ToDouble(Host.GetParameter(setupParamConfig[0]).ValueScaled);
                    }
                    else
                    {
                        _trans4MaScaledValue = 0;
                    }
                    _trans20MaScaledValue = Convert.ToDouble(Host.GetParameter(setupParamConfig[1]).ValueScaled);
                    _transSetupParamKey = setupParamConfig[2];
                    var setupUnitId = Convert.ToDouble(Host.GetParameter(setupParamConfig[2]).ValueScaled);
                    _transSetupUnit = Host.GetUnit((int)setupUnitId);

                    _transDisplayParamKey = setupParamConfig[3];
                    var displayUnitId = Convert.ToDouble(Host.GetParameter(setupParamConfig[3]).ValueScaled);
                    _transDisplayUnit = Host.GetUnit((int)displayUnitId);

                    // The target's own scaled range is the input side of the linear mapping; the
                    // 4/20 mA values are its output side.
                    _transScaledMin = target.ToScaled(target.Min);
                    _transScaledMax = target.ToScaled(target.Max);
                    _transPercentageRange = _transScaledMax - _transScaledMin;

                    // Must run after every transducer field above is set, because it calls the
                    // mapping.
                    TransducerUpdateIncrementAndDecimalPlaces(target.Increment);

                    var scaledAtMax = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMax));
                    var scaledAtMin = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMin));
                     
                    // An inverted mapping swaps the ends. For example, with scaled range 0..100, a
                    // 4 mA value of 10 and a 20 mA value of 0 (identity unit conversion), max maps
                    // to 0 and min maps to 10, so Minimum becomes 0 and Maximum becomes 10.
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

                    // The unit text comes from the transducer display unit rather than
                    // TryGetDisplayUnitString.
                    UnitString = Host.GetResource(_transDisplayUnit.AbbreviationKey);
                    CompareValueViewType = ViewType.TransducerUpDown;
                    break;
                // Plain numeric target: the bounds are the parameter's raw Min/Max converted to
                // scaled and then display units, widened below for two display types.
                default:
                    UnitString = Host.TryGetDisplayUnitString(target);
                    Host.CalcDisplayIncrementAndPrecision(target, out var incrementDefault, out var decimalPlacesDefault);
                    Increment = Convert.ToDecimal(incrementDefault);
                    DecimalPlaces = decimalPlacesDefault;

                    {
                        var targetMin = target.Min;
                        var targetMax = target.Max;
                        // The checkbox's fixed Value is folded into the range so that it can
                        // always be entered.
                        if (target.DisplayType?.Type == ViewType.NumericUpDownCheckbox)
                        {
                            var actualDisplayType5 = (DisplayTypeNumericUpDownCheckbox)target.DisplayType;
                            if (actualDisplayType5.Value > targetMax)
                            {
                                targetMax = actualDisplayType5.Value;
                            }

                            if (actualDisplayType5.Value < targetMin)
                            {
                                targetMin = actualDisplayType5.Value;
                            }
                        }
                        else if (target.DisplayType?.Type == ViewType.CheckboxList)
                        {
                            // Each map value is a bit position, and the maximum is all those bits
                            // set. For example, bits 0, 2 and 3 give 1|4|8 = 13, with 0 as the
                            // minimum.
                            var actualDisplayType6 = (DisplayTypeCheckboxList)target.DisplayType;
                            var checkboxValues = Host.CurrentData.ValueMap()[actualDisplayType6.ValueMap].Select(x => Convert.ToUInt32(x.Value)).ToArray();
                            targetMin = 0;
                            targetMax = checkboxValues.Aggregate(0, (current, val) => current | (1 << (int)val));
                        }

                        Minimum = Convert.ToDecimal(Host.ConvertForDisplay(target, Convert.ToDouble(target.ToScaled(targetMin))));
                        Maximum = Convert.ToDecimal(Host.ConvertForDisplay(target, Convert.ToDouble(target.ToScaled(targetMax))));
                    }

                    // Null selects the ordinary number box.
                    CompareValueViewType = null;
                    break;
            }

            // The default value is derived per editor kind. Transducer: the raw Default is scaled
            // and then mapped. Runtime parameters use Minimum. Otherwise an Int default is read as
            // UInt32 and a Float default as double, then scaled and converted for display. Any
            // other parameter type throws InvalidDataException.
            switch (CompareValueViewType)
            {
                case ViewType.TransducerUpDown:
                    defaultValue = Convert.ToDecimal(TransducerPercentToScaledUnit(target.ToScaled(Convert.ToDouble(target.Default))));
                    break;
                default:
                    if (target.IsRuntime)
                    {
                        defaultValue = Minimum;
                    }
                    else
                    {
                        switch (target.Type)
                        {
                            case ParameterType.Int:
                                defaultValue = Convert.ToDecimal(Host.ConvertForDisplay(target, target.ToScaled(Convert.ToUInt32(target.Default))));
                                break;
                            
                            case ParameterType.Float:
                                defaultValue = Convert.ToDecimal(Host.ConvertForDisplay(target, target.ToScaled(Convert.ToDouble(target.Default))));
                                break;

                            default:
                                throw new InvalidDataException();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Resolves the parameter behind variable in the product's current version, then
        /// reconfigures the editor. Any type other than Event is cast as ParameterAddressData. Each
        /// First throws if no id matches.
        /// </summary>
        private void UpdateTarget(AddressData variable, bool setDefault = true)
        {
            Generated.Parameter? targetParameter = null;
            
            if (variable.Type == AddressDataType.Event)
            {
                var eventVariable = (EventAddressData)variable;

                // For an event, EventAddress is the id of the event's parameter, whose key selects
                // the event. Address is then the id of the property inside that event.
                var eventId = eventVariable.EventAddress;
                var eventPropId = eventVariable.Address;
                var eventParam = Host.Product.Versions[Host.Product.CurrentVersion].Parameters.First(x => x.Id == eventId);
                targetParameter = Host.GetEvent(eventParam.Key).Properties.First(x => x.Id == eventPropId);
            }
            else
            {
                var paramVariable = (ParameterAddressData)variable;

                var paramId = paramVariable.Address;
                targetParameter = Host.Product.Versions[Host.Product.CurrentVersion].Parameters.First(x => x.Id == paramId);
            }

            // The default is stored on every call, but it is published only when setDefault is
            // true.
            SetupDisplayType(targetParameter, out _defaultNumber);
            if (setDefault)
            {
                ValidateAndSetViewValue(_defaultNumber);
            }
        }

        /// <summary>
        /// Linear interpolation from the target's scaled range onto the 4..20 mA span in the setup
        /// unit, then converted to the display unit. Example: range 0..100, 4 mA = 0, 20 mA = 10;
        /// an input of 50 gives 0 + 50/100*10 = 5, before unit conversion.
        /// </summary>
        public double TransducerPercentToScaledUnit(double inValue)
        {
            var targetScaledUnitValue = _trans4MaScaledValue + ((inValue - _transScaledMin) / _transPercentageRange * (_trans20MaScaledValue - _trans4MaScaledValue));
            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, targetScaledUnitValue, out var result);
            return result;
        }

        /// <summary>
        /// Inverse of TransducerPercentToScaledUnit: the display-unit value is converted back to
        /// the setup unit first. With the same numbers, 5 gives 100*(5-0)/10 + 0 = 50.
        /// </summary>
        public double TransducerScaledUnitToPercent(double inValue)
        {
            Host.ConvertCustom(_transDisplayUnit, _transSetupUnit, inValue, out var result);
            return _transPercentageRange * (result - _trans4MaScaledValue) / (_trans20MaScaledValue - _trans4MaScaledValue) + _transScaledMin;
        }

        /// <summary>
        /// Increment is the display distance between the first and second steps above the range
        /// minimum, taken as a positive value. Example: step 0.1, range 100 and span 10 give mapped
        /// values 0.01 and 0.02, so Increment is 0.01.
        /// </summary>
        private void TransducerUpdateIncrementAndDecimalPlaces(double paramIncrement)
        {
            var mappedMinIncrement = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMin + paramIncrement));
            var mappedNextIncrement = Convert.ToDecimal(TransducerPercentToScaledUnit(_transScaledMin + paramIncrement * 2));

            if(mappedMinIncrement < mappedNextIncrement)
            {
                Increment = mappedNextIncrement - mappedMinIncrement;
            }
            else
            {
                Increment = mappedMinIncrement - mappedNextIncrement;
            }

            var decimalPlaces = 0;
            
            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, _trans4MaScaledValue, out var _4Display);
            Host.ConvertCustom(_transSetupUnit, _transDisplayUnit, _trans20MaScaledValue, out var _20Display);
            var scaledDiff = Math.Abs(_20Display - _4Display);

            // Precision comes from the span-to-range ratio. A span of 10 over a range of 100 gives
            // |log10(0.1)| = 1, so 1 place. A span larger than the range, or a span of zero,
            // leaves 0 places.
            if (scaledDiff <= _transPercentageRange && scaledDiff > 0)
            {
                decimalPlaces = (int)Math.Ceiling(Math.Abs(Math.Log10(scaledDiff / _transPercentageRange)));
            }

            DecimalPlaces = decimalPlaces;
        }

        //Value is the display value shown in the editor number box
        public void ValidateAndSetViewValue(decimal? value)
        {
            if (value == null)
            {
                if (_defaultNumber != null)
                {
                    CompareValueNumber = _defaultNumber;
                }
                else
                {
                    throw new InvalidDataException();
                }
            }
            else
            {
                switch (CompareValueViewType)
                {
                    case ViewType.TransducerUpDown:
                        var valueAsDouble = Convert.ToDouble(value);
                        var result = PrecisionRounder.Round(TransducerScaledUnitToPercent(valueAsDouble), _compareValueTargetParameter.Resolution, _compareValueTargetParameter.Increment);
                        // -0.0 is negative and also equals 0, so this test catches exactly a
                        // negative zero and replaces it with positive zero.
                        if (double.IsNegative(result) && result == 0)
                        {
                            //Handle "negative zero" rounding errors, GPBs are unsigned types
                            result = 0;
                        }

                        // The range is clamped with Min/Max because an inverted transducer can
                        // have its scaled ends in either order.
                        if (result < Math.Min(_transScaledMin, _transScaledMax))
                        {
                            result = Math.Min(_transScaledMin, _transScaledMax);
                        }

                        if (result > Math.Max(_transScaledMin, _transScaledMax))
                        {
                            result = Math.Max(_transScaledMin, _transScaledMax);
                        }
                        // The clamped, rounded value is mapped back so the box shows what will
                        // actually be stored.
                        CompareValueNumber = Convert.ToDecimal(TransducerPercentToScaledUnit(result));
                        break;
                    default:
                        var valueAsDouble1 = Convert.ToDouble(value);
                        // Non-transducer values are rounded but not clamped to Minimum/Maximum
                        // here.
                        var defaultResult = PrecisionRounder.Round(Host.ConvertToDefaultUnit(_compareValueTargetParameter, valueAsDouble1).Value, _compareValueTargetParameter.Resolution, _compareValueTargetParameter.Increment);
                        CompareValueNumber = Convert.ToDecimal(Host.ConvertForDisplay(_compareValueTargetParameter, defaultResult).Value);
                        break;
                }
            }
            SetViewValueSubject.OnNext(CompareValueNumber);
        }

        /// <summary>
        /// Each model's id is searchModels.Count at insertion time, which equals the entry's index
        /// in availableAddresses. Events carry their title and address as the second pair;
        /// parameters carry their group and an empty string.
        /// </summary>
        private IEnumerable<AddressDataSearchModel> UpdateSearchModels(AddressData[] availableAddresses)
        {
            List<AddressDataSearchModel> searchModels = new();
            foreach (var item in availableAddresses)
            {
                if (item.Type == AddressDataType.Event)
                {
                    var eventItem = (EventAddressData)item;
                    searchModels.Add(new AddressDataSearchModel(searchModels.Count, eventItem.Title, eventItem.Address.ToString(), eventItem.EventTitle, eventItem.EventAddress.ToString()));
                }
                else
                {
                    var paramItem = (ParameterAddressData)item;
                    searchModels.Add(new AddressDataSearchModel(searchModels.Count, paramItem.Title, paramItem.Address.ToString(), paramItem.Group, string.Empty));
                }
            }
            return searchModels;
        }

        /// <summary>
        /// Builds a new ConjunctStatement from the current selections, the reverse of the
        /// constructor's parsing. The original statement is not modified.
        /// </summary>
        public ConjunctStatement GenerateStatement()
        {
            var statementVariable = Variables[VariableIndex].GetJsonValue();
            var statementOperator = ConditionalStatementOperator.SupportedOperators.First(x => x.Value == Operator.Value);

            string statementValue;
            // The entries are compared by their Value text, so "Value" means a numeric compare
            // value.
            if (CompareValueType.Value == CompareValueTypes[0].Value)
            {
                double valueDouble;
                object valueWithType;

                // A numeric compare value needs a number; without one, this throws.
                if (!CompareValueNumber.HasValue)
                {
                    throw new InvalidDataException();
                }

                // Transducer values get the same rounding, negative-zero and clamp steps as
                // ValidateAndSetViewValue before conversion to raw.
                if (CompareValueViewType == ViewType.TransducerUpDown)
                {
                    var valueAsDouble = Decimal.ToDouble(CompareValueNumber.Value);
                    var result = PrecisionRounder.Round(TransducerScaledUnitToPercent(valueAsDouble), _compareValueTargetParameter.Resolution, _compareValueTargetParameter.Increment);
                    if (double.IsNegative(result) && result == 0)
                    {
                        //Handle "negative zero" rounding errors, GPBs are unsigned types
                        result = 0;
                    }

                    if (result < Math.Min(_transScaledMin, _transScaledMax))
                    {
                        result = Math.Min(_transScaledMin, _transScaledMax);
                    }
                    
                    if (result > Math.Max(_transScaledMin, _transScaledMax))
                    {
                        result = Math.Max(_transScaledMin, _transScaledMax);
                    }

                    valueDouble = result;
                }
                else
                {
                    var valueAsDouble = Decimal.ToDouble(CompareValueNumber.Value);
                    // Other targets are only converted from display units to the parameter's
                    // default unit before ToRaw.
                    valueDouble = Host.ConvertToDefaultUnit(_compareValueTargetParameter, valueAsDouble).Value;
                }

                // ToRaw gives the stored form, which the switch below writes as text by parameter
                // type; any type other than Int or Float throws NotSupportedException.
                valueWithType = _compareValueTargetParameter.ToRaw(valueDouble);

                switch (_compareValueTargetParameter.Type)
                {
                    case ParameterType.Int:
                        // Int parameters are written as an unsigned integer in the invariant
                        // culture.
                        var unsigned = Convert.ToUInt32(Convert.ChangeType(valueWithType, typeof(uint)));
                        statementValue = unsigned.ToString(CultureInfo.InvariantCulture);
                        break;
                    case ParameterType.Float:
                        var single = Convert.ToSingle(Convert.ChangeType(valueWithType, typeof(float)));
                        // "F1" writes whole numbers with one decimal, so 5 becomes "5.0". "G9"
                        // keeps the full single precision, so 0.1f becomes "0.100000001". Both
                        // forms parse back in the constructor.
                        if (single % 1 == 0)
                        {
                            //Float value is a whole number, represent it as one
                            statementValue = single.ToString("F1", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            //Float value has decimals, don't change its representation, but also don't allow "E" notation because the json parser doesn't like that
                            statementValue = single.ToString("G9", CultureInfo.InvariantCulture);
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            else
            {
                // Writes the chosen variable's JSON value, the same form the constructor matches
                // with GetJsonValue.
                statementValue = Variables[CompareValueParameterIndex].GetJsonValue();
            }

            return new ConjunctStatement(statementVariable, statementOperator, statementValue);
        }
    }
}
