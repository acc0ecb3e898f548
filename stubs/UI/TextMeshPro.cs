// Stand-in for TMPro's TextMeshProUGUI (plain: keeps its text, nothing is drawn).
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
