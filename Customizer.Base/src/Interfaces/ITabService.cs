using System;
using System.Threading.Tasks;
using FluentAvalonia.UI.Controls;

namespace Customizer.Interfaces;

/// <summary>
/// The tab a page is shown in; registered in the locator under the tab's router contract.
/// </summary>
public interface ITabService
{
    string Title { get; set; }

    string Description { get; set; }

    FAIconSource Icon { get; set; }

    double Progress { get; set; }

    TabDisplayMode DisplayMode { get; set; }

    bool ShowInfoBadge { get; set; }

    bool CanClose { get; set; }

    /// <summary>
    /// Asked before the tab closes; false keeps it open.
    /// </summary>
    Func<ViewModels.RoutingViewModelBase, Task<bool>> BeforeClose { get; set; }

    void SetInfoBadge(InfoBadgeKind kind, int? value = default);
}
