/*
 * Models one document tab whose title, icon, progress and info badge are reactive properties for
 * the UI. Each tab owns a router that starts on the start view. The tab's Guid identifies it
 * everywhere: it keys the view locator, it is the Splat contract under which the tab is registered
 * as ITabService, and it is the sole basis of equality. Dispose undoes those registrations and
 * ends the initial navigation subscription.
 */
using Customizer.Interfaces;
using Customizer.Services;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Splat;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.Layout;
using Avalonia.Threading;
using ReactiveUI;
using Symbol = FluentAvalonia.UI.Controls.FASymbol;

namespace Customizer.Models;

public class TabItemModel : ReactiveObject, ITabService, IDisposable
{
    public TabItemModel(string title) : this(title, string.Empty)
    {
    }

    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// This hook runs before closing; by default it returns a completed true.
    /// </summary>
    public Func<ViewModels.RoutingViewModelBase, Task<bool>> BeforeClose { get; set; } =
        home => Task.FromResult(true);

    [Reactive] public string Title { get; set; }
    [Reactive] public string Description { get; set; }
    [Reactive] public FAIconSource Icon { get; set; }
    [Reactive] public double Progress { get; set; }
    [Reactive] public TabDisplayMode DisplayMode { get; set; }
    [Reactive] public FAInfoBadge Badge { get; private set; }
    [Reactive] public bool ShowInfoBadge { get; set; }

    /// <summary>
    /// Builds a new badge whose style classes come from kind, so CautionDot gives "Caution" and
    /// "Dot", and an unmatched kind gives no classes. It replaces Badge but does not change
    /// ShowInfoBadge.
    /// </summary>
    public void SetInfoBadge(InfoBadgeKind kind, int? value = default)
    {
        var badge = new FAInfoBadge(){VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false};
        var classes = kind switch
        {
            InfoBadgeKind.Attention => new[] { "Attention" },
            InfoBadgeKind.AttentionIcon => new[] { "Attention", "Icon" },
            InfoBadgeKind.AttentionDot => new[] { "Attention", "Dot" },

            InfoBadgeKind.Info => new[] { "Informational" },
            InfoBadgeKind.InfoIcon => new[] { "Informational", "Icon" },
            InfoBadgeKind.InfoDot => new[] { "Informational", "Dot" },

            InfoBadgeKind.Success => new[] { "Success" },
            InfoBadgeKind.SuccessIcon => new[] { "Success", "Icon" },
            InfoBadgeKind.SuccessDot => new[] { "Success", "Dot" },

            InfoBadgeKind.Caution => new[] { "Caution" },
            InfoBadgeKind.CautionIcon => new[] { "Caution", "Icon" },
            InfoBadgeKind.CautionDot => new[] { "Caution", "Dot" },

            InfoBadgeKind.Critical => new[] { "Critical" },
            InfoBadgeKind.CriticalIcon => new[] { "Critical", "Icon" },
            InfoBadgeKind.CriticalDot => new[] { "Critical", "Dot" },

            _ => Array.Empty<string>()
        };

        badge.Classes.AddRange(classes);

        if (value != null) badge.Value = value.Value;

        Badge = badge;
    }

    [Reactive] public bool CanClose { get; set; }

    [Reactive] public ViewLocatorService ViewLocator { get; private set; }

    private readonly CompositeDisposable _disposable = new();

    public TabItemModel(string title, string openFilePath)
    {
        Title = title;
        DisplayMode = TabDisplayMode.TitleOnly;
        Description = string.Empty;
        Progress = 0.0;
        CanClose = true;

        Icon = new FASymbolIconSource()
        {
            Symbol = FASymbol.Code
        };

        ShowInfoBadge = false;
        Badge = default;

        // The Id string serves as both the locator key and the Splat contract, so other code can
        // resolve this tab as ITabService by that string.
        ViewLocator = new ViewLocatorService(Id.ToString(), null, null);
        Locator.CurrentMutable.RegisterConstant<ITabService>(this, Id.ToString());

        // Resets navigation to a StartViewModel for this tab with the given file path, which is
        // empty when the one-argument constructor is used. The subscription is kept in _disposable
        // so that Dispose ends it.
        ViewLocator.Router.NavigateAndReset.Execute(new StartViewModel(Id.ToString(), openFilePath))
            .Log(this, $"Init for id: {Id}")
            .Subscribe()
            .DisposeWith(_disposable);
    }

    public override string ToString()
    {
        return Title;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    /// <summary>
    /// Equality depends only on Id, so two tabs with the same title stay distinct, and null or any
    /// other type compares unequal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj as TabItemModel)?.Id == this.Id;
    }

    public void Dispose()
    {
        Icon = null;
        Title = string.Empty;
        ShowInfoBadge = false;
        Badge = null;

        _disposable.Dispose();
        // Removes the Splat and view-locator registrations made in the constructor. ViewLocator is
        // cleared only afterwards because the removal call needs it.
        Locator.CurrentMutable.UnregisterCurrent(typeof(ITabService), Id.ToString());
        ViewLocator.RemoveRegistration(Id.ToString());
        ViewLocator = null;
    }
}
