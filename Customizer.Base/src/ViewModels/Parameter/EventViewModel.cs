/*
 * Presents one event parameter as a reactive view model. The constructor builds child control view
 * models from the event's properties. Each refresh reads the parameter's labels and enabled state,
 * then measures the event's JSON against the parameter's byte limit. The JSON is either stored as
 * the parameter value or replaced in the event by the previous raw value. Child controls are
 * refreshed last, and a flag stops a nested refresh from re-entering.
 */
using Customizer.Interfaces;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Customizer.ViewModels.Control;
using Utility = BeldaVan.Utility;

namespace Customizer.ViewModels.Parameter;

public sealed class EventViewModel : ParameterViewModelBase
{
    /// <summary>
    /// Set for the whole of OnRefresh so that a nested call, such as one triggered by a child
    /// refresh, returns at once.
    /// </summary>
    private bool isRefreshing;
    private bool valueUpdating;
    private bool initialized;

    #region PropertyString

    [Reactive]
    public string Header { get; private set; }

    [Reactive]
    public string Comment { get; private set; }

    [Reactive]
    public bool IsEnabled { get; private set; }

    [Reactive]
    public ObservableCollection<object> Controls { get; private set; }

    [Reactive]
    public double MaxBytes { get; private set; }

    [Reactive]
    public double CurrentSize { get; private set; }

    #endregion PropertyString

    /// <summary>
    /// Searches the current version's events by key on every access; First throws when no event
    /// matches Key, so the key must exist before construction.
    /// </summary>
    private Generated.Event EventItem => Host.Product.Versions[Host.Product.CurrentVersion].Events.First(x => x.Key == Key);

    public EventViewModel(IProductHost host, string parameterKey, IScheduler mainThreadScheduler = null, IScheduler taskPoolScheduler = null)
        : base(host, parameterKey, mainThreadScheduler, taskPoolScheduler)
    {
        var list = new List<ParameterViewModelBase>();
        foreach (var item in EventItem.Properties)
        {
            // Properties without a display type get no control at all.
            if (item.DisplayType is not null)
            {
                // Manual override to hide parameters
                if (EventItem.HiddenViews?.Any(x => x == item.Key) == true)
                {
                    continue;
                }

                switch (item.DisplayType.Type)
                {
                    // These types get no child view model here, and any type not listed in the
                    // switch is skipped the same way.
                    case ViewType.Header:
                    case ViewType.TextBlock:
                    case ViewType.OptionList:
                        break;
                    case ViewType.Dropdown:
                        // Each child gets the event key plus its own property key, so it can
                        // address its property inside this event.
                        list.Add(new DropdownViewModel(host, Key, item.Key));
                        break;
                    case ViewType.NumericUpDown:
                        list.Add(new NumericUpDownViewModel(host, Key, item.Key));
                        break;
                    case ViewType.Entry:
                        list.Add(new EntryViewModel(host, Key, item.Key));
                        break;
                    case ViewType.Toggle:
                        list.Add(new ToggleViewModel(host, Key, item.Key));
                        break;
                    case ViewType.JsonEdit:
                        {
                            list.Add(new JsonEditViewModel(host, Key, item.Key));
                            break;
                        }
                    case ViewType.ActionEdit:
                        {
                            list.Add(new ActionEditViewModel(host, Key, item.Key));
                            break;
                        }
                }
            }
        }

        Controls = new ObservableCollection<object>(list);
        // The empty disposable only ties this activation block to the activation's lifetime.
        this.WhenActivated(d =>
        {
            initialized = false;
            var disposable = Disposable.Create(() => { });
            disposable.DisposeWith(d);
            initialized = true;
        });
    }

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating)
        {
            return;
        }
        isRefreshing = true;
        var paramItem = Host.GetParameter(Key);
        Header = Host.GetResource(paramItem.NameKey);
        // Blank or whitespace resource text becomes null so the comment counts as absent; a null
        // CommentKey is looked up as an empty key.
        Comment = Host.GetResource(paramItem.CommentKey ?? string.Empty) is string comment && !string.IsNullOrWhiteSpace(comment) ? comment : null;
        IsEnabled = (paramItem is not null) && !paramItem.IsReadOnly && paramItem.IsEnabled;
        MaxBytes = paramItem.MaxSize;

        var e = Host.GetEvent(Key);

        var json = e.GetJsonValue();
        // Captured before any change so it can be written back if the new JSON is too large.
        var prev = paramItem.GetRawAsString();
        int size;
        // Size is counted in the stored encoding: the CBOR byte count for CBOR parameters,
        // otherwise UTF-8 bytes, so {"a":1} counts as 7.
        if (paramItem.IsCbor)
        {
            Utility.ConvertJsonToCbor(json, out size);
        }
        else
        {
            size = System.Text.Encoding.UTF8.GetByteCount(json);
        }

        // A size equal to MaxSize is accepted; only a strictly larger one triggers the rollback.
        if (size > paramItem.MaxSize)
        {
            ShowAlert.Handle(new AlertViewModel("Size Exceeded", $"You've exceeded the maximum size available for event {Header}.\n\nChanges were rolled back to right before the size limit was reached.")).Subscribe();
            // The rollback restores the event from the previous raw string and recomputes the size
            // from that, leaving ValueScaled unchanged.
            e.SetJsonValue(prev);
            int size2;
            if (paramItem.IsCbor)
            {
                Utility.ConvertJsonToCbor(e.GetJsonValue(), out size2);
            }
            else
            {
                size2 = System.Text.Encoding.UTF8.GetByteCount(e.GetJsonValue());
            }
            CurrentSize = size2;
        }
        else
        {
            CurrentSize = size;
            paramItem.ValueScaled = json;
        }
        // Children refresh after the event value has settled, so they read either the accepted or
        // the rolled-back state.
        foreach (var item in Controls)
        {
            if (item is ParameterViewModelBase pvm)
            {
                pvm.OnRefresh();
            }
        }

        isRefreshing = false;
    }
}
