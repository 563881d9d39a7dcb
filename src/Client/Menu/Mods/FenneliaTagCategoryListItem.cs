/*
 * Localizes a tag category heading once the base setup has run, using the category name with
 * spaces removed; "Content Type" becomes the key ModBrowser/TagCategory/ContentType.
 */
using ModIOBrowser.Implementation;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Mods
{
    public class FenneliaTagCategoryListItem : TagCategoryListItem
    {
        public override void Setup(string tagName)
        {
            base.Setup(tagName);

            title.text = GlobalLocalizationVariables.LocalizationHandler.GetText("ModBrowser/TagCategory/" + tagName.Replace(" ", string.Empty));
        }
    }
    
}
