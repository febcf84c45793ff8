/*
 * Builds the list of products a user can pick from to start a new configuration, and shows loading
 * state on the view model's tab. The constructor reads every product from Factory.GetProducts,
 * drops those without versions, and wraps each one in a ProductSelectionModel with a preselected
 * firmware version. The UI binds ProductOptions and can change Version per entry. While the view
 * is active, changes to IsLoading are pushed to setLoadingState, which rewrites the tab's title,
 * icon and closability.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BeldaVan;
using Customizer.Interfaces;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Home;

/// <summary>Target and version (data) for creation of new CONFIG</summary>
public class ProductSelectionModel
{
    /// <inheritdoc />
    public ProductSelectionModel(FAIconSource? icon, string name, string comment, Generated.IProduct target, Generated.FirmwareVersion version)
    {
        this.Icon = icon;
        this.Name = name;
        // Blank or whitespace-only text becomes null, so the empty comment passed by
        // CreateConfigViewModel always leaves Comment null.
        this.Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
        this.Target = target;
        this.Version = version;
    }

    /// <summary>Icon</summary>
    public FAIconSource? Icon { get; }

    /// <summary>Name</summary>
    public string Name { get; }

    /// <summary>Comment</summary>
    public string? Comment { get; }

    /// <summary>Actual target</summary>
    public Generated.IProduct Target { get; }

    /// <summary>All possible versions to select</summary>
    public IEnumerable<Generated.FirmwareVersion> AvailableVersions => Target.AvailableVersions.OrderByDescending(x => x);

    /// <summary>Chosen version</summary>
    public Generated.FirmwareVersion Version { get; set; }
}

/// <summary>VIEW MODEL</summary>
public sealed class CreateConfigViewModel : RoutingViewModelBase
{
    /// <summary>Is this currently loading?</summary>
    [Reactive] public bool IsLoading { get; set; }

    /// <summary>
    /// Runs the host router's NavigateBack command and emits the view model it returns.
    /// </summary>
    public ReactiveCommand<Unit, IRoutableViewModel?> BackCommand { get; private set;}

    public ObservableCollection<ProductSelectionModel> ProductOptions { get; private set; }

    /// <inheritdoc />
    public CreateConfigViewModel(string routerContract, IScheduler? mainThreadScheduler = null, IScheduler? taskPoolScheduler = null)
        : base("Create", routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        var pr = Factory.GetProducts();

        // Get all products we can work with, sorted by latest version
        var productSelection = new List<ProductSelectionModel>();

        foreach (var p in pr)
        {
            // Products with no versions are skipped, so the Max calls below always get at least
            // one version to compare.
            if (!p.AvailableVersions.Any())
            {
                continue;
            }

            var name = p.Id.ToString();

            var comment = string.Empty;

            FAIconSource? icon = null;

            // Latest version (normal)
            var version = p.AvailableVersions.Max() !;

            // ... but skip pre-release
            if (p.AvailableVersions.Any(ver => !ver.IsPreRelease))
            {
                // If versions 1.0, 1.1 and a pre-release 2.0 exist, 1.1 is chosen; a product that
                // only has the pre-release 2.0 keeps 2.0 from the line above.
                version = p.AvailableVersions.Where(ver => !ver.IsPreRelease).Max() !;
            }

            productSelection.Add(new ProductSelectionModel(icon, name, comment, p, version));
        }

        this.ProductOptions = new ObservableCollection<ProductSelectionModel>(productSelection);

        this.BackCommand = ReactiveCommand.CreateFromObservable(() => this.HostScreen.Router.NavigateBack.Execute());

        // The subscription lives only while the view is active. WhenAnyValue emits the current
        // IsLoading at once, so the tab is set up on every activation.
        this.WhenActivated(d =>
                {
                    // Subscribe Is Loading -> do things
                    this.WhenAnyValue(x => x.IsLoading)
                        .Subscribe(setLoadingState)
                        .DisposeWith(d);
                }
            );
    }

    /// <summary>
    /// Does nothing while Tab is null. The loading branch stops the tab from being closed and shows
    /// only its title. It leaves Description unchanged, and the other branch sets it again.
    /// </summary>
    private void setLoadingState(bool x)
    {
        if (this.Tab != null)
        {
            if (x)
            {
                // If this is loading, do some things
                this.Tab.Title = "Setting up...";
                this.Tab.Progress = 0;
                this.Tab.CanClose = false;
                this.Tab.DisplayMode = TabDisplayMode.TitleOnly;
                this.Tab.Icon = new FASymbolIconSource { Symbol = FASymbol.Home };
                this.Tab.ShowInfoBadge = false;
            }
            else
            {
                // Set options here
                this.Tab.Title = "Create Configuration";
                this.Tab.Description = "Select a product";
                this.Tab.Progress = 0;
                this.Tab.CanClose = true;
                this.Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
                this.Tab.Icon = new FASymbolIconSource { Symbol = FASymbol.Home };
                this.Tab.ShowInfoBadge = false;
            }
        }
    }
}
