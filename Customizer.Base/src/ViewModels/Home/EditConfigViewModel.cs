/*
 * Backs the configuration editor: it builds a navigation menu tree from the product's menus and a
 * flat search index over menus, parameters and event properties, and it saves the generated
 * configuration through a file picker. A version change runs in two steps. RequestVersionUpdate
 * sorts the product's version diff into four collections on the main thread and signals
 * EvaluateVersionChange. NotifyEvaluateVersionChange then takes a dialog result and either
 * switches the product to TargetVersion, rebuilding menus and search items, or resets
 * TargetVersion. The flags and _fileName shared by these steps decide the save state, the tab
 * badge and the suggested file name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using BeldaVan;
using BeldaVan.Models;
using DynamicData;
using FluentAvalonia.UI.Controls;
using Generated;
using Customizer.Extensions;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.ViewModels.Control;
using LiveChartsCore.Kernel.Sketches;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Splat;
using Unit = System.Reactive.Unit;

namespace Customizer.ViewModels.Home;

public sealed partial class EditConfigViewModel : ProductHostViewModelBase
{
    /// <summary>
    /// Fires after the four diff collections have been replaced; it is exposed only as an
    /// IObservable, so subscribers can listen but cannot emit.
    /// </summary>
    private readonly Subject<Unit> EvaluateVersionChangeSubject = new();
    public IObservable<Unit> EvaluateVersionChange => EvaluateVersionChangeSubject;
    /// <summary>
    /// While this equals DefaultFileTitle, SaveFileFromDialog builds a name from platform, id and
    /// version; after a save it holds the chosen name without the .ccf extension.
    /// </summary>
    private string _fileName;
    private const string DefaultFileTitle = "Untitled";
    private bool _isSaved = false;
    private bool _isNewFile;
    /// <summary>
    /// Picks the version format in the suggested file name: with patch range when true. Accepting a
    /// version change sets it to true.
    /// </summary>
    private bool _isTargetVersionArbitrary;
    [Reactive] public object SelectedMenu { get; set; }
    [Reactive] public EditControlsViewModel SelectedViewModel { get; private set; }
    [Reactive] public bool IsPaneOpen { get; set; }
    [Reactive] public List<BreadcrumbItem> BreadcrumbItems { get; private set; }
    [Reactive] public ObservableCollection<FirmwareVersion> Versions { get; private set; }
    [Reactive] public ObservableCollection<MenuItemModel> NavigationItems { get; private set; }
    /// <summary>
    /// Replaced as a whole list, not changed in place, each time a version change is accepted.
    /// </summary>
    public List<SearchItemModel> SearchItems { get; private set; }
    [Reactive] public bool CanChangeVersion { get; private set; }
    /// <summary>
    /// These four collections split one transform's data by TransformState and are rebuilt together
    /// in RequestVersionUpdate.
    /// </summary>
    [Reactive] public ObservableCollection<UnchangedDataDifference> UnchangedTransformCollection { get; private set; }
    [Reactive] public ObservableCollection<AddedDataDifference> AddedTransformCollection { get; private set; }
    [Reactive] public ObservableCollection<ResetDataDifference> ResetTransformCollection { get; private set; }
    [Reactive] public ObservableCollection<RemovedDataDifference> RemovedTransformCollection { get; private set; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> TogglePaneCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> SaveCommand { get; private set; }
    public ReactiveCommand<Unit, IRoutableViewModel> ExportCommand { get; private set; }

    /// <summary>
    /// Construct a new <see cref="EditConfigViewModel"/> with a brand new <see cref="Product"/> instance.
    /// </summary>
    /// <param name="product"><see cref="Product"/></param>
    /// <param name="routerContract">Optional router contract.</param>
    public EditConfigViewModel(
        Product product, 
        string routerContract,
        bool isTargetVersionArbitrary = false
    ) : this(DefaultFileTitle, product, routerContract, true, isTargetVersionArbitrary) { }

    /// <summary>
    /// Reads the current NavigationItems, so the menu tree must be built first. It yields three
    /// levels of items: each menu node, each parameter in it, and each visible property of Event
    /// parameters. Each level carries the names of its parents as extra search terms.
    /// </summary>
    private IEnumerable<SearchItemModel> UpdateSearchModels()
    {
        List<SearchItemModel> searchModels = new();
        
        // Get a flattened tree of menus.
        var nodes = NavigationItems.GetNodes();
        
        foreach (var node in nodes)
        {
            // Add each menu as search item.
            searchModels.Add(new SearchItemModel(node.Content, node.Path, new[] { node.Content }));
        
            foreach (var p in node.Parameters)
            {
                // Get parameter by unique key.
                var paramRef = GetParameter(p.Key);

                // Parameter Search Item Model
                var paramTerms = GetSearchTerms(paramRef, new[] { node.Content }, out var paramContent);
                searchModels.Add(new SearchItemModel(paramContent, node.Path, node.Content, paramTerms));
                
                // Only Event parameters have sub-properties worth indexing; all other types stop
                // at the parameter item.
                if (paramRef.Type != ParameterType.Event) continue;

                // Get sub-components of Event object.
                var evt = GetEvent(p.Key);

                foreach (var prop in evt.Properties)
                {
                    // Ignore properties that don't have a DisplayType.
                    if (prop.DisplayType is null) continue;
                    // Ignore properties that are explicitly hidden.
                    if (evt.HiddenViews?.Any(x => x == prop.Key) is true) continue;
                    
                    // Event Parameter Search Item Model
                    var evtParamTerms = GetSearchTerms(prop, new[] { node.Content, paramContent }, out var evtParamContent);
                    // The parent parameter's display name is passed in as context, so the property
                    // is found through its parent's name as well.
                    searchModels.Add(new SearchItemModel(evtParamContent, paramContent, node.Path, node.Content, evtParamTerms));
                }
            }
        }

        return searchModels;
    }
    
    /// <summary>
    /// Starts from the caller's context terms, adds the localized parameter name (also returned
    /// through content), then adds unit terms. For example, context ["Lighting"] with a parameter
    /// named "Brightness" whose unit is "Percent"/"%" gives ["Lighting", "Brightness", "Percent",
    /// "%"] plus any unit group names.
    /// </summary>
    private string[] GetSearchTerms(Generated.Parameter paramRef, string[] addedTerms, out string content)
    {
        var terms = new List<string>(addedTerms);

        var paramName = GetResource(paramRef.NameKey);
        content = paramName;
        terms.Add(paramName);

        // The base unit is used only when no display unit is set. If the lookup fails or returns
        // null, the else-if also fails because DisplayUnitKey is null, so no unit terms are added.
        // A null UnitKey likewise adds none.
        if (paramRef.UnitKey is not null && paramRef.DisplayUnitKey is null && Product.TryGetUnitByKey(paramRef.UnitKey, out Generated.Unit? unitRef) && unitRef is not null)
        {
            if (unitRef.NameKey is not null)
            {
                var unitName = GetResource(unitRef.NameKey);
                terms.Add(unitName);
            }

            if (unitRef.AbbreviationKey is not null)
            {
                var unitAbbreviation = GetResource(unitRef.AbbreviationKey);
                terms.Add(unitAbbreviation);
            }

            if (unitRef.Groups is { Length: > 0 })
            {
                // Each group key is localized separately, so every group name becomes its own
                // term.
                terms.AddRange(unitRef.Groups.Select(GetResource));
            }
        }
        else if (paramRef.UnitKey is not null && paramRef.DisplayUnitKey is not null)
        {
            // Used when both keys are set; the result may be null, which the null-conditional
            // checks below turn into adding nothing.
            var displayUnitRef = GetDisplayUnit(paramRef);
            
            if (displayUnitRef?.NameKey is not null)
            {
                var unitName = GetResource(displayUnitRef.NameKey);
                terms.Add(unitName);
            }

            if (displayUnitRef?.AbbreviationKey is not null)
            {
                var unitAbbreviation = GetResource(displayUnitRef.AbbreviationKey);
                terms.Add(unitAbbreviation);
            }

            if (displayUnitRef?.Groups is { Length: > 0 })
            {
                terms.AddRange(displayUnitRef.Groups.Select(GetResource));
            }
        }

        return terms.ToArray();
    }

    /// <summary>
    /// The transform is computed on the calling thread. Only the assignments to the bound
    /// collections are marshalled to MainThreadScheduler, and the collections are replaced with new
    /// instances rather than cleared.
    /// </summary>
    private void RequestVersionUpdate()
    {
        // Generate transform data set.
        var transform = Product.EvaluateVersionChange(TargetVersion, Language);

        Scheduler.Schedule(MainThreadScheduler, () =>
        {
            // Each cast assumes that the State value matches the data's subtype: Unchanged to
            // UnchangedDataDifference, and so on.
            UnchangedTransformCollection = new ObservableCollection<UnchangedDataDifference>(
                transform.Data.Where(x => x.State == TransformState.Unchanged).Select(x => (UnchangedDataDifference)x));
            AddedTransformCollection = new ObservableCollection<AddedDataDifference>(
                transform.Data.Where(x => x.State == TransformState.Added).Select(x => (AddedDataDifference)x));
            RemovedTransformCollection = new ObservableCollection<RemovedDataDifference>(
                transform.Data.Where(x => x.State == TransformState.Removed).Select(x => (RemovedDataDifference)x));
            ResetTransformCollection = new ObservableCollection<ResetDataDifference>(
                transform.Data.Where(x => x.State == TransformState.Reset).Select(x => (ResetDataDifference)x));

            // Broadcast to others that version change has evaluated.
            EvaluateVersionChangeSubject.OnNext(Unit.Default);
        });
    }

    /// <summary>
    /// OK applies the version change. Any other result puts TargetVersion back to the product's
    /// current version. Either way the version picker is re-enabled at the end.
    /// </summary>
    public void NotifyEvaluateVersionChange(FATaskDialogStandardResult result)
    {
        if (result == FATaskDialogStandardResult.OK)
        {
            // The selection is cleared before the menu list is emptied, so it never points at an
            // item that has been removed.
            SelectedMenu = null;
            NavigationItems.Clear();
            // The return value is ignored; the menus below are rebuilt from whatever version the
            // product now holds.
            Product.TrySetCurrentVersion(TargetVersion);

            // The edited data no longer matches any saved file, so it is marked as new and unsaved
            // and the tab shows a caution badge.
            _isNewFile = true;
            _isSaved = false;
            Tab?.SetInfoBadge(InfoBadgeKind.CautionDot);
            _isTargetVersionArbitrary = true;

            if (Tab != null)
            {
                Tab.Description = $"{Product.Id} | v{TargetVersion.ToStringWithPatchRange()}";
            }
            
            // The menus must be rebuilt before the search items, because UpdateSearchModels walks
            // NavigationItems.
            NavigationItems.AddRange(MapMenuTree());

            if (NavigationItems.Any())
            {
                SelectedMenu = NavigationItems.First();
            }

            List<SearchItemModel> searchModels = new();
            searchModels.AddRange(UpdateSearchModels());
            SearchItems = searchModels;
        }
        else
        {
            // Undoes the pending selection so the picker shows the version still in use.
            TargetVersion = Product.CurrentVersion;
        }

        CanChangeVersion = true;
    }

    /// <summary>
    /// Root menus that the recursive builder rejects come back as null and are filtered out here.
    /// </summary>
    private IEnumerable<MenuItemModel> MapMenuTree()
    {
        List<MenuItemModel> parents = new();

        // Get the topmost root level menus.
        var menus = Product.GetMenus();

        // Add MenuItems to the parent list.
        parents.AddRange(menus
            // Get root menu items recursively.
            .Select(RecursiveMenuItemBuilder)
            // Filter out items that are invalid.
            .Where(param => param is not null)!);

        return parents;
    }

    /// <summary>
    /// Entries that have a Type set are leaf references, such as parameters, and are not menus;
    /// they are collected by ParseParameterLookup instead. A menu whose children are all rejected
    /// and which has no parameters is itself dropped, so empty branches disappear all the way up
    /// the tree.
    /// </summary>
    private MenuItemModel? RecursiveMenuItemBuilder(MenuParameter menu)
    {
        // Exclude items that are not compatible or does not have a name.
        if ((menu.Valid is not null && !menu.Valid.Contains("sw")) || menu.Name is null || menu.Type is not null)
        {
            // A Valid list without "sw", a null name or any Type value excludes the entry.
            return null;
        }

        MenuItemModel item;

        // Parse name key
        var resource = !string.IsNullOrWhiteSpace(menu.Name) ? GetResource(menu.Name) : "UNDEFINED";

        // Submenus and parameters both come from the same child array: untyped children become
        // submenus, and children typed "parameter" become this item's parameters.
        if (menu.Menu is { Length: > 0 })
        {
            var children = menu.Menu.Select(RecursiveMenuItemBuilder)
                .Where(child => child is not null)!
                .Cast<MenuItemModel>().ToList();
            item = new MenuItemModel(resource, children);

            foreach (var param in ParseParameterLookup(menu.Menu))
            {
                item.AddParameter(param);
            }
        }
        else
        {
            item = new MenuItemModel(resource);
        }

        // Actions are checked but never added in this method.
        if (!item.Children.Any() && !item.Parameters.Any() && !item.Actions.Any())
        {
            this.Log().Warn(
                $"Menu item ({menu.Name}) {resource} has no children, parameters, or actions and will be ignored.");
            return null;
        }

        return item;
    }

    /// <summary>
    /// Parse the menu parameter lookup table, excluding non-compatible parameters.
    /// </summary>
    /// <param name="menuItems"><see cref="MenuParameter" /></param>
    /// <returns>Collection of compatible parameter keys.</returns>
    private IEnumerable<string> ParseParameterLookup(IEnumerable<MenuParameter> menuItems)
    {
        // Keeps parameter keys in order. The first time a key appears it is kept; later repeats
        // are logged as errors and skipped.
        List<string> menuParameters = new();

        foreach (var item in menuItems)
        {
            // Exclude items that are not compatible.
            if (item.Valid is not null && !item.Valid.Contains("sw")) continue;

            // Exclude items that do not map to a parameter.
            if (item.Name is null || item.Type != "parameter") continue;

            var paramKey = item.Name;

            if (menuParameters.Contains(paramKey))
            {
                this.Log().Error($"Parameter {paramKey} already exists in the lookup and should not be duplicated!");
                continue;
            }
            
            var paramRef = GetParameter(paramKey);
            // Parameters without a DisplayType cannot be shown or searched, so they are logged and
            // left out of the menu.
            if (paramRef.DisplayType is null)
            {
                this.Log().Error($"Parameter {paramKey} has no display type and cannot be searched, therefore it should not be in menus!");
                continue;
            }

            menuParameters.Add(paramKey);
        }

        return menuParameters;
    }

    /// <summary>
    /// Returns true once the file is written, and false if the dialog is cancelled or any exception
    /// is thrown. The recent-files update has its own try, so a failure there still returns true.
    /// </summary>
    private async Task<bool> SaveFileFromDialog()
    {
        try
        {
            // A missing file service throws here and is caught by the outer handler, so the save
            // returns false.
            if (Locator.Current.GetService<IFileService>() is not { } fileService)
            {
                throw new NullReferenceException("Missing file service instance.");
            }

            // Generate configuration data.
            var data = Product.GenerateConfiguration(Product.CurrentVersion);

            // Define suggested file name.
            var fileName = _fileName;
            // With the default title, platform "P", id "Q" and version v suggest "P_Q_v.ccf". An
            // earlier save's name is reused as it is.
            if (_fileName is DefaultFileTitle)
            {
                fileName = _isTargetVersionArbitrary 
                    ? $"{Product.Platform}_{Product.Id}_{Product.CurrentVersion.ToStringWithPatchRange()}" 
                    : $"{Product.Platform}_{Product.Id}_{Product.CurrentVersion}";
            }
            // The extension is appended here because _fileName is stored without it after a save.
            fileName += ".ccf"; // Append configuration file extension.

            // Configure and open save file dialog.
            var saveInfo = await fileService.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                DefaultExtension = "ccf",
                SuggestedFileName = fileName,
                ShowOverwritePrompt = true,
                Title = "Save Configuration File",
                FileTypeChoices = new List<FilePickerFileType>
                {
                    new("Ralsanix Configuration File")
                    {
                        // The file filter accepts .ccf files; on Apple platforms the type is
                        // declared as delimited text, and the MIME type is text/plain.
                        Patterns = new[] { "*.ccf" },
                        AppleUniformTypeIdentifiers = new[] { "public.delimited-values-text" },
                        MimeTypes = new[] { "text/plain" },
                    }
                },
                SuggestedStartLocation = await fileService.TryGetFolderFromPathAsync(fileService.AppFolderPath)
            });

            // If user cancels dialog box, early exit.
            if (saveInfo is null) return false;

            this.Log().Info($"Saving file: {saveInfo.Name}");

            // Open file stream and write configuration data.
            await using var stream = await saveInfo.OpenWriteAsync();
            // The writer is disposed before the stream (reverse declaration order), so its buffer
            // is flushed into the file before the stream closes.
            await using var sw = new StreamWriter(stream);
            await sw.WriteAsync(data);

            // Get file name from selection.
            var name = saveInfo.Name;
            // Remove configuration file extension.
            if (name.EndsWith(".ccf"))
            {
                // The extension is removed so that the stored name can be the base for the next
                // suggested name.
                name = name.Replace(".ccf", "");
            }
            
            // Update save info.
            _fileName = name;

            try
            {
                var localPath = saveInfo.TryGetLocalPath();
                if (localPath is not null)
                {
                    // A trailing separator is trimmed so that FileInfo refers to the saved file's
                    // own path.
                    if (Path.EndsInDirectorySeparator(localPath))
                    {
                        localPath = Path.TrimEndingDirectorySeparator(localPath);
                    }
                    var directoryInfo = new FileInfo(localPath);

                    // The file's last access time is set to now before the path is added to the
                    // recent list.
                    directoryInfo.LastAccessTime = DateTime.Now;
                    fileService.AddRecent(localPath);
                }
                else
                {
                    // Storage items with no local filesystem path are still saved; they are only
                    // left out of the recent list.
                    this.Log().Error("Failed to add the file to recents as we could not obtain a valid local path for the item.");
                }
            }
            catch (Exception exception)
            {
                this.Log().Error(exception);
            }

            return true;
        }
        catch (Exception exception)
        {
            this.Log().Error(exception);

            return false;
        }
    }
}
