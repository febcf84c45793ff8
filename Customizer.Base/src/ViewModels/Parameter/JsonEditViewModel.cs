/*
 * Backs an editor for one event property whose value is a conditional expression string. The
 * event's type picks one of three forms: a single numeric compare value, a single input signal
 * chosen from a value map, or a full list of OR blocks that each hold AND conditions. OnRefresh
 * reads the stored expression from the host, parses it, and fills the view-facing properties and
 * subjects. The subscriptions set up on activation go the other way: they rebuild an expression
 * from edited values, validate it, store it as the property's scaled value and request a host
 * refresh. The isRefreshing, valueUpdating and initialized flags stop these two directions from
 * triggering each other, and the cached address, signal, operator and compare fields filled by
 * OnRefresh are what the edit handlers read.
 */
using Avalonia.Threading;
using BeldaVan;
using BeldaVan.Models;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using DynamicData;
using DynamicData.Binding;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace Customizer.ViewModels.Parameter
{
    public sealed class JsonEditViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Only int and float addresses are offered as input signals; every OnRefresh branch passes
        /// this set to the address lookup.
        /// </summary>
        private static readonly ParameterType[] AllowedTypes = { ParameterType.Int, ParameterType.Float };

        /// <summary>
        /// OnRefresh sends the display value to the view through this subject instead of assigning
        /// CompareValue, which keeps refresh output apart from the CompareValue edit handler.
        /// </summary>
        private readonly Subject<decimal?> SetViewCompareValueSubject;
        /// <summary>
        /// Carries the index of the selected input signal to the view; the index can be -1 when the
        /// current parameter id is not among the value map's values.
        /// </summary>
        private readonly Subject<int?> SetViewInputSignalValueSubject;
        /// <summary>
        /// Filled on every refresh and shared with the OR blocks, the add command and the
        /// input-signal handler.
        /// </summary>
        private AddressData[] _availableAddresses;
        /// <summary>
        /// Signal parameter resolved from the first condition in the two simple modes; its scale,
        /// limits and units drive the compare value conversion.
        /// </summary>
        private Generated.Parameter inputSignalParam;
        private string _inputSignal;
        private ConditionalStatementOperator _operand;
        private string _compareValue;
        /// <summary>
        /// Numeric values from the value map, in the same order as InputSignals, so an index chosen
        /// in the view addresses both lists.
        /// </summary>
        private int[] _inputSignalValues;
        /// <summary>
        /// Set for the whole of OnRefresh so that property changes made while reading do not write
        /// back to the parameter.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Set while a handler writes the parameter; it blocks the other handlers and OnRefresh
        /// until cleared.
        /// </summary>
        private bool valueUpdating;
        /// <summary>
        /// Stays false until all subscriptions exist, so their initial emissions are ignored.
        /// </summary>
        private bool initialized;

        [Reactive]
        public string InternalValue { get; set; }

        [Reactive]
        public bool IsEnabled { get; private set; }

        [Reactive]
        public string Header { get; private set; }

        [Reactive]
        public string Comment { get; private set; }

        [Reactive]
        public string SaveButtonText { get; private set; }

        [Reactive]
        public string CancelButtonText { get; private set; }

        [Reactive]
        public ObservableCollection<JsonEditOrBlockViewModel> OrItems { get; private set; }

        public ICommand AddCommand { get; private set; }

        [Reactive]
        public EventType EventType { get; private set; }

        public IObservable<decimal?> SetViewCompareValue => SetViewCompareValueSubject;

        [Reactive]
        public decimal? CompareValue { get; set; }

        [Reactive]
        public string UnitString { get; set; }

        [Reactive]
        public int DecimalPlaces { get; set; }

        [Reactive]
        public decimal Increment { get; set; }

        [Reactive]
        public decimal Minimum { get; set; }

        [Reactive]
        public decimal Maximum { get; set; }

        public IObservable<int?> SetViewInputSignalValue => SetViewInputSignalValueSubject;

        [Reactive]
        public int InputSignalValue { get; set; }

        [Reactive]
        public ObservableCollection<string> InputSignals { get; private set; }

        public JsonEditViewModel(IProductHost host, string parameterKey, IScheduler mainThreadScheduler = default,
            IScheduler taskPoolScheduler = default) : base(host, parameterKey, mainThreadScheduler, taskPoolScheduler)
        {
            OrItems = new ObservableCollection<JsonEditOrBlockViewModel>();
            SetViewCompareValueSubject = new Subject<decimal?>();
            SetViewInputSignalValueSubject = new Subject<int?>();
            InputSignals = new ObservableCollection<string>();
            _inputSignalValues = Array.Empty<int>();
            // Always throws once the collections are created; only the event-property constructor
            // below produces a usable instance.
            throw new NotSupportedException($"JSON Editor view is not compatible with standard parameters (Invoking Parameter Key: {parameterKey}).");
        }

        public JsonEditViewModel(IProductHost host, string eventKey, string propertyKey,
            IScheduler mainThreadScheduler = default, IScheduler taskPoolScheduler = default) : base(host, eventKey,
            propertyKey, mainThreadScheduler, taskPoolScheduler)
        {
            OrItems = new ObservableCollection<JsonEditOrBlockViewModel>();
            SetViewCompareValueSubject = new Subject<decimal?>();
            SetViewInputSignalValueSubject = new Subject<int?>();
            InputSignals = new ObservableCollection<string>();
            _inputSignalValues = Array.Empty<int>();
            CtorInit();
        }

        private void CtorInit()
        {
            // Runs on each activation, and everything added to d is disposed on deactivation, so
            // the command and subscriptions are rebuilt every time.
            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current value as soon as it is subscribed; with this
                // reset those first emissions return early, and activation alone never rewrites
                // the parameter.
                initialized = false;
                AddCommand = ReactiveCommand.Create(() =>
                {
                    var disjunct = new DisjunctStatement();
                    // A new OR block starts with one condition that compares the first allowed
                    // address with itself using Equal.
                    var firstAllowed = _availableAddresses.First().GetJsonValue();
                    var conjunct = new ConjunctStatement(firstAllowed, ConditionalStatementOperator.Equal, firstAllowed);
                    disjunct.ConjunctStatements.Add(conjunct);

                    // The flag passed to each block is true for every block except the last, so
                    // the current last block is switched to true before the new one is appended
                    // with false.
                    if (OrItems.Any())
                    {
                        OrItems.Last().Update(true);
                    }

                    OrItems.Add(new JsonEditOrBlockViewModel(Host, this, disjunct, _availableAddresses, false));
                }).DisposeWith(d);

                // Free-text edits: blank or whitespace input becomes an empty string before the
                // expression is validated and stored.
                this.WhenAnyValue(x => x.InternalValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized)
                    {
                        return;
                    }

                    valueUpdating = true;
                    var parameter = Host.GetEventProperty(Key, PropertyKey);
                    var expression = string.Empty;
                    if (!string.IsNullOrWhiteSpace(x))
                    {
                        expression = x;
                    }

                    // Validation may rewrite the expression; the parameter is only assigned when
                    // ValidateScaled accepts the result, but a refresh is requested in either
                    // case.
                    expression = ConditionalExpressionParser.ValidateConditionalExpression(parameter, Host.CurrentData, expression);
                    if (parameter.ValidateScaled(Host.CurrentData, expression, out var newValueString))
                    {
                        parameter.ValueScaled = newValueString;
                    }

                    valueUpdating = false;
                    Host.RequestRefresh();
                }).DisposeWith(d);

                // A null compare value becomes NaN, which skips conversion and writing, yet still
                // clears the flag and requests a refresh.
                this.WhenAnyValue(x => x.CompareValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized)
                    {
                        return;
                    }

                    valueUpdating = true;
                    var value = double.NaN;
                    if (x != null)
                    {
                        value = decimal.ToDouble(x.Value);
                    }

                    var parameter = Host.GetEventProperty(Key, PropertyKey);
                    if (!double.IsNaN(value) && inputSignalParam != null)
                    {
                        // The view works in the display unit, so the value is brought back to the
                        // default unit before it is validated and turned into a raw value.
                        value = (double)Host.ConvertToDefaultUnit(inputSignalParam, value)!;
                        try
                        {
                            if (inputSignalParam.ValidateScaled(Host.CurrentData, value, out double scaledValue))
                            {
                                dynamic rawValue = inputSignalParam.ToRaw(scaledValue);
                                string valString;
                                switch (inputSignalParam.Type)
                                {
                                    case ParameterType.Int:
                                        // An int raw value is written as an unsigned integer; a
                                        // negative raw value makes Convert.ChangeType throw
                                        // OverflowException, which the catch below absorbs.
                                        valString = ((uint)Convert.ChangeType(rawValue, typeof(uint)))
                                            .ToString(CultureInfo.InvariantCulture);
                                        break;
                                    case ParameterType.Float:
                                        var tempFloat = (float)Convert.ChangeType(rawValue, typeof(float));
                                        // A whole float keeps one decimal so it still reads as a
                                        // float, for example 5 becomes "5.0", while 2.25 is
                                        // written as "2.25" through G9.
                                        var floatIsInt = tempFloat % 1 == 0;
                                        valString = floatIsInt ? tempFloat.ToString("F1", CultureInfo.InvariantCulture)
                                            : tempFloat.ToString("G9", CultureInfo.InvariantCulture);
                                        break;
                                    default:
                                        throw new NotSupportedException();
                                }

                                // The rebuilt expression holds exactly one condition, made from
                                // the signal and operator cached by the last refresh and the new
                                // raw value, so any other conditions in the stored string are
                                // dropped.
                                var disjunct = new DisjunctStatement();
                                var conjunct = new ConjunctStatement(_inputSignal, _operand, valString);
                                disjunct.ConjunctStatements.Add(conjunct);
                                var expression = new ConditionalExpression { DisjunctStatements = { disjunct } }.ToString();
                                var updatedExpression = ConditionalExpressionParser.ValidateConditionalExpression(parameter, Host.CurrentData, expression);
                                if (parameter.ValidateScaled(Host.CurrentData, updatedExpression, out var newConvertedValue))
                                {
                                    parameter.ValueScaled = newConvertedValue;
                                }
                            }
                        }
                        catch (OverflowException)
                        {
                        }
                    }

                    valueUpdating = false;
                    Host.RequestRefresh();

                }).DisposeWith(d);

                // InputSignalValue is an index into _inputSignalValues, not the value itself.
                this.WhenAnyValue(x => x.InputSignalValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized)
                    {
                        return;
                    }

                    valueUpdating = true;
                    var val = _inputSignalValues[x];
                    var parameter = Host.GetEventProperty(Key, PropertyKey);
                    // Only parameter-type addresses whose address equals the chosen value qualify;
                    // when none matches, nothing is written.
                    var addrData = _availableAddresses.FirstOrDefault(addrData =>
                        addrData.Type == AddressDataType.Parameter && addrData.Address == val);
                    if (addrData != null)
                    {
                        var updatedDisjunct = new DisjunctStatement();
                        // Keeps the operator and compare string cached by the last refresh and
                        // replaces only the variable with the chosen signal.
                        var conjunct = new ConjunctStatement(addrData.GetJsonValue(), _operand, _compareValue);
                        updatedDisjunct.ConjunctStatements.Add(conjunct);
                        var expression = new ConditionalExpression { DisjunctStatements = { updatedDisjunct } }.ToString();
                        var updatedExpression = ConditionalExpressionParser.ValidateConditionalExpression(parameter, Host.CurrentData, expression);
                        if (parameter.ValidateScaled(Host.CurrentData, updatedExpression, out var newValueString))
                        {
                            parameter.ValueScaled = newValueString;
                        }
                    }

                    valueUpdating = false;
                    Host.RequestRefresh();

                }).DisposeWith(d);

                initialized = true;
            });
        }

        /// <summary>
        /// Skips while already refreshing or while a handler holds valueUpdating; handlers clear
        /// that flag before calling RequestRefresh, so the refresh they request is not blocked by
        /// it.
        /// </summary>
        public override void OnRefresh()
        {
            if (isRefreshing || valueUpdating)
            {
                return;
            }

            isRefreshing = true;
            var parameter = Host.GetEventProperty(Key, PropertyKey);
            var evt = Host.GetEvent(Key);
            // The display type is cast directly, so this view model expects the property's display
            // type to be DisplayTypeJsonEdit.
            var jsonEdit = (DisplayTypeJsonEdit)parameter.DisplayType;
            EventType = evt.EventType;
            if (evt.EventType == EventType.SimpleCompareValue)
            {
                Header = Host.GetResource(jsonEdit.SimpleCompareValue!.NameKey);
                // A missing comment key becomes an empty key, and a blank resource sets Comment to
                // null rather than an empty string.
                var comment = Host.GetResource(jsonEdit.SimpleCompareValue.CommentKey ?? string.Empty);
                Comment = !string.IsNullOrWhiteSpace(comment) ? comment : null;
                var jString = (string)parameter.ValueScaled;
                var temp = string.Empty;
                if (!string.IsNullOrWhiteSpace(jString))
                {
                    temp = jString;
                }

                // A blank stored value is parsed as an empty string.
                var conditionalExpression = ConditionalExpressionParser.ParseConditionalString(temp);
                _availableAddresses = AddressLookupUtility.GetAllowedData(Host.Product, Host.Product.CurrentVersion, Host.Language, AllowedTypes);
                // The simple compare mode reads only the first condition of the first OR block.
                var conjunct = conditionalExpression.DisjunctStatements.First().ConjunctStatements.First();
                var available = _availableAddresses;
                _inputSignal = conjunct.Variable;
                _compareValue = conjunct.CompareValue;
                _operand = conjunct.Operator;
                // Signals are matched by their JSON text with an invariant comparison; an
                // unmatched signal is logged and then thrown.
                var addrData = available.FirstOrDefault(x => string.Equals(x.GetJsonValue(), _inputSignal, StringComparison.InvariantCulture));
                if (addrData == null)
                {
                    var errorMessage = $"Defined input signal for first condition in a simple compare value event type is not a float or int type and cannot be accessed for event: {Key} - {PropertyKey}";
                    LogHost.Log<JsonEditViewModel>(this).Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                // For an event address, EventAddress selects the event's parameter in the current
                // version and Address selects the property within that event.
                if (addrData.Type == AddressDataType.Event)
                {
                    var eventAddr = (EventAddressData)addrData;
                    var eventId = eventAddr.EventAddress;
                    var eventPropId = eventAddr.Address;
                    var evnt = Host.Product.Versions[Host.Product.CurrentVersion].Parameters.First(x => x.Id == eventId);
                    var prop = Host.GetEvent(evnt.Key).Properties.First(x => x.Id == eventPropId);
                    inputSignalParam = prop;
                }
                else
                {
                    var paramAddr = (ParameterAddressData)addrData;
                    var paramId = paramAddr.Address;
                    var param = Host.Product.Versions[Host.Product.CurrentVersion].Parameters.First(x => x.Id == paramId);
                    inputSignalParam = param;
                }

                UnitString = Host.TryGetDisplayUnitString(inputSignalParam);
                Host.CalcDisplayIncrementAndPrecision(inputSignalParam, out var increment, out var dp);
                Increment = Convert.ToDecimal(increment);
                DecimalPlaces = dp;

                var paramMin = inputSignalParam.Min;
                var paramMax = inputSignalParam.Max;
                // The raw limits are scaled first and then converted to the display unit, so the
                // view's range matches what it shows.
                Minimum = Convert.ToDecimal((double)Host.ConvertForDisplay(inputSignalParam, inputSignalParam.ToScaled(paramMin)));
                Maximum = Convert.ToDecimal((double)Host.ConvertForDisplay(inputSignalParam, inputSignalParam.ToScaled(paramMax)));
                IsEnabled = parameter is { IsReadOnly: false, IsEnabled: true };

                // The cached compare string is a raw value scaled as raw × Scale + Offset and then
                // rounded; for example "250" with Scale 0.1 and Offset -40 gives 25 − 40 = −15.
                var convertedValue = PrecisionRounder.Round(
                    (double.Parse(_compareValue, CultureInfo.InvariantCulture) * inputSignalParam.Scale) + inputSignalParam.Offset,
                    inputSignalParam.Resolution, inputSignalParam.Increment);

                // The value goes to the display unit and back to the default unit, is rounded
                // there, and is converted for display again, so the rounding happens in the
                // default unit.
                convertedValue = (double)Host.ConvertForDisplay(inputSignalParam, convertedValue)!;
                convertedValue = (double)Host.ConvertToDefaultUnit(inputSignalParam, convertedValue)!;
                var defaultRounded = PrecisionRounder.Round((double)convertedValue, inputSignalParam.Resolution,
                    inputSignalParam.Increment);

                var defaultValue = (double)Host.ConvertForDisplay(inputSignalParam, defaultRounded)!;
                decimal defaultDecimal = Convert.ToDecimal(defaultValue);
                SetViewCompareValueSubject.OnNext(defaultDecimal);
                isRefreshing = false;
            }
            else if (evt.EventType == EventType.SimpleInputSignal)
            {
                Header = Host.GetResource(jsonEdit.SimpleInputSignal!.NameKey);
                var comment = Host.GetResource(jsonEdit.SimpleInputSignal.CommentKey ?? string.Empty);
                Comment = !string.IsNullOrWhiteSpace(comment) ? comment : null;
                var jString = (string)parameter.ValueScaled;
                var temp = string.Empty;
                if (!string.IsNullOrWhiteSpace(jString))
                {
                    temp = jString;
                }

                var conditionalExpression = ConditionalExpressionParser.ParseConditionalString(temp);
                _availableAddresses = AddressLookupUtility.GetAllowedData(Host.Product, Host.Product.CurrentVersion, Host.Language, AllowedTypes);
                var conjunct = conditionalExpression.DisjunctStatements.First().ConjunctStatements.First();
                var available = _availableAddresses;
                _inputSignal = conjunct.Variable;
                _compareValue = conjunct.CompareValue;
                _operand = conjunct.Operator;
                List<string> inputSignals = new();
                List<int> inputSignalValues = new();
                // The value map is picked by name from the current data; each entry pairs a
                // resource key, shown as text, with a value converted to int.
                var valMap = ((Dictionary<string, Dictionary<string, object>>)Host.CurrentData.ValueMap())[jsonEdit.SimpleInputSignal.ValueMap];
                var addrData = available.FirstOrDefault(x => string.Equals(x.GetJsonValue(), _inputSignal, StringComparison.InvariantCulture));
                if (addrData == null)
                {
                    var errorMessage = $"Defined input signal for first condition in a simple input signal event type is not a float or int type and cannot be accessed for event: {Key} - {PropertyKey}";
                    LogHost.Log<JsonEditViewModel>(this).Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                // Both lists are filled in one pass over the dictionary, which keeps label and
                // value at the same index.
                foreach (var val in valMap)
                {
                    inputSignals.Add(Host.GetResource(val.Key));
                    inputSignalValues.Add(Convert.ToInt32(val.Value));
                }

                InputSignals = new ObservableCollection<string>(inputSignals);
                _inputSignalValues = inputSignalValues.ToArray();
                // This mode casts the signal's address straight to a parameter address.
                var paramAddr = (ParameterAddressData)addrData;
                var paramId = paramAddr.Address;
                var param = Host.Product.Versions[Host.Product.CurrentVersion].Parameters.First(x => x.Id == paramId);
                inputSignalParam = param;
                var inputId = inputSignalParam.Id;
                // The selected index is the position of the signal parameter's id among the value
                // map values; an absent id gives -1, which is pushed unchanged.
                var inputSignalIndex = Array.IndexOf(_inputSignalValues, inputId);
                IsEnabled = parameter is { IsReadOnly: false, IsEnabled: true };
                SetViewInputSignalValueSubject.OnNext(inputSignalIndex);
                isRefreshing = false;
            }
            else
            {
                // Every other event type uses the full OR/AND editor with its own header, comment
                // and button texts.
                Header = Host.GetResource(parameter.NameKey);
                var comment = Host.GetResource(parameter.CommentKey ?? string.Empty);
                Comment = !string.IsNullOrWhiteSpace(comment) ? comment : null;
                IsEnabled = parameter is { IsReadOnly: false, IsEnabled: true };
                SaveButtonText = "Save";
                CancelButtonText = "Cancel";
                var jString = (string)parameter.ValueScaled;
                var temp = string.Empty;
                if (!string.IsNullOrWhiteSpace(jString))
                {
                    temp = jString;
                }

                var conditionalExpression = ConditionalExpressionParser.ParseConditionalString(temp);
                _availableAddresses = AddressLookupUtility.GetAllowedData(Host.Product, Host.Product.CurrentVersion, Host.Language, AllowedTypes);
                // The collection is cleared and then replaced with a new instance, and the
                // reactive property tells the view about the new one.
                OrItems.Clear();
                OrItems = new ObservableCollection<JsonEditOrBlockViewModel>();
                for (int i = 0; i < conditionalExpression.DisjunctStatements.Count; i++)
                {
                    var disjunctStatement = conditionalExpression.DisjunctStatements[i];
                    // With three OR statements, the blocks receive the flags true, true, false.
                    if (i == conditionalExpression.DisjunctStatements.Count - 1)
                    {
                        OrItems.Add(new JsonEditOrBlockViewModel(Host, this, disjunctStatement, _availableAddresses, false));
                        break;
                    }

                    OrItems.Add(new JsonEditOrBlockViewModel(Host, this, disjunctStatement, _availableAddresses, true));
                }

                isRefreshing = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread. After the removal the new last block gets false; when no blocks
        /// remain, nothing is updated.
        /// </summary>
        public void RemoveOrStatement(JsonEditOrBlockViewModel item)
        {
            Dispatcher.UIThread.Invoke(() =>
            {
                OrItems.Remove(item);
                if (OrItems.Any())
                {
                    OrItems.Last().Update(false);
                }
            });
        }

        /// <summary>
        /// Builds an expression from the blocks in their displayed order without writing it to the
        /// parameter.
        /// </summary>
        public ConditionalExpression GenerateExpression()
        {
            var expression = new ConditionalExpression();
            expression.DisjunctStatements.AddRange(OrItems.Select(x => x.GenerateStatement()));
            return expression;
        }
    }
}
