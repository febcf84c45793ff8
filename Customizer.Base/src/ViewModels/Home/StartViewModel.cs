/*
 * Backs the start screen of the editor: it sets up the home tab, keeps the recent and pinned file
 * lists in step with the file service, and exposes commands for routing, pinning, opening,
 * revealing and removing files. Everything except the route options is built inside WhenActivated,
 * so subscriptions and commands are created again on each activation and disposed on deactivation.
 * File-service events change the private lists first, and each event then replaces the bound
 * collections with fresh copies. Opening a configuration, whether from the picker, a list item or
 * a launch path, reads the whole file as UTF-8 text and imports it into a Product. It then records
 * the path in recents and navigates to the edit view. A path passed at construction is opened
 * once, after the first activation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.ViewModels.Control;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.ViewModels.Home;

/// <summary>
/// Represents the view model for the start view, providing functionality to manage and navigate routes, handle recent and pinned files, and update notification logic.
/// </summary>
public sealed class StartViewModel : RoutingViewModelBase
{
    /// <summary>
    /// Backing list for RecentFiles, newest first because additions are inserted at index 0; the
    /// bound collection is rebuilt from it after every file-service event.
    /// </summary>
    private List<StorageFileModel>? _recentFiles;
    private List<StorageFileModel>? _pinnedFiles;
    /// <summary>
    /// Set by OpenFileFromDialog only after a successful import, with the .ccf extension removed;
    /// the Open route reads it when building the edit view model.
    /// </summary>
    private string? _openedFileName;
    /// <summary>
    /// Resolved once in the constructor and may be null; in that case no update subscription is
    /// made and UpdateCommand stays null.
    /// </summary>
    private readonly IUpdateService? _updateService;
    /// <summary>
    /// Launch path to open after activation; it is reset to empty once handled, so later
    /// activations do not open it again.
    /// </summary>
    private string? _openWithPath = string.Empty;

    public ObservableCollection<RouteOptionModel> RouteOptions { get; }

    /// <summary>
    /// Replaced with a new instance on each file event instead of being changed in place; the
    /// [Reactive] setter raises the change so bindings pick up the new collection.
    /// </summary>
    [Reactive] public ObservableCollection<StorageFileModel>? RecentFiles { get; private set; }

    [Reactive] public ObservableCollection<StorageFileModel>? PinnedFiles { get; private set; }

    [Reactive] public bool PauseFileEffects { get; set; }

    /// <summary>
    /// Mirrors the update service stream on the main thread and also serves as the can-execute
    /// condition for UpdateCommand.
    /// </summary>
    [Reactive] public bool UpdateAvailable { get; private set; }

    /// <summary>
    /// Like the other commands, this is null until the first activation and is recreated on each
    /// activation, because it is built inside WhenActivated and disposed with it.
    /// </summary>
    public ReactiveCommand<Unit, Unit>? UpdateCommand { get; private set; }

    public ReactiveCommand<StorageFileModel, Unit>? TogglePinCommand { get; private set; }

    public ReactiveCommand<StorageFileModel, Unit>? OpenFileCommand { get; private set; }

    public ReactiveCommand<StorageFileModel, Unit>? OpenFileLocationCommand { get; private set; }

    public ReactiveCommand<StorageFileModel, Unit>? RemoveFileCommand { get; private set; }

    public ReactiveCommand<RouteOptionModel, Unit>? RouteCommand { get; private set; }

    /// <summary>
    /// The scheduler parameters are passed to the base class; openFilePath may be empty, in which
    /// case nothing is opened on activation.
    /// </summary>
    public StartViewModel(string routerContract, string openFilePath, IScheduler? mainThreadScheduler = null!, IScheduler? taskPoolScheduler = null!) : base("Start", routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        _openWithPath = openFilePath;

        _updateService = Locator.Current.GetService<IUpdateService>();

        // Fixed set of four entries; RouteCommand switches on each entry's Route value to choose
        // the view model to navigate to.
        RouteOptions = new ObservableCollection<RouteOptionModel>
        {
            new(RouteOption.New, "New", "Create a new configuration from scratch.", FASymbol.Add),
            new(RouteOption.Open, "Open", "Open an existing configuration to edit or write to a device.", FASymbol.OpenFile),
            new(RouteOption.Import, "Read", "Read a configuration from a connected device.", FASymbol.Download),
            new(RouteOption.Update, "Update", "Update the firmware on a connected device.", FASymbol.Refresh),
        };

        RecentFiles = new ObservableCollection<StorageFileModel>();
        PinnedFiles = new ObservableCollection<StorageFileModel>();

        _recentFiles = new List<StorageFileModel>();
        _pinnedFiles = new List<StorageFileModel>();

        // Everything disposed with d is torn down on deactivation, and this whole block runs again
        // on the next activation.
        this.WhenActivated(d =>
        {
            if (Tab != null)
            {
                Tab.Title = "Home";
                Tab.CanClose = true;
                Tab.Description = string.Empty;
                Tab.Progress = 0;
                Tab.DisplayMode = TabDisplayMode.TitleOnly;
                Tab.Icon = new FASymbolIconSource { Symbol = FASymbol.Home };
                Tab.ShowInfoBadge = false;

                // Always resolves to true, so the home tab closes without any prompt.
                Tab.BeforeClose = home =>
                {
                    return Task.FromResult(true);
                };
            }

            if (_updateService != null)
            {
                // Observed on the main thread because UpdateAvailable is bound to the UI.
                _updateService.ShowUpdateAvailable
                    .ObserveOn(MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        this.Log().Info($"SHOW UPDATE AVAILABLE: {x.ToString()}");
                        UpdateAvailable = x;
                    })
                    .DisposeWith(d);

                // The can-execute stream follows UpdateAvailable, so the command is enabled only
                // while an update is reported as available.
                UpdateCommand = ReactiveCommand.Create(() => {
                    _updateService.ShowUpdate();
                }, this.WhenAnyValue(x => x.UpdateAvailable, (bool available) => available))
                .DisposeWith(d);
            }

            // The null-forgiving operator means a missing file service throws here during
            // activation.
            Locator.Current.GetService<IFileService>()!.OnFileUpdated
                .ObserveOn(MainThreadScheduler)
                .Subscribe(x =>
                {
                    this.Log().Info($"{x.File.Name} | {x.Action.ToString()} | {x.State.ToString()}");

                    // A file carrying both the Recent and Pinned flags is added to or removed from
                    // both lists. Remove is a no-op when the item is not found by StorageFileModel
                    // equality.
                    switch (x.Action)
                    {
                        case StoredFileAction.Add:
                            if (x.State.HasFlag(StoredFileState.Recent))
                                _recentFiles.Insert(0, x.File);

                            if (x.State.HasFlag(StoredFileState.Pinned))
                                _pinnedFiles.Insert(0, x.File);
                            break;
                        case StoredFileAction.Remove:
                            if (x.State.HasFlag(StoredFileState.Pinned))
                                _pinnedFiles.Remove(x.File);

                            if (x.State.HasFlag(StoredFileState.Recent))
                                _recentFiles.Remove(x.File);
                            break;
                        default:
                            // Any action other than Add or Remove throws inside the subscriber.
                            throw new ArgumentOutOfRangeException();
                    }

                    // Snapshots of both lists are pushed after every event. For example, with
                    // recents [A], an Add event for B with the Recent flag yields [B, A].
                    RecentFiles = new ObservableCollection<StorageFileModel>(_recentFiles);
                    PinnedFiles = new ObservableCollection<StorageFileModel>(_pinnedFiles);
                })
                .DisposeWith(d);

            // Each route builds a new view model tied to this router Contract and navigates to it.
            // Open navigates only when the dialog returns a product.
            RouteCommand = ReactiveCommand.CreateFromTask(async (RouteOptionModel route) =>
            {
                switch (route.Route)
                {
                    case RouteOption.New:
                        await HostScreen?.Router.Navigate.Execute(new CreateConfigViewModel(Contract, null, null))?.Log(this, $"Route to Create for id: {Contract}")!;
                        break;

                    case RouteOption.Open:
                        Product? product = await OpenFileFromDialog();
                        if (product == null) break;

                        // Relies on OpenFileFromDialog having just set _openedFileName for this
                        // same product.
                        await HostScreen?.Router.Navigate.Execute(new EditConfigViewModel(_openedFileName, product, Contract, false, true))?.Log(this, $"Route to Edit for id: {Contract}")!;
                        break;

                    case RouteOption.Import:
                        await HostScreen?.Router.Navigate.Execute(new ImportConfigViewModel(Contract, null, null))?.Log(this, $"Route to Import for id: {Contract}")!;
                        break;

                    case RouteOption.Update:
                        await HostScreen?.Router.Navigate.Execute(new FirmwareUpdateViewModel(Contract, null, null))?.Log(this, $"Route to Firmware Update for id: {Contract}")!;
                        break;
                }
            })
            .DisposeWith(d);

            // First checks asynchronously that the file still exists, then switches to the main
            // thread to change its pinned state. The resulting list change comes back through
            // OnFileUpdated, not from this command.
            TogglePinCommand = ReactiveCommand.CreateFromTask(async (StorageFileModel item) =>
            {
                //Ensure the file exists before toggling it's pinned state, otherwise it must be removed from both.
                IFileService? fileService = Locator.Current.GetService<IFileService>();
                if (await fileService!.TryGetFileFromPathAsync(item.Path) == null)
                {
                    // The alert interaction is raised on the main thread, where the view registers
                    // its handler.
                    MainThreadScheduler.Schedule(() =>
                    {
                        ShowAlert.Handle(new AlertViewModel("File Not Found", "Could not toggle the files pinned state, because the file could not be found on the system.")).Subscribe(res =>
                        {
                            // If there is a dialog result, it means the user said to remove both!
                            fileService.RemoveBoth(item.Path);
                        });
                    });

                    return;
                }

                MainThreadScheduler.Schedule(() =>
                {
                    // The toggle direction comes from the item's own State flags: pinned items are
                    // unpinned, all others are pinned, and the TryAddPinned result is discarded.
                    if (item.State.HasFlag(StoredFileState.Pinned))
                    {
                        fileService.RemovePinned(item.Path);
                        return;
                    }
                    
                    fileService.TryAddPinned(item.Path, out _);
                });
            }).DisposeWith(d);

            // When the file service is missing, the existence check is skipped, but
            // OpenConfigurationFile fetches the service again and logs if it is absent.
            OpenFileCommand = ReactiveCommand.CreateFromTask(async (StorageFileModel item) =>
            {
                //Ensure the file exists before trying to open it, otherwise it must be removed from both.
                IFileService? fileService = Locator.Current.GetService<IFileService>();
                if (fileService != null)
                {
                    if (await fileService.TryGetFileFromPathAsync(item.Path) == null)
                    {
                        MainThreadScheduler.Schedule(() =>
                        {
                            ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration", "Could not find the file to open.")).Subscribe(res =>
                            {
                                // If there is a dialog result, it means the user said to remove both!
                                fileService.RemoveBoth(item.Path);
                            });
                        });
                        return;
                    }
                }

                await OpenConfigurationFile(item.Path);
            }).DisposeWith(d);

            // Reveals the file in the platform's file manager once it is confirmed to exist.
            // Windows and macOS return after their tool exits, Linux returns only on success, and
            // every other case falls back to opening the containing folder.
            OpenFileLocationCommand = ReactiveCommand.CreateFromTask(async (StorageFileModel item) =>
            {
                //Ensure the file exists before trying to open it, otherwise it must be removed from both.
                IFileService? fileService = Locator.Current.GetService<IFileService>();
                if (fileService != null)
                {
                    if (await fileService.TryGetFileFromPathAsync(item.Path) == null)
                    {
                        MainThreadScheduler.Schedule(() =>
                        {
                            ShowAlert.Handle(new AlertViewModel("File Not Found", "Could not open the file location, because the file could not be found on the system.")).Subscribe(res =>
                            {
                                // If there is a dialog result, it means the user said to remove both!
                                fileService.RemoveBoth(item.Path);
                            });
                        });
                        return;
                    }
                }

                // If we've reached this point, the file exists, so we can open the windows explorer, etc...
                // We will handle showing the file differently on each platform.

                // Windows
                if (OperatingSystem.IsWindows())
                {
                    using Process fileOpener = new Process();
                    fileOpener.StartInfo.FileName = "explorer";
                    // Uses explorer's /select switch with the path wrapped in quotes, so a path
                    // with spaces stays one argument and the file is highlighted in its folder.
                    fileOpener.StartInfo.Arguments = "/select, \"" + item.Path + "\"";
                    fileOpener.Start();
                    await fileOpener.WaitForExitAsync();
                    return;
                }
                
                // Mac
                if (OperatingSystem.IsMacOS())
                {
                    using Process fileOpener = new Process();
                    fileOpener.StartInfo.FileName = "open";
                    // open -R reveals the item in Finder; ArgumentList passes the path as its own
                    // argument, so no manual quoting is needed.
                    fileOpener.StartInfo.ArgumentList.Add("-R");
                    fileOpener.StartInfo.ArgumentList.Add(item.Path);
                    fileOpener.StartInfo.UseShellExecute = false;
                    fileOpener.Start();
                    await fileOpener.WaitForExitAsync();
                    return;
                }

                // Linux
                if (OperatingSystem.IsLinux())
                {
                    using Process fileOpener = new()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "dbus-send",
                            ArgumentList =
                            {
                                "--print-reply",
                                "--dest=org.freedesktop.FileManager1",
                                "/org/freedesktop/FileManager1",
                                "org.freedesktop.FileManager1.ShowItems",
                                "array:string:file://" + item.Path,
                                "string:"
                            },
                            UseShellExecute = true
                        }
                    };
                    fileOpener.Start();
                    await fileOpener.WaitForExitAsync();

                    // Exit code 0 means the D-Bus call got a reply; any other code falls through
                    // to the folder fallback below.
                    if (fileOpener.ExitCode == 0)
                        return;
                }

                // Default
                {
                    using Process folderOpener = new Process();
                    // The directory of the file, such as /home/u for /home/u/a.ccf, is launched
                    // through the shell so the system's default folder handler opens it.
                    folderOpener.StartInfo.FileName = Path.GetDirectoryName(item.Path);
                    folderOpener.StartInfo.UseShellExecute = true;
                    folderOpener.Start();
                    await folderOpener.WaitForExitAsync();
                }

            }).DisposeWith(d);

            // Synchronous and recents-only: pinned state is left alone, and the visible list
            // updates when the service raises its Remove event.
            RemoveFileCommand = ReactiveCommand.Create((StorageFileModel item) =>
            {
                //Remove the file from the recents list 
                IFileService? fileService = Locator.Current.GetService<IFileService>();
                fileService!.RemoveRecent(item.Path);

                return;
            }).DisposeWith(d);

            // Initialize the file service (which will get recents data from system)
            // This is intentionally run here so the recents data will be returned to the UI thread.
            Locator.Current.GetService<IFileService>()!
                .Init();

            // Opens a file supplied at launch; scheduled on the main thread so the alert
            // interaction and navigation run there.
            if (!string.IsNullOrWhiteSpace(_openWithPath))
            {
                MainThreadScheduler.ScheduleAsync(async (s, ct) =>
                    {
                        await Task.Yield(); // after the view's activation has registered its alert handler
                        await OpenConfigurationFile(_openWithPath!);
                        // Cleared after the attempt; OpenConfigurationFile catches its own
                        // exceptions, so this line runs even when the open fails.
                        _openWithPath = string.Empty;
                    });
            }

            // Runs on deactivation, emptying both backing lists and bound collections; any
            // exception during clearing is swallowed.
            Disposable.Create(() =>
            {
                try
                {
                    this._recentFiles?.Clear();
                    this._pinnedFiles?.Clear();
                    this.RecentFiles?.Clear();
                    this.PinnedFiles?.Clear();
                }
                catch (Exception)
                { /* ignore only used for dispose */ }
            }).DisposeWith(d);
        });
    }

    /// <summary>
    /// Shows a single-file picker starting in the app folder and filtered to configuration files,
    /// then reads, imports and records the chosen file. It returns the imported product, or null on
    /// cancel, import failure or any exception, which is logged.
    /// </summary>
    private async Task<Product?> OpenFileFromDialog()
    {
        try
        {
            IFileService? fileService = Locator.Current.GetService<IFileService>();
            if (fileService == null)
                throw new NullReferenceException("Missing file service instance.");


            IFileService fs = fileService;
            // May be null; the picker then opens at its default location.
            IStorageFolder? appFolder = await fs.TryGetFolderFromPathAsync(fs.AppFolderPath);

            FilePickerOpenOptions opt = new FilePickerOpenOptions
            {
                AllowMultiple = false
            };

            opt.SuggestedStartLocation = appFolder;
            opt.FileTypeFilter = new[]
            {
                new FilePickerFileType("Ralsanix Configuration File")
                {
                    // Patterns, Apple type identifiers and MIME types are each given so the filter
                    // works on each platform's picker.
                    Patterns = new[] { "*.ccf" },
                    AppleUniformTypeIdentifiers = new[] { "public.delimited-values-text" },
                    MimeTypes = new[] { "text/plain" }
                }
            };
            opt.Title = "Open Configuration";

            IEnumerable<IStorageFile>? result = await fileService.OpenFilePickerAsync(opt);

            // Open was cancelled
            if (result == null)
                return null;


            // First throws on an empty result; the outer catch logs that and returns null.
            IStorageFile? file = result.First();

            await using Stream sr = await file.OpenReadAsync();
            using (StreamReader reader = new StreamReader(sr, Encoding.UTF8))
            {
                // The whole file is read into memory as UTF-8 text before parsing.
                string fileContents = await reader.ReadToEndAsync();
                
                reader.Close();
                reader.Dispose();
                sr.Close();
                await sr.DisposeAsync();
                
                string fileName = file.Name;
                // Strips the extension case-insensitively, so Config.CCF becomes Config; Replace
                // removes every occurrence, so my.ccf.ccf becomes my.
                if (fileName.EndsWith(".ccf", StringComparison.OrdinalIgnoreCase))
                    fileName = fileName.Replace(".ccf", "", StringComparison.OrdinalIgnoreCase);

                bool success;
                Product? importProduct;
                try
                {
                    // A false result and a null product both count as failure; the alert is
                    // awaited before null is returned.
                    success = Factory.ImportConfiguration(fileContents, out importProduct);
                    if (!success || importProduct == null)
                    {
                        await ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration",
                            $"The configuration file: {file.Name}, could not be opened due to invalid or non-recoverable data."));
                        return null;
                    }

                    // Stored only after a successful import, so the name always matches the
                    // product being returned.
                    _openedFileName = fileName;
                }
                catch (Exception e)
                {
                    await ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration",
                            $"The configuration file: {file.Name}, could not be opened due to an internal exception when interpreting the data.\n\nException: {e.Message}"));
                    return null;
                }

                // Recent-file bookkeeping has its own try, so a failure here is only logged and
                // the imported product is still returned.
                try
                {
                    // Returns null when the picked item has no local file-system path, in which
                    // case recents are not updated.
                    string? path = file.TryGetLocalPath();
                    if (path != null)
                    {
                        // On MacOS, Windows we must check if the last folder is denoted by '/', remove this.
                        if (Path.EndsInDirectorySeparator(path))
                            path = Path.TrimEndingDirectorySeparator(path);

                        FileInfo info = new FileInfo(path);
                        // Writes the file's last access time to the file system; if that throws,
                        // AddRecent is skipped and the catch below logs the error.
                        info.LastAccessTime = DateTime.Now;
                        fileService.AddRecent(path);
                    }
                    else
                    {
                        this.Log().Error("Failed to add the file to recents as we could not obtain a valid local path for the item.");
                    }
                }
                catch (Exception e)
                {
                    this.Log().Error(e);
                }

                return importProduct;
            }
        }
        catch (Exception e)
        {
            this.Log().Error(e);
            return null;
        }
    }

    /// <summary>
    /// Opens a configuration by path, following the same read, import and recents steps as the
    /// picker flow, then navigates to the edit view itself. Every failure ends in an alert, a log
    /// entry, or both, and nothing is returned.
    /// </summary>
    private async Task OpenConfigurationFile(string filePath)
    {
        try
        {
            IFileService? fileService = Locator.Current.GetService<IFileService>();
            if (fileService == null)
                throw new NullReferenceException("Missing file service instance.");
            
            IStorageFile? file = await fileService.TryGetFileFromPathAsync(filePath);
            if (file == null)
            {
                await ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration",
                    "Could not find the file to open."));
                // The throw sends control to the outer catch, which only logs, so the user sees
                // the alert once.
                throw new Exception("Could not find the file to open.");
            }

            await using Stream str = await file.OpenReadAsync();
            using (StreamReader reader = new StreamReader(str, Encoding.UTF8))
            {
                string fileContents = await reader.ReadToEndAsync();
                
                reader.Close();
                reader.Dispose();
                str.Close();
                await str.DisposeAsync();
                
                string fileName = file.Name;
                if (fileName.EndsWith(".ccf", StringComparison.OrdinalIgnoreCase))
                    fileName = fileName.Replace(".ccf", "", StringComparison.OrdinalIgnoreCase);

                bool success;
                Product? importProduct;
                try
                {
                    // The same import rules apply as in the picker flow, but on failure this
                    // method returns without navigating.
                    success = Factory.ImportConfiguration(fileContents, out importProduct);
                    if (!success || importProduct == null)
                    {
                        await ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration",
                            $"The configuration file: {file.Name}, could not be opened due to invalid or non-recoverable data."));
                        return;
                    }
                }
                catch (Exception e)
                {
                    await ShowAlert.Handle(new AlertViewModel("Failed to Open Configuration",
                        $"The configuration file: {file.Name}, could not be opened due to an internal exception when interpreting the data.\n\nException: {e.Message}"));
                    return;
                }

                // As in the picker flow, recents errors are logged without stopping navigation.
                try
                {
                    string? path = file.TryGetLocalPath();
                    if (path != null)
                    {
                        // On MacOS, Windows we must check if the last folder is denoted by '/', remove this.
                        if (Path.EndsInDirectorySeparator(path))
                            path = Path.TrimEndingDirectorySeparator(path);

                        FileInfo info = new FileInfo(path);
                        info.LastAccessTime = DateTime.Now;
                        fileService.AddRecent(path);
                    }
                    else
                    {
                        this.Log().Error("Failed to add the file to recents as we could not obtain a valid local path for the item.");
                    }
                }
                catch (Exception e)
                {
                    this.Log().Error(e);
                }

                // Navigation happens only after a successful import and uses this method's local
                // file name, not _openedFileName.
                await HostScreen?.Router.Navigate.Execute(new EditConfigViewModel(fileName, importProduct, Contract, false, true))?.Log(this, $"Route to Edit for id: {Contract}")!;
            }
        }
        catch (Exception e)
        {
            this.Log().Error(e);
        }
    }
}
