/*
 * Edits one fault action. The constructor reads spn, fmi and led from a stored JSON object and
 * looks up display titles and comments through the host's resources. It also builds the LED state
 * choices from the current product version's value map. The view edits SpnValue, FmiValue and
 * LedStateIndex, and GenerateResult turns them back into a compact JSON object tagged with the
 * action type key.
 */
using Customizer.Interfaces;
using Customizer.Models;
using Generated;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Customizer.ViewModels.Control.ActionItem;

public sealed class FaultViewModel : ViewModelBase, IActionItemViewModel
{
    private ActionEditItemViewModel _parent;
    private int _actionTypeKey;

    /// <summary>
    /// Kept parallel to LedStateCollection: entry i holds the numeric value written for the item
    /// shown at position i, so LedStateIndex selects from both.
    /// </summary>
    private int[] _ledStateValues = Array.Empty<int>();

    [Reactive] public ObservableCollection<EventTemplateStringModel> LedStateCollection { get; private set; }

    [Reactive] public int LedStateIndex { get; set; }

    [Reactive] public string LedTitle { get; private set; }

    [Reactive] public string LedComment { get; private set; }

    [Reactive] public decimal? SpnValue { get; set; }

    [Reactive] public string SpnTitle { get; private set; }

    [Reactive] public string SpnComment { get; private set; }


    [Reactive] public decimal? FmiValue { get; set; }

    [Reactive] public string FmiTitle { get; private set; }

    [Reactive] public string FmiComment { get; private set; }

    public IProductHost Host { get; }

    public FaultViewModel(IProductHost host, ActionEditItemViewModel parent,
       ActionEditType actionType, JsonElement data, int actionTypeKey) : base("FaultViewModel")
    {
        Host = host;

        _parent = parent;
        _actionTypeKey = actionTypeKey;

        {
            // GetProperty throws if spn is absent, and GetUInt32 throws if the number is negative,
            // fractional or above UInt32.MaxValue.
            var spn = data.GetProperty("spn").GetUInt32();
            SpnValue = spn;

            // If PropResources is null, both keys are null and the labels fall back to empty
            // strings instead of a resource lookup.
            var spnTitleKey = actionType.PropResources?["spn"].NameKey;
            var spnCommentKey = actionType.PropResources?["spn"].CommentKey;

            SpnTitle = spnTitleKey == null ? string.Empty : Host.GetResource(spnTitleKey);
            SpnComment = spnCommentKey == null ? string.Empty : Host.GetResource(spnCommentKey);
        }

        {
            // GetByte limits fmi to 0–255, so a larger stored value throws here.
            var fmi = data.GetProperty("fmi").GetByte();
            FmiValue = fmi;

            var fmiTitleKey = actionType.PropResources?["fmi"].NameKey;
            var fmiCommentKey = actionType.PropResources?["fmi"].CommentKey;

            FmiTitle = fmiTitleKey == null ? string.Empty : Host.GetResource(fmiTitleKey);
            FmiComment = fmiCommentKey == null ? string.Empty : Host.GetResource(fmiCommentKey);
        }

        {
            List<EventTemplateStringModel> items = [];
            List<int> keys = [];

            // Each map entry gives a resource key for the label and a value for the output; items
            // and keys are filled in the same order to keep positions aligned.
            foreach (var kvp in Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[actionType.Args.LedStateMap])
            {
                items.Add(new EventTemplateStringModel(Host.GetResource(kvp.Key)));
                keys.Add(Convert.ToInt32(kvp.Value));
            }

            LedStateCollection = new ObservableCollection<EventTemplateStringModel>(items);
            _ledStateValues = keys.ToArray();

            // find index
            var led = data.GetProperty("led").GetInt32();

            var idx = 0;
            // Example: with values [0, 2, 5], led 5 selects index 2, while led 3 is not found and
            // the selection falls back to the first entry.
            var findIdx = Array.IndexOf(_ledStateValues, led);
            if (findIdx >= 0)
            {
                idx = findIdx;
            }

            LedStateIndex = idx;
        }

        {
            var ledTitleKey = actionType.PropResources?["led"].NameKey;
            var ledCommentKey = actionType.PropResources?["led"].CommentKey;

            LedTitle = ledTitleKey == null ? string.Empty : Host.GetResource(ledTitleKey);
            LedComment = ledCommentKey == null ? string.Empty : Host.GetResource(ledCommentKey);
        }
    }

    public string GenerateResult()
    {
        var result = new
        {
            type = _actionTypeKey,
            spn = Convert.ToUInt32(SpnValue!.Value),
            fmi = Convert.ToByte(FmiValue!.Value),
            led = _ledStateValues[LedStateIndex],
        };

        // Property names are kept as declared and in declaration order, giving for example
        // {"type":7,"spn":100,"fmi":3,"led":2}.
        var json = JsonSerializer.Serialize(result, new JsonSerializerOptions(JsonSerializerOptions.Default) { WriteIndented = false, });

        return json;
    }
}
