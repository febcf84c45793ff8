/*
 * Edits a UI banner action made of a message type and a text. The constructor fills the message
 * type list from the current product version's value map and selects the entry whose value matches
 * the stored msgType. It copies val into Value and looks up the labels for both properties through
 * the host. GenerateResult writes type, msgType and val back as one-line JSON.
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

public sealed class UiBannerViewModel : ViewModelBase, IActionItemViewModel
{
    private ActionEditItemViewModel _parent;
    private int _actionTypeKey;

    /// <summary>
    /// Holds, at each list position, the numeric msgType written for that MessageTypeCollection
    /// entry.
    /// </summary>
    private int[] _messageTypeValues = Array.Empty<int>();

    [Reactive] public ObservableCollection<EventTemplateStringModel> MessageTypeCollection { get; private set; }

    [Reactive] public int MessageTypeIndex { get; set; }

    [Reactive] public string MessageTypeTitle { get; private set; }

    [Reactive] public string MessageTypeComment { get; private set; }

    [Reactive] public string Value { get; set; }

    [Reactive] public string MessageTitle { get; private set; }

    [Reactive] public string MessageComment { get; private set; }

    public IProductHost Host { get; }

    public UiBannerViewModel(IProductHost host, ActionEditItemViewModel parent,
       ActionEditType actionType, JsonElement data, int actionTypeKey) : base("UiBannerViewModel")
    {
        Host = host;

        _parent = parent;
        _actionTypeKey = actionTypeKey;

        {
            List<EventTemplateStringModel> items = [];
            List<int> keys = [];

            // Each entry supplies a resource key shown as the label and a value converted to int;
            // both lists grow together so their positions line up.
            foreach (var kvp in Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[actionType.Args.MessageTypeMap])
            {
                items.Add(new EventTemplateStringModel(Host.GetResource(kvp.Key)));
                keys.Add(Convert.ToInt32(kvp.Value));
            }

            MessageTypeCollection = new ObservableCollection<EventTemplateStringModel>(items);
            _messageTypeValues = keys.ToArray();

            // find index
            var msgType = data.GetProperty("msgType").GetInt32();

            var idx = 0;
            // If msgType is not in the map, the first type is preselected; with values [10, 20]
            // and msgType 20, the index becomes 1.
            var findIdx = Array.IndexOf(_messageTypeValues, msgType);
            if (findIdx >= 0)
            {
                idx = findIdx;
            }

            MessageTypeIndex = idx;
        }

        {
            var msgTypeTitleKey = actionType.PropResources?["msgType"].NameKey;
            var msgTypeCommentKey = actionType.PropResources?["msgType"].CommentKey;

            MessageTypeTitle = msgTypeTitleKey == null ? string.Empty : Host.GetResource(msgTypeTitleKey);
            MessageTypeComment = msgTypeCommentKey == null ? string.Empty : Host.GetResource(msgTypeCommentKey);
        }

        {
            // GetString throws unless val is a JSON string or null; a JSON null yields null, which
            // is replaced so the loaded Value is an empty string.
            var valueStr = data.GetProperty("val").GetString();
            Value = valueStr ?? string.Empty;

            var valueTitleKey = actionType.PropResources?["val"].NameKey;
            var valueCommentKey = actionType.PropResources?["val"].CommentKey;

            MessageTitle = valueTitleKey == null ? string.Empty : Host.GetResource(valueTitleKey);
            MessageComment = valueCommentKey == null ? string.Empty : Host.GetResource(valueCommentKey);
        }
    }

    public string GenerateResult()
    {
        var result = new
        {
            type = _actionTypeKey,
            msgType = _messageTypeValues[MessageTypeIndex],
            val = Value,
        };

        // The relaxed encoder leaves non-ASCII message text and characters like < or & unescaped
        // in the JSON; quotes and control characters are still escaped.
        var json = JsonSerializer.Serialize(result, new JsonSerializerOptions(JsonSerializerOptions.Default) { WriteIndented = false, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, });

        return json;
    }
}
