/*
 * Enumerations for the generated model. ParameterType's numeric position is written by
 * Product.GenerateConfiguration as a type code (Bool 0, Int 1, Event 5), while Platform and
 * ProductId are written there by name.
 */
namespace Generated;

public enum Platform { TgMini }

public enum ProductId { Cp500, PririLio200 }

public enum ParameterType { Bool, Int, Float, String, CborRadioMsg, Event, Matrix }

public enum ViewType
{
    Toggle, NumericUpDown, NumericUpDownCheckbox, Dropdown, UnitDropdown, Entry, PinControl, TransducerUpDown,
    EngineDropdown, DropdownInput, CheckboxList, TimeOfDay, JsonEdit, ActionEdit, Event,
    Header, TextBlock, OptionList, Exists, ExistsCommon, ProcessToggle, Default
}

/// <summary>
/// Each display type passes one of these to ViewBase: toggles ValueMap, unit dropdowns Reference,
/// and numeric and transducer up-downs MinMax.
/// </summary>
public enum ValueRangeType { Reference, ValueMap, MinMax, None }

public enum EventType { Complex, SimpleCompareValue, SimpleInputSignal }

public enum Language { eng_US }

public enum DataLogType { Message }

public enum ValidatorType
{
    NotifyOnlyValidator, ThrottleRangeValidator, WhenEqualValidator, PinValidator, TransducerUnitValidator,
    TransducerMaValidator, ShowIndicatorValidator, ManualMaintainValidator, SetValueWhenValidator
}

public enum IndicatorIconType { Info, Warn, Error }
