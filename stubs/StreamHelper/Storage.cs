// Replacement for the converter engine's output storage types (stand-in, not the maker's code): the output is a file.
namespace StreamHelper
{
    public interface IStorage
    {
        string FilePath { get; }
    }

    public class FileStorage : IStorage
    {
        public FileStorage(string path)
        {
            FilePath = path;
        }

        public string FilePath { get; }
    }

    /// <summary>Where the converter writes; the first argument of the original is not used.</summary>
    public class StorageOutputTarget
    {
        public StorageOutputTarget(object owner, IStorage storage)
        {
            Storage = storage;
        }

        public IStorage Storage { get; }
    }

    public static class OutputPathBuilder
    {
        public static string GetOutputFullPath(IStorage storage)
        {
            return storage.FilePath;
        }
    }
}
