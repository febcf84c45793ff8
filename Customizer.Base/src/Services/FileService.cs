/*
 * Keeps the recent and pinned configuration files in two in-memory lists, saved as paths to
 * files.json in the application folder, and wraps the window's storage provider for file pickers.
 * Init reads the store once, then replays every entry as an Add update so listeners can build
 * their views. Each add or remove changes a list, sets or clears that list's flag on the file's
 * State, emits a StoredFileUpdate and then rewrites the whole store. A path held in both lists
 * shares one StorageFileModel, looked up through Find, so its State can carry both flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Customizer.Interfaces;
using Customizer.Models;
using Splat;

namespace Customizer.Services;

/// <summary>
/// File pickers of the main window's storage provider, and the recent and pinned configuration files,
/// kept in a small JSON file in the application folder.
/// </summary>
public class FileService : IFileService, IEnableLogger
{
    /// <summary>
    /// Cap on the recent list; AddRecent trims past it from the end, so adding an eleventh file
    /// drops the entry at index 10.
    /// </summary>
    private const int MaxRecentFiles = 10;
    private const string StoreFileName = "files.json";

    private readonly TopLevel _topLevel;
    private readonly Subject<StoredFileUpdate> _onFileUpdated = new();
    private readonly List<StorageFileModel> _recentFiles = new();
    private readonly List<StorageFileModel> _pinnedFiles = new();
    /// <summary>
    /// Load appends to the lists, so running it twice would duplicate entries; this flag lets later
    /// Init calls only replay.
    /// </summary>
    private bool _isLoaded;

    public FileService(TopLevel topLevel)
    {
        _topLevel = topLevel;
        // Documents/Customizer, as the logs; where there is no documents folder, the home folder.
        var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (string.IsNullOrEmpty(documents))
            documents = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        AppFolderPath = Path.Combine(documents, "Customizer");
    }

    public string AppFolderPath { get; }

    public IObservable<StoredFileUpdate> OnFileUpdated => _onFileUpdated;

    private string StorePath => Path.Combine(AppFolderPath, StoreFileName);

    public void Init()
    {
        if (!_isLoaded)
        {
            Load();
            _isLoaded = true;
        }

        // Listeners insert each file at the top of their list, so the oldest goes first.
        for (var i = _recentFiles.Count - 1; i >= 0; i--)
            _onFileUpdated.OnNext(new StoredFileUpdate(_recentFiles[i], StoredFileAction.Add, StoredFileState.Recent));

        // Pinned entries follow recent ones, so a file in both lists is announced twice, once per
        // state, with the same model.
        for (var i = _pinnedFiles.Count - 1; i >= 0; i--)
            _onFileUpdated.OnNext(new StoredFileUpdate(_pinnedFiles[i], StoredFileAction.Add, StoredFileState.Pinned));
    }

    public Task<IStorageFile?> TryGetFileFromPathAsync(string path) =>
        _topLevel.StorageProvider.TryGetFileFromPathAsync(path);

    public Task<IStorageFolder?> TryGetFolderFromPathAsync(string path) =>
        _topLevel.StorageProvider.TryGetFolderFromPathAsync(path);

    public async Task<IReadOnlyList<IStorageFile>?> OpenFilePickerAsync(FilePickerOpenOptions options)
    {
        // the storage provider's dialogs belong to the UI thread; pages ask from their task threads too
        var files = await Dispatcher.UIThread.InvokeAsync(() => _topLevel.StorageProvider.OpenFilePickerAsync(options));
        // An empty selection becomes null, which is what IFileService promises callers.
        return files.Count == 0 ? null : files;
    }

    public Task<IStorageFile?> SaveFilePickerAsync(FilePickerSaveOptions options) =>
        Dispatcher.UIThread.InvokeAsync(() => _topLevel.StorageProvider.SaveFilePickerAsync(options));

    public void AddRecent(string path)
    {
        // Reusing the model from either list keeps a pinned file and its recent entry as one
        // object.
        var file = Find(path) ?? new StorageFileModel(path, StoredFileState.None);

        // A file that is already recent moves to the top; the Remove update lets listeners drop
        // its old row before the Add inserts the new one.
        if (_recentFiles.Remove(file))
            _onFileUpdated.OnNext(new StoredFileUpdate(file, StoredFileAction.Remove, StoredFileState.Recent));

        _recentFiles.Insert(0, file);
        file.State |= StoredFileState.Recent;
        _onFileUpdated.OnNext(new StoredFileUpdate(file, StoredFileAction.Add, StoredFileState.Recent));

        while (_recentFiles.Count > MaxRecentFiles)
            RemoveFrom(_recentFiles, _recentFiles[^1], StoredFileState.Recent);

        Save();
    }

    public void RemoveRecent(string path)
    {
        // An unknown path changes nothing but the store is still rewritten.
        if (Find(path) is { } file)
            RemoveFrom(_recentFiles, file, StoredFileState.Recent);

        Save();
    }

    public bool TryAddPinned(string path, out StorageFileModel? file)
    {
        file = Find(path);
        // Pinning a file twice returns false with file set to the existing model, and emits and
        // saves nothing.
        if (file is not null && _pinnedFiles.Contains(file))
            return false;

        file ??= new StorageFileModel(path, StoredFileState.None);
        _pinnedFiles.Insert(0, file);
        file.State |= StoredFileState.Pinned;
        _onFileUpdated.OnNext(new StoredFileUpdate(file, StoredFileAction.Add, StoredFileState.Pinned));

        Save();
        return true;
    }

    public void RemovePinned(string path)
    {
        if (Find(path) is { } file)
            RemoveFrom(_pinnedFiles, file, StoredFileState.Pinned);

        Save();
    }

    public void RemoveBoth(string path)
    {
        if (Find(path) is { } file)
        {
            RemoveFrom(_pinnedFiles, file, StoredFileState.Pinned);
            RemoveFrom(_recentFiles, file, StoredFileState.Recent);
        }

        Save();
    }

    /// <summary>
    /// The recent list is searched first; Load relies on this to give a path found in both lists a
    /// single model.
    /// </summary>
    private StorageFileModel? Find(string path) =>
        _recentFiles.Concat(_pinnedFiles).FirstOrDefault(x => x.Path == path);

    private void RemoveFrom(List<StorageFileModel> list, StorageFileModel file, StoredFileState state)
    {
        // A file missing from this list keeps its flags and emits nothing, so RemoveBoth can call
        // this for both lists.
        if (!list.Remove(file))
            return;

        // Only this list's flag is cleared, e.g. Recent | Pinned minus Pinned leaves Recent.
        file.State &= ~state;
        _onFileUpdated.OnNext(new StoredFileUpdate(file, StoredFileAction.Remove, state));
    }

    private void Load()
    {
        try
        {
            // A missing store leaves both lists empty; read or parse errors are logged and keep
            // whatever was loaded up to that point.
            if (!File.Exists(StorePath))
                return;

            var stored = JsonSerializer.Deserialize<StoredFiles>(File.ReadAllText(StorePath));
            if (stored is null)
                return;

            foreach (var path in stored.Recent)
            {
                var file = new StorageFileModel(path, StoredFileState.Recent);
                _recentFiles.Add(file);
            }

            foreach (var path in stored.Pinned)
            {
                // Reuses the model already created from the recent list, so a path in both gets
                // one model with both flags.
                var file = Find(path) ?? new StorageFileModel(path, StoredFileState.None);
                file.State |= StoredFileState.Pinned;
                _pinnedFiles.Add(file);
            }
        }
        catch (Exception e)
        {
            this.Log().Error(e, "Failed to read the recent and pinned files.");
        }
    }

    private void Save()
    {
        try
        {
            Directory.CreateDirectory(AppFolderPath);
            var stored = new StoredFiles
            {
                Recent = _recentFiles.Select(x => x.Path).ToList(),
                Pinned = _pinnedFiles.Select(x => x.Path).ToList()
            };
            // Both lists are written newest first, because additions are inserted at index 0.
            File.WriteAllText(StorePath, JsonSerializer.Serialize(stored));
        }
        catch (Exception e)
        {
            this.Log().Error(e, "Failed to save the recent and pinned files.");
        }
    }

    /// <summary>
    /// Shape of files.json: the paths of each list in list order.
    /// </summary>
    private sealed class StoredFiles
    {
        public List<string> Recent { get; set; } = new();

        public List<string> Pinned { get; set; } = new();
    }
}
