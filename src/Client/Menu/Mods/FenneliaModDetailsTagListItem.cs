/*
 * Replaces a mod tag label with localized text once the base setup has run.
 */
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.Client.Menu.Mods
{
    public class FenneliaModDetailsTagListItem : ModDetailsTagListItem
    {
        public override void Setup(string title)
        {
            base.Setup(title);

            // Spaces are stripped to build the key, so "Game Mode" looks up
            // ModBrowser/Tag/GameMode, and the raw title is passed along with it.
            text.text = GlobalLocalizationVariables.LocalizationHandler.TryGetText("ModBrowser/Tag/" + title.Replace(" ", string.Empty), title);
        }
    }
    
}
