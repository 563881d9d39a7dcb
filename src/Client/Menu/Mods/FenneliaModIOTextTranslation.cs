/*
 * Sets the attached text component to the localized string for a serialized key each time the
 * object is enabled.
 */
using SongsOfConquest.Common.Localization;
using TMPro;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Mods
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class FenneliaModIOTextTranslation : MonoBehaviour
    {
        [SerializeField] private string _key;

        [SerializeField] private TextMeshProUGUI _text;

        private void OnEnable()
        {
            // A missing key only logs a warning, and the lookup below still runs and assigns
            // whatever it returns.
            if (!GlobalLocalizationVariables.LocalizationHandler.HasKey(_key))
            {
                Debug.LogWarning("Could not find and localize key " + _key);
            }
            _text.text = GlobalLocalizationVariables.LocalizationHandler.GetText(_key);
        }
    }
}
