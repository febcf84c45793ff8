using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.Models
{
    /// <summary>
    /// A configuration file in the recent or pinned list.
    /// </summary>
    public class StorageFileModel : ReactiveObject
    {
        public StorageFileModel(string path, StoredFileState state)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
            State = state;
        }

        public string Path { get; }

        public string Name { get; }

        [Reactive] public StoredFileState State { get; set; }
    }

    /// <summary>
    /// The lists a stored file is in.
    /// </summary>
    [Flags]
    public enum StoredFileState
    {
        None = 0,
        Recent = 1,
        Pinned = 2
    }

    public enum StoredFileAction
    {
        Add,
        Remove
    }

    /// <summary>
    /// A file added to or removed from the lists named by <see cref="State"/>.
    /// </summary>
    public sealed record StoredFileUpdate(StorageFileModel File, StoredFileAction Action, StoredFileState State);
}
