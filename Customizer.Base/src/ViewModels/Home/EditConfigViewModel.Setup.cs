using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Customizer.Extensions;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.ViewModels.Control;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Customizer.ViewModels.Home;

public sealed partial class EditConfigViewModel
{
    /// <summary>
    /// Construct a new <see cref="EditConfigViewModel"/> for a <see cref="Product"/> opened from a file, a device or created new.
    /// </summary>
    /// <param name="fileName">The configuration's file name, without extension.</param>
    /// <param name="product"><see cref="Product"/></param>
    /// <param name="routerContract">Router contract (the tab id).</param>
    /// <param name="isNewFile">True when the configuration has not been saved to a file yet.</param>
    /// <param name="isTargetVersionArbitrary">True when the version stands for every patch of its minor version.</param>
    public EditConfigViewModel(
        string fileName,
        Product product,
        string routerContract,
        bool isNewFile,
        bool isTargetVersionArbitrary
    ) : base("Edit", product, routerContract)
    {
        _fileName = fileName;
        _isNewFile = isNewFile;
        _isSaved = !isNewFile;
        _isTargetVersionArbitrary = isTargetVersionArbitrary;

        Versions = new ObservableCollection<FirmwareVersion>(Product.AvailableVersions.OrderByDescending(x => x));
        NavigationItems = new ObservableCollection<MenuItemModel>(MapMenuTree());
        SearchItems = UpdateSearchModels().ToList();
        BreadcrumbItems = new List<BreadcrumbItem>();
        UnchangedTransformCollection = new ObservableCollection<BeldaVan.Models.UnchangedDataDifference>();
        AddedTransformCollection = new ObservableCollection<BeldaVan.Models.AddedDataDifference>();
        ResetTransformCollection = new ObservableCollection<BeldaVan.Models.ResetDataDifference>();
        RemovedTransformCollection = new ObservableCollection<BeldaVan.Models.RemovedDataDifference>();
        CanChangeVersion = true;
        IsPaneOpen = true;

        // The selected menu decides the page of editors and the breadcrumb.
        this.WhenAnyValue(x => x.SelectedMenu)
            .Subscribe(menu =>
            {
                if (menu is not MenuItemModel item)
                {
                    return;
                }

                SelectedViewModel = new EditControlsViewModel(this, item, Contract!);
                BreadcrumbItems = MapBreadcrumb(item);
            });

        if (NavigationItems.Any())
        {
            SelectedMenu = NavigationItems.First();
        }

        // A target version other than the current one asks the user to confirm the change.
        this.WhenAnyValue(x => x.TargetVersion)
            .Where(version => version is not null && version != Product.CurrentVersion)
            .Do(_ => CanChangeVersion = false)
            .ObserveOn(TaskPoolScheduler)
            .Subscribe(_ => RequestVersionUpdate());

        // Any edit of a parameter leaves the configuration unsaved.
        RefreshRequested
            .Subscribe(_ =>
            {
                _isSaved = false;
                Tab?.SetInfoBadge(InfoBadgeKind.CautionDot);
            });

        BackCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            if (!await ConfirmLeave()) return;

            await HostScreen.Router.NavigateBack.Execute();
        });

        TogglePaneCommand = ReactiveCommand.Create(() => { IsPaneOpen = !IsPaneOpen; });

        SaveCommand = ReactiveCommand.CreateFromTask(async () => { await Save(); });

        ExportCommand = ReactiveCommand.CreateFromObservable(() =>
            HostScreen.Router.Navigate.Execute(new ExportConfigViewModel(Product, Contract!)));

        this.WhenActivated(d =>
        {
            if (Tab != null)
            {
                SetupTab();

                Tab.BeforeClose = _ => ConfirmLeave();
            }

            Disposable.Create(() => { }).DisposeWith(d);
        });
    }

    private string VersionText => _isTargetVersionArbitrary
        ? Product.CurrentVersion.ToStringWithPatchRange()
        : Product.CurrentVersion.ToString();

    private void SetupTab()
    {
        if (Tab == null) return;

        Tab.Title = _fileName;
        Tab.Description = $"{Product.Id} | v{VersionText}";
        Tab.Progress = 0;
        Tab.CanClose = true;
        Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
        Tab.Icon = new FASymbolIconSource { Symbol = FASymbol.Edit };
        Tab.ShowInfoBadge = !_isSaved;
        if (!_isSaved)
        {
            Tab.SetInfoBadge(InfoBadgeKind.CautionDot);
        }
    }

    /// <summary>
    /// Saves the configuration through the save file picker; true when it was written.
    /// </summary>
    private async Task<bool> Save()
    {
        if (!await SaveFileFromDialog()) return false;

        _isSaved = true;
        _isNewFile = false;
        SetupTab();
        return true;
    }

    /// <summary>
    /// Asks whether to save unsaved changes before the page goes away; false keeps the page.
    /// </summary>
    private async Task<bool> ConfirmLeave()
    {
        if (_isSaved) return true;

        var result = await ShowAlert.Handle(new AlertViewModel("Unsaved Changes",
            $"Do you want to save the changes to {_fileName}?")
        {
            PrimaryText = "Save",
            SecondaryText = "Don't Save",
            CloseText = "Cancel",
            DefaultButton = FAContentDialogButton.Primary
        });

        return result switch
        {
            FAContentDialogResult.Primary => await Save(),
            FAContentDialogResult.Secondary => true,
            _ => false
        };
    }

    /// <summary>
    /// The crumbs from the root menu down to <paramref name="item"/>.
    /// </summary>
    private List<BreadcrumbItem> MapBreadcrumb(MenuItemModel item)
    {
        List<BreadcrumbItem> crumbs = new();
        var nodes = NavigationItems.ToList();

        foreach (var id in item.Path)
        {
            var node = nodes.FirstOrDefault(x => x.Id == id);
            if (node is null) break;

            crumbs.Add(new BreadcrumbItem(node) { Content = node.Content });
            nodes = node.Children.ToList();
        }

        return crumbs;
    }
}
