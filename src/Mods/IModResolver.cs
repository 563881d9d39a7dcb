using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ModManagement;
using SongsOfConquest.Modding;

namespace SongsOfConquest.Mods
{
    /// <summary>
    /// IModResolver derivatives are responsible for finding and resolving all content within mods per unique content type.
    /// </summary>
    public interface IModResolver
    {
        /// <summary>
        /// Called to find all content for the specific IModResolver derivative, taking the given mods and resolving their features in the game.
        /// </summary>
        UniTask Resolve(IEnumerable<IMod> mods, List<ModErrorMessage> errors, AllowedMods allowedMods, List<IMod> resolvedModsResult, System.Threading.CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Called when mods are going to be reloaded, this method should clear any dynamic content previously added at runtime overwriting the old. 
        /// </summary>
        void Clear();
    }
}
