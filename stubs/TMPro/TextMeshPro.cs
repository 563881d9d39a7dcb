// Stand-in for TextMesh Pro's text component and dropdown option (TMPro).
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }

    public class TMP_Dropdown
    {
        public class OptionData
        {
            public string text { get; set; }
        }
    }
}
