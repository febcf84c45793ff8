using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Customizer.Models;

namespace Customizer.Interfaces;

/// <summary>
/// File pickers and the lists of recent and pinned configuration files.
/// </summary>
public interface IFileService
{
    /// <summary>
    /// Folder where the application keeps its files.
    /// </summary>
    string AppFolderPath { get; }

    /// <summary>
    /// Emits each change of the recent and pinned lists.
    /// </summary>
    IObservable<StoredFileUpdate> OnFileUpdated { get; }

    /// <summary>
    /// Loads the stored lists (once) and emits every stored file on <see cref="OnFileUpdated"/>.
    /// </summary>
    void Init();

    Task<IStorageFile?> TryGetFileFromPathAsync(string path);

    Task<IStorageFolder?> TryGetFolderFromPathAsync(string path);

    /// <summary>
    /// Shows the open file picker; null when the user picks nothing.
    /// </summary>
    Task<IReadOnlyList<IStorageFile>?> OpenFilePickerAsync(FilePickerOpenOptions options);

    /// <summary>
    /// Shows the save file picker; null when cancelled.
    /// </summary>
    Task<IStorageFile?> SaveFilePickerAsync(FilePickerSaveOptions options);

    void AddRecent(string path);

    void RemoveRecent(string path);

    bool TryAddPinned(string path, out StorageFileModel? file);

    void RemovePinned(string path);

    void RemoveBoth(string path);
}
