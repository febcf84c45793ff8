/*
 * Holds the display range, labels and current value of one simulated device parameter, and turns
 * that value into device commands. Initialize reads the parameter named by Key from a Product and
 * chooses dropdown items, toggle on/off values or a plain numeric range from its display type.
 * RegisterValueUpdate maps SelectedIndex onto Value and flags the current message for resending
 * whenever Value changes. CreateMessage builds that message, whose callbacks send the value or
 * restore the original, so changes before CreateMessage flag nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Customizer.Services;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.DeviceConnect;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.Models;

public class SimulatorValueProvider : ReactiveObject
{
	[Reactive]
	public bool Enabled { get; private set; }
	[Reactive]
	public double Minimum { get; private set; }
	[Reactive]
	public double Maximum { get; private set; }
	[Reactive]
	public double Increment { get; private set; }
	[Reactive]
	public int DecimalPlaces { get; private set; }
	[Reactive]
	public string UnitString { get; private set; }
	[Reactive]
	public string Header { get; private set; }
	[Reactive]
	public double Value { get; set; }
	[Reactive]
	public string PositiveLabel { get; private set; }
	[Reactive]
	public string NegativeLabel { get; private set; }
	[Reactive]
	public double OnValue { get; private set; }
	[Reactive]
	public double OffValue { get; private set; }
	[Reactive]
	public int SelectedIndex { get; set; }
	[Reactive]
	public ObservableCollection<string> Items { get; private set; }
	[Reactive]
	public List<double> ItemScaledValues { get; private set; }
	public string Key { get; private set; }

	private SimulatorUsbMessage _message;
	
	/// <summary>
	/// Until Initialize succeeds, these defaults give a 0 to 100 range stepped by 1 with no
	/// selection, and Enabled stays false.
	/// </summary>
	public SimulatorValueProvider(string key, string defaultHeader)
	{
		Maximum = 100;
		Increment = 1;
		UnitString = "";
		Header = defaultHeader;
		SelectedIndex = -1;
		Items = new ObservableCollection<string>();
		ItemScaledValues = new List<double>();
		Key = key;
	}
	

	
	/// <summary>
	/// When product is null or has no parameter for Key, this sets Enabled false and returns,
	/// leaving every other property as it was.
	/// </summary>
	public void Initialize(Product product)
	{
		var key = Key;
		if (product == null)
		{
			Enabled = false;
			return;
		}

		if (!product.TryGetParameterByKey(key, out var param) || param == null)
		{
			Enabled = false;
			return;
		}
		

		var lang = Language.eng_US;
		product.TryGetResource(lang, param.NameKey, out var result);
		Header = result;
		UnitString = product.TryGetDisplayUnitString(lang, param);
		
		// Min and Max are scaled first and then converted for display, so Minimum and Maximum
		// share units with Increment and DecimalPlaces.
		var minValue = (double)param.ToScaled(param.Min);
		var maxValue = (double)param.ToScaled(param.Max);
		product.CalcDisplayIncrementAndPrecision(param, out var displayIncrement, out var displayPrecision);
		Increment = displayIncrement;
		DecimalPlaces = displayPrecision;
		
		var min = (double)product.ConvertForDisplay(param, minValue);
		Minimum = min;
		var max = (double)product.ConvertForDisplay(param, maxValue);
		Maximum = max;

		var displayType = param.DisplayType?.Type ?? ViewType.Default;
		switch (displayType)
		{
			case ViewType.Dropdown:
			{
				var dropdown = (DisplayTypeDropdown)param.DisplayType;
				var items = new List<string>();
				var scaledValuesOfTheItems = new List<double>();
				// The value map of the current version is indexed by the map name from the display
				// type, and each entry pairs a resource key with a raw value.
				var valueMap = (Dictionary<string, Dictionary<string, object>>)product.Versions[product.CurrentVersion].ValueMap();
				var itemsPairs = valueMap[dropdown.ValueMap];
				foreach (var pair in itemsPairs)
				{
					items.Add(product.GetResource(lang, pair.Key));
					scaledValuesOfTheItems.Add((double)param.ToScaled(Convert.ToUInt32(pair.Value)));
				}
				
				// Items and ItemScaledValues are filled in the same loop, so index i in one
				// matches index i in the other, and the first entry starts selected.
				Items = new ObservableCollection<string>(items);
				ItemScaledValues = scaledValuesOfTheItems;
				SelectedIndex = 0;
				Value = ItemScaledValues.First();
				break;
			}
			case ViewType.Toggle:
			{
				var toggle = (DisplayTypeToggle)param.DisplayType;
				var valueMap = (Dictionary<string, Dictionary<string, object>>)product.Versions[product.CurrentVersion].ValueMap();
				var itemsPairs = valueMap[toggle.ValueMap];
				// Only the first two entries are used: the first gives the off label and value,
				// the second the on ones, and the break skips the rest. For a map {Off: 0, On: 1},
				// OffValue is ToScaled(0) and OnValue is ToScaled(1).
				if (itemsPairs.Count < 2)
					throw new InvalidOperationException("Toggle display type requires at least two values in the value map.");
				for (int i = 0; i < itemsPairs.Count; i++)
				{
					var itemPair = itemsPairs.ElementAt(i);
					if (i == 0)
					{
						NegativeLabel = product.GetResource(lang, itemPair.Key);
						OffValue = (double)param.ToScaled(Convert.ToUInt32(itemPair.Value));
					}
					else
					{
						PositiveLabel = product.GetResource(lang, itemPair.Key);
						OnValue = (double)param.ToScaled(Convert.ToUInt32(itemPair.Value));
						break;
					}
				}
				Value = OffValue;
				break;
			}
			default:
				Value = Minimum;
				break;
		}
		
		// Reached only when the chosen branch finishes without throwing.
		Enabled = true;
	}

	public void RegisterValueUpdate(CompositeDisposable d)
	{
		// The message is built with autoShouldUpdate false, so this subscription is what marks it
		// for resending after each Value change.
		this.WhenAnyValue(x => x.Value)
			.Subscribe(x =>
			{
				if (_message != null)
				{
					_message.ShouldUpdate = true;
				}
			})
			.DisposeWith(d);
		
		// An index of -1, the default, or any index past the list is ignored. A valid index copies
		// its scaled value into Value, which then fires the subscription above.
		this.WhenAnyValue(x => x.SelectedIndex)
			.Subscribe(x =>
			{
				if (!Items.Any() || !ItemScaledValues.Any())
					return;
				
				if (x < 0 || x >= Items.Count)
					return;
				
				Value = ItemScaledValues[x];
			})
			.DisposeWith(d);
	}

	/// <summary>
	/// The first callback sends the current Value to the device and the second restores the
	/// parameter's original value. Each call replaces the message that Value changes flag.
	/// </summary>
	public SimulatorUsbMessage CreateMessage(TimeSpan interval, IDeviceLink _deviceLink, Product _product, IScheduler mainThreadScheduler)
	{
		_message = new SimulatorUsbMessage(
			Key,
			interval,
			msg =>
			{
				if (_deviceLink == null || _product == null || msg.IsResetting)
					return;
				var param = _product.GetParameter(msg.Key);
				// Value is converted back from display units to the parameter's default unit
				// before validation.
				var rawValue = (double)_product.ConvertToDefaultUnit(param, Value);
				
				if(msg.IsResetting)
					return;
				
				string rawValueString;
				try
				{
					// ValueScaled is written only when validation passes and the value differs, so
					// GetRawAsString below may still return the earlier raw value.
					if (param.ValidateScaled(_product.Versions[_product.CurrentVersion], rawValue, out var v))
					{
						if (param.ValueScaled != v)
							param.ValueScaled = v;
					}
				}
				catch (OverflowException)
				{
					//default status (not an error) for signed and unsigned parameters
				}

				rawValueString = param.GetRawAsString();
				
				var json = $"{{\"cmd\": 16, \"data\": [{{\"id\": {param.Id}, \"v\": {rawValueString}, \"t\": 65535, \"p\": 3}}]}}";
				var cmd = CmdFactory.FromJson(json);
				// IsResetting is checked again because a reset can start after the command is
				// queued but before it runs.
				mainThreadScheduler.ScheduleAsync(async (s, ct) =>
				{
					if (msg.IsResetting)
						return;
					await _deviceLink.ExecuteCommand(cmd);
				});
			},
			msg =>
			{
				if (_deviceLink == null || _product == null)
					return;
				
				var param = _product.GetParameter(msg.Key);
				// When no original value is stored, the current ValueScaled is sent as it is.
				if(param.TryGetOriginalValue(out var valueOriginal) && valueOriginal != null)
					param.ValueScaled = valueOriginal;
				var rawValueString = param.GetRawAsString();
				var json = $"{{\"cmd\": 16, \"data\": [{{\"id\": {param.Id}, \"v\": {rawValueString}, \"t\": 0, \"p\": 3}}]}}";
				var cmd = CmdFactory.FromJson(json);
				mainThreadScheduler.ScheduleAsync(async (s, ct) =>
				{
					await _deviceLink.ExecuteCommand(cmd);
				});
			},
			autoShouldUpdate:false
			);
		return _message;
	}
	
}
