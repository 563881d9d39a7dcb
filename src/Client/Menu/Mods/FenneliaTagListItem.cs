/*
 * Localizes a tag entry's title once the base setup has run, using ModBrowser/Tag/ plus the tag
 * name with spaces removed.
 */
using ModIOBrowser.Implementation;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Mods
{
    public class FenneliaTagListItem : TagListItem
    {
        public override void Setup(string tagName, string tagCategory)
        {
            base.Setup(tagName, tagCategory);

            // Tags in the Languages category keep the title set by the base setup.
            if (tagCategory != "Languages")
            {
                title.text = GlobalLocalizationVariables.LocalizationHandler.GetText("ModBrowser/Tag/" + tagName.Replace(" ", string.Empty));
            }
        }
    }
    
}
