/*
 * Translates every option of the attached dropdown once, on Awake. Each option's current text is
 * used as a key under ModBrowser/, and the option text is overwritten in place with the result.
 */
using ModIOBrowser;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Mods
{
    [RequireComponent(typeof(MultiTargetDropdown))]
    public class FenneliaModIODropdownTranslation : MonoBehaviour
    {
        [SerializeField] private MultiTargetDropdown _multiTargetDropdown;

        private void Awake()
        {
            foreach (TMPro.TMP_Dropdown.OptionData dropdownOption in _multiTargetDropdown.options)
            {
                dropdownOption.text = GlobalLocalizationVariables.LocalizationHandler.GetText("ModBrowser/" + dropdownOption.text);
            }
        }
    }
}
