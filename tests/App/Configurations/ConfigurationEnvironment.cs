using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Interfaces;
using Customizer.Services;
using Splat;
using Customizer.Models;
using Customizer.ViewModels.Home;
using Xunit;

namespace Customizer.Tests.App.Configurations;

internal static class ConfigurationEnvironment
{
    public static T? Find<T>(Control root) where T : Control =>
        root.GetVisualDescendants().OfType<T>().FirstOrDefault(c => c.IsEffectivelyVisible);

    /// <summary>Runs the UI thread's queue until <paramref name="find"/> gives something.</summary>
    public static T WaitFor<T>(Func<T?> find) where T : class
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            Dispatcher.UIThread.RunJobs();
            if (find() is { } found) return found;
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), $"timed out waiting for {typeof(T).Name}");
            Thread.Sleep(10);
        }
    }

    /// <summary>The main window, with the account service App registers for its desktop lifetime.</summary>
    public static MainWindow ShowMainWindow()
    {
        if (Locator.Current.GetService<AccountService>() is null)
            Locator.CurrentMutable.RegisterConstant(new AccountService());
        var window = new MainWindow();
        window.Show();
        return window;
    }

    public static void WaitUntil(Func<bool> condition) => WaitFor(() => condition() ? new object() : null);

    /// <summary>The editors' page of a menu, as selecting it in the edit page's tree shows it.</summary>
    public static EditControlsViewModel Page(EditConfigViewModel vm, string menu)
    {
        vm.SelectedMenu = vm.NavigationItems.GetNodes().First(x => x.Content == menu);
        return vm.SelectedViewModel;
    }

    /// <summary>A parameter's editor on a page, activated as its view activates it.</summary>
    public static T Editor<T>(EditControlsViewModel page, string key) where T : Customizer.ViewModels.ParameterViewModelBase
    {
        var editor = page.Controls.OfType<T>().First(x => x.Key == key);
        editor.Activator.Activate();
        editor.OnRefresh();
        return editor;
    }
}

/// <summary>
/// The file pickers answered as a user would: the save picker picks <see cref="SavePath"/>. Files are the window's
/// storage provider's; the recent list is kept as the app's file service keeps it.
/// </summary>
internal sealed class PickedFileService(TopLevel topLevel, string folder) : IFileService
{
    private readonly System.Reactive.Subjects.Subject<StoredFileUpdate> _updates = new();
    public readonly List<string> Recent = new();

    public string SavePath { get; set; } = Path.Combine(folder, "picked.ccf");
    public string AppFolderPath => folder;
    public IObservable<StoredFileUpdate> OnFileUpdated => _updates;

    public void Init()
    {
        foreach (var path in Enumerable.Reverse(Recent))
            _updates.OnNext(new StoredFileUpdate(new StorageFileModel(path, StoredFileState.Recent), StoredFileAction.Add, StoredFileState.Recent));
    }

    public Task<IStorageFile?> TryGetFileFromPathAsync(string path) => topLevel.StorageProvider.TryGetFileFromPathAsync(path);

    public Task<IStorageFolder?> TryGetFolderFromPathAsync(string path) => topLevel.StorageProvider.TryGetFolderFromPathAsync(path);

    public async Task<IReadOnlyList<IStorageFile>?> OpenFilePickerAsync(FilePickerOpenOptions options) =>
        new[] { (await TryGetFileFromPathAsync(SavePath))! };

    public async Task<IStorageFile?> SaveFilePickerAsync(FilePickerSaveOptions options)
    {
        await File.WriteAllTextAsync(SavePath, string.Empty);
        return await TryGetFileFromPathAsync(SavePath);
    }

    public void AddRecent(string path)
    {
        Recent.Remove(path);
        Recent.Insert(0, path);
    }

    public void RemoveRecent(string path) => Recent.Remove(path);
    public bool TryAddPinned(string path, out StorageFileModel? file) { file = null; return false; }
    public void RemovePinned(string path) { }
    public void RemoveBoth(string path) => Recent.Remove(path);
}
