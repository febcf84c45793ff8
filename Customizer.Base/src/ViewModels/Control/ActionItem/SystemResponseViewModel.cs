/*
 * Edits a system-response action that carries a single choice. The constructor lists the options
 * from the current product version's value map named by SystemResponseMap. It preselects the
 * option whose value equals the stored id and looks up the title and comment for the id property.
 * GenerateResult writes the chosen option's value back as id next to the action type key.
 */
using Customizer.Interfaces;
using Customizer.Models;
using Generated;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Customizer.ViewModels.Control.ActionItem;

public sealed class SystemResponseViewModel : ViewModelBase, IActionItemViewModel
{
    private ActionEditItemViewModel _parent;
    private int _actionTypeKey;

    /// <summary>
    /// Index-aligned with ShutdownBehaviorCollection; maps the selected list position back to the
    /// value stored in JSON.
    /// </summary>
    private int[] _shutdownBehaviorValues = Array.Empty<int>();

    [Reactive] public ObservableCollection<EventTemplateStringModel> ShutdownBehaviorCollection { get; private set; }

    [Reactive] public int ShutdownBehaviorIndex { get; set; }

    [Reactive] public string ShutdownBehaviorTitle { get; private set; }

    [Reactive] public string ShutdownBehaviorComment { get; private set; }

    public IProductHost Host { get; }

    public SystemResponseViewModel(IProductHost host, ActionEditItemViewModel parent,
       ActionEditType actionType, JsonElement data, int actionTypeKey) : base("SystemResponseViewModel")
    {
        Host = host;

        _parent = parent;
        _actionTypeKey = actionTypeKey;

        {
            List<EventTemplateStringModel> items = [];
            List<int> keys = [];

            foreach (var kvp in Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[actionType.Args.SystemResponseMap])
            {
                items.Add(new EventTemplateStringModel(Host.GetResource(kvp.Key)));
                keys.Add(Convert.ToInt32(kvp.Value));
            }

            ShutdownBehaviorCollection = new ObservableCollection<EventTemplateStringModel>(items);
            _shutdownBehaviorValues = keys.ToArray();

            // find index
            var id = data.GetProperty("id").GetInt32();

            var idx = 0;
            // An id that is not among the map values leaves the first option selected. For
            // example, 9 with values [1, 2] gives index 0, so saving writes 1 rather than 9.
            var findIdx = Array.IndexOf(_shutdownBehaviorValues, id);
            if (findIdx >= 0)
            {
                idx = findIdx;
            }

            ShutdownBehaviorIndex = idx;
        }

        {
            // The resource entry is keyed by the JSON property name id, not by a behavior-specific
            // name.
            var shutdownBehaviorTitleKey = actionType.PropResources?["id"].NameKey;
            var shutdownBehaviorCommentKey = actionType.PropResources?["id"].CommentKey;

            ShutdownBehaviorTitle = shutdownBehaviorTitleKey == null ? string.Empty : Host.GetResource(shutdownBehaviorTitleKey);
            ShutdownBehaviorComment = shutdownBehaviorCommentKey == null ? string.Empty : Host.GetResource(shutdownBehaviorCommentKey);
        }
    }

    public string GenerateResult()
    {
        var result = new
        {
            type = _actionTypeKey,
            id = _shutdownBehaviorValues[ShutdownBehaviorIndex],
        };

        var json = JsonSerializer.Serialize(result, new JsonSerializerOptions(JsonSerializerOptions.Default) { WriteIndented = false, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, });

        return json;
    }
}
