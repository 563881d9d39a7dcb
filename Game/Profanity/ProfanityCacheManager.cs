/*
 * Screening runs through the platform's TextFilter. A local level's name and description are
 * masked in place. Language entries are masked only when the platform requires filtering. Both
 * operations finish before returning, and the task results they return are already complete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Common.Map;
using UnityEngine;

namespace SongsOfConquest
{
    /// <summary>
    /// Masks pack texts through the platform's filter, and remembers which map path and version
    /// were screened so a map is screened once per version.
    /// </summary>
    public class ProfanityCacheManager : IProfanityCacheManager
    {
        private readonly HashSet<string> _filteredMaps = new HashSet<string>();

        public bool ShouldFilterProfanitiesOnThisPlatform()
        {
            return TextFilter.IsRequired;
        }

        public UniTask<bool> IsMapFiltered(FileSystemPath path, string version, CancellationToken cancellationToken)
        {
            // The key joins the relative path and the version with "@", so maps/a.map at 1.2 and
            // at 1.3 count as separate entries.
            return new UniTask<bool>(Task.FromResult(_filteredMaps.Contains(MapKey(path, version))));
        }

        public void QueueForProfanityFiltering(FileSystemPath path, LocalLevel level, string version)
        {
            // Overwrites the level's name and description with their filtered forms, so callers
            // see the masked text on the same object.
            level.Name = Screen(path, level.Name);
            level.Description = Screen(path, level.Description);
            _filteredMaps.Add(MapKey(path, version));
        }

        public UniTask ApplyProfanityFilter(string languageCode, Dictionary<string, string> entries, FileSystemPath modPath, string fileName, string version, CancellationToken cancellationToken)
        {
            if (ShouldFilterProfanitiesOnThisPlatform())
            {
                // Copies the keys first, so the loop does not enumerate the dictionary while it
                // writes values back into it.
                foreach (var key in entries.Keys.ToArray())
                {
                    entries[key] = TextFilter.Filter(entries[key]);
                }
            }

            return UniTask.CompletedTask;
        }

        private static string Screen(FileSystemPath path, string text)
        {
            // A null text becomes an empty string, so the filter always gets a string and the
            // level ends up with an empty value.
            text ??= string.Empty;
            var filtered = TextFilter.Filter(text);
            // Logs only when the filter changed something, and logs the masked form rather than
            // the original text.
            if (filtered != text)
            {
                Debug.Log($"Masked profanity in {path}: {filtered}");
            }

            return filtered;
        }

        private static string MapKey(FileSystemPath path, string version)
        {
            return path.RelativePath + "@" + version;
        }
    }
}
