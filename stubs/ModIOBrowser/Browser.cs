// Stand-in for the mod service's browser overlay and its UI pieces (ModIOBrowser).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using ModIOBrowser.Implementation;
using TMPro;
using UnityEngine;

namespace ModIOBrowser
{
    /// <summary>
    /// The overlay's prefab: CreateScreen returns the screen root inactive, with a
    /// TextMeshProUGUI and a MultiTargetDropdown on it.
    /// </summary>
    public class BrowserPrefab
    {
        public Func<GameObject> CreateScreen { get; set; }
        public Func<TagCategoryListItem> CreateTagCategoryItem { get; set; }
        public Func<TagListItem> CreateTagItem { get; set; }
        public Func<ModDetailsTagListItem> CreateModDetailsTagItem { get; set; }
    }

    /// <summary>
    /// Opening builds the screen and list items from Prefab, shows them a frame, then closes.
    /// </summary>
    public static class Browser
    {
        private static readonly Dictionary<string, string[]> _tagCategories = new Dictionary<string, string[]>
        {
            ["Content Type"] = new[] { "Map Pack", "Commander" },
            ["Languages"] = new[] { "English", "Deutsch" }
        };

        private static readonly string[] _modDetailsTags = { "Map Pack", "Total Conversion" };

        public static BrowserPrefab Prefab { get; set; }

        public static async UniTask Open()
        {
            var screen = Prefab.CreateScreen();
            screen.SetActive(true);
            Debug.Log("Mod browser opened: " + screen.GetComponent<TextMeshProUGUI>().text);
            Debug.Log("Sort options: " + string.Join(", ", screen.GetComponent<MultiTargetDropdown>().options.Select(option => option.text)));
            foreach (var category in _tagCategories)
            {
                var categoryItem = Prefab.CreateTagCategoryItem();
                categoryItem.Setup(category.Key);
                Debug.Log("Tag category: " + categoryItem.title.text);
                foreach (var tag in category.Value)
                {
                    var tagItem = Prefab.CreateTagItem();
                    tagItem.Setup(tag, category.Key);
                    Debug.Log("Tag: " + tagItem.title.text);
                }
            }
            foreach (var tag in _modDetailsTags)
            {
                var detailsItem = Prefab.CreateModDetailsTagItem();
                detailsItem.Setup(tag);
                Debug.Log("Mod details tag: " + detailsItem.text.text);
            }

            await Task.Yield();
            screen.SetActive(false);
            Debug.Log("Mod browser closed");
        }
    }

    public class TranslationManager : MonoBehaviour
    {
        protected Dictionary<string, string> translations = new Dictionary<string, string>();

        protected virtual void Awake()
        {
            ForceChangeLanguage(TranslatedLanguages.English);
        }

        protected virtual void ForceChangeLanguage(TranslatedLanguages language)
        {
            translations.Clear();
            foreach (Match match in Regex.Matches(GetTranslationResource(language).text, "msgid \"(.+)\"\\s+msgstr \"(.*)\""))
            {
                translations.Add(match.Groups[1].Value, match.Groups[2].Value);
            }
            ApplyTranslations();
        }

        protected void ApplyTranslations()
        {
            foreach (var translation in translations)
            {
                Debug.Log(translation.Key + " -> " + translation.Value);
            }
        }

        protected TextAsset GetTranslationResource(TranslatedLanguages language) =>
            new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ModIOBrowser", language + ".po")));
    }

    public class MultiTargetDropdown : MonoBehaviour
    {
        public List<TMP_Dropdown.OptionData> options { get; } = new List<TMP_Dropdown.OptionData>();
    }
}

namespace ModIOBrowser.Implementation
{
    public enum TranslatedLanguages
    {
        English
    }

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TagCategoryListItem : MonoBehaviour
    {
        public TextMeshProUGUI title => gameObject.GetComponent<TextMeshProUGUI>();

        public virtual void Setup(string tagCategory)
        {
            title.text = tagCategory;
        }
    }

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TagListItem : MonoBehaviour
    {
        public TextMeshProUGUI title => gameObject.GetComponent<TextMeshProUGUI>();

        public virtual void Setup(string tagName, string tagCategory)
        {
            title.text = tagName;
        }
    }
}

[UnityEngine.RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class ModDetailsTagListItem : UnityEngine.MonoBehaviour
{
    public TMPro.TextMeshProUGUI text => gameObject.GetComponent<TMPro.TextMeshProUGUI>();

    public virtual void Setup(string tag)
    {
        text.text = tag;
    }
}
