/*
 * A view model for one action entry inside an action edit section, holding the editor view model
 * for that action's kind. Either constructor picks the editor by matching the type key string
 * against five known keys. The first constructor builds default JSON for a brand new entry, and
 * the second passes in JSON that already exists. The header text and the event type come from the
 * host and the parent section. Removal and result generation both go through the parent: removal
 * asks the parent to drop this item, and the parent gathers each item's result text.
 */
using Avalonia.Collections;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Extensions;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Windows.Input;
using Generated;
using Customizer.Interfaces;
using Customizer.ViewModels.Control.ActionItem;

namespace Customizer.ViewModels.Control
{
    public sealed class ActionEditItemViewModel : ViewModelBase
    {
        private readonly ActionEditSectionViewModel _parent;

        [Reactive] public IActionItemViewModel? ContentViewModel { get; private set; }

        [Reactive] public string Header { get; private set; }

        [Reactive] public EventType EventType { get; private set; }

        public ICommand RemoveCommand { get; private set; }

        public IProductHost Host { get; }

        /// <summary>
        /// Constructor for a new entry. It builds default JSON whose "type" field holds
        /// actionTypeKey, so the editor starts from the same shape it would get when loading saved
        /// data.
        /// </summary>
        public ActionEditItemViewModel(IProductHost host, ActionEditSectionViewModel parent, string typeKey, ActionEditType actionType,  int actionTypeKey)
            : base("ActionEditItemViewModel")
        {
            Host = host;
            _parent = parent;

            // Read once from the parent when the item is built, and not updated afterwards, since
            // only this class can set it.
            EventType = _parent.EventType;

            // The header text is resolved through the host from the action type's name key.
            Header = Host.GetResource(actionType.NameKey);

            // For a type key outside the five cases, ContentViewModel stays null, and
            // GenerateResult then returns an empty string.
            switch (typeKey)
            {
                case "ACTION_DB_WRITE":
                    // With actionTypeKey 3, the JSON parsed here is
                    // {"type":3,"id":0,"val":0,"ttl":10,"prio":2}. The number is placed as a bare
                    // JSON number, not a string.
                    var dbwData = JsonSerializer.Deserialize<JsonElement>($"{{\"type\":{actionTypeKey},\"id\":0,\"val\":0,\"ttl\":10,\"prio\":2}}");
                    ContentViewModel ??= new DatabaseWriteViewModel(Host, this, actionType, dbwData, actionTypeKey);
                    break;
                case "ACTION_DB_WRITE_REF":
                    var dbwrData = JsonSerializer.Deserialize<JsonElement>($"{{\"type\":{actionTypeKey},\"id\":0,\"val\":0,\"ttl\":10,\"prio\":2}}");
                    ContentViewModel ??= new DatabaseWriteRefViewModel(Host, this, actionType, dbwrData, actionTypeKey);
                    break;
                case "ACTION_UI_BANNER":
                    var uiData = JsonSerializer.Deserialize<JsonElement>($"{{\"type\":{actionTypeKey},\"msgType\":0,\"val\":\"\"}}");
                    ContentViewModel ??= new UiBannerViewModel(Host, this, actionType, uiData, actionTypeKey);
                    break;
                case "ACTION_FAULT":
                    var faultData = JsonSerializer.Deserialize<JsonElement>($"{{\"type\":{actionTypeKey},\"spn\":0,\"fmi\":0,\"led\":0}}");
                    ContentViewModel ??= new FaultViewModel(Host, this, actionType, faultData, actionTypeKey);
                    break;
                case "ACTION_SYSTEM":
                    var sysData = JsonSerializer.Deserialize<JsonElement>($"{{\"type\":{actionTypeKey},\"id\":1}}");
                    ContentViewModel ??= new SystemResponseViewModel(Host, this, actionType, sysData, actionTypeKey);
                    break;
            }

            this.WhenActivated(ActivationCtor);
        }

        /// <summary>
        /// Constructor for an entry loaded from existing section JSON. The whole item object is
        /// handed unchanged to the matching editor, which also receives the numeric type value.
        /// </summary>
        public ActionEditItemViewModel(IProductHost host, ActionEditSectionViewModel parent, string typeKey, ActionEditType actionType, JsonElement data, int actionTypeKey)
            : base("ActionEditItemViewModel")
        {
            Host = host;
            _parent = parent;

            EventType = _parent.EventType;

            Header = Host.GetResource(actionType.NameKey);

            switch (typeKey)
            {
                case "ACTION_DB_WRITE":
                    ContentViewModel ??= new DatabaseWriteViewModel(Host, this, actionType, data, actionTypeKey);
                    break;
                case "ACTION_DB_WRITE_REF":
                    ContentViewModel ??= new DatabaseWriteRefViewModel(Host, this, actionType, data, actionTypeKey);
                    break;
                case "ACTION_UI_BANNER":
                    ContentViewModel ??= new UiBannerViewModel(Host, this, actionType, data, actionTypeKey);
                    break;
                case "ACTION_FAULT":
                    ContentViewModel ??= new FaultViewModel(Host, this, actionType, data, actionTypeKey);
                    break;
                case "ACTION_SYSTEM":
                    ContentViewModel ??= new SystemResponseViewModel(Host, this, actionType, data, actionTypeKey);
                    break;
            }

            this.WhenActivated(ActivationCtor);
        }

        /// <summary>
        /// RemoveCommand stays unassigned until the first activation. Each activation creates a new
        /// command and disposes it with that activation.
        /// </summary>
        private void ActivationCtor(CompositeDisposable d)
        {
            // Runs on activation so it always executes on the main thread

            // Command Constructors
            RemoveCommand = ReactiveCommand.Create(() =>
            {
                // The parent schedules the actual removal from its Items collection on the main
                // thread.
                _parent.RemoveActionItem(this);
            }).DisposeWith(d);
        }

        /// <summary>
        /// Returns the editor's JSON text for this entry. If there is no editor, it returns an
        /// empty string, which the parent section skips when it joins items.
        /// </summary>
        public string GenerateResult()
        {
            return ContentViewModel?.GenerateResult() ?? string.Empty;
        }
    }
}
