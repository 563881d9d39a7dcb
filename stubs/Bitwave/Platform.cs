// Replacement for the platform layer (Bitwave.Platform).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using ModIOBrowser;

namespace Bitwave.Platform
{
    public class FileSystemPath
    {
        private FileSystemPath(string relativePath)
        {
            RelativePath = relativePath;
            FullPath = Path.GetFullPath(Path.Combine(PrimaryUserRoot, relativePath));
        }

        public static string PrimaryUserRoot { get; set; }

        public string RelativePath { get; }

        public string FullPath { get; }

        public static FileSystemPath ForPrimaryUser(string relativePath) => new FileSystemPath(relativePath);

        public override string ToString() => RelativePath;
    }

    public interface IFileSystemManager
    {
        UniTask<string> ResolvePath(FileSystemPath path, CancellationToken cancellationToken);
    }

    public class FileSystemManager : IFileSystemManager
    {
        public UniTask<string> ResolvePath(FileSystemPath path, CancellationToken cancellationToken) => new UniTask<string>(Task.FromResult(path.FullPath));
    }

    public static class TextFilter
    {
        private static readonly Regex _words = new Regex(@"\b(darn|drat|heck)\b", RegexOptions.IgnoreCase);

        public static bool IsRequired { get; set; }

        public static string Filter(string text) => _words.Replace(text, match => new string('*', match.Length));
    }
}

namespace Bitwave.Platform.ModIO
{
    public enum BrowserStartMode
    {
        Browse,
        Installed
    }

    public interface IInstalledMod
    {
        FileSystemPath Path { get; }
        string Identifier { get; }
        string LatestVersion { get; }
    }

    public interface IModManager
    {
        UniTask GetInstalledMods(List<IInstalledMod> results, CancellationToken cancellationToken);
        UniTask OpenOverlay(BrowserStartMode mode);
    }

    /// <summary>
    /// Each installed mod is a folder "identifier_version" in the storage's ModIO folder.
    /// </summary>
    public class ModIOManager : IModManager
    {
        public UniTask GetInstalledMods(List<IInstalledMod> results, CancellationToken cancellationToken)
        {
            var folder = FileSystemPath.ForPrimaryUser("ModIO").FullPath;
            if (Directory.Exists(folder))
            {
                foreach (var name in Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(name => name, System.StringComparer.Ordinal))
                {
                    var separator = name.LastIndexOf('_');
                    results.Add(new InstalledMod(FileSystemPath.ForPrimaryUser(Path.Combine("ModIO", name)), name.Substring(0, separator), name.Substring(separator + 1)));
                }
            }
            return UniTask.CompletedTask;
        }

        public UniTask OpenOverlay(BrowserStartMode mode) => Browser.Open();

        private sealed record InstalledMod(FileSystemPath Path, string Identifier, string LatestVersion) : IInstalledMod;
    }
}
