// Stand-in for UnityEngine.UI.Text (Unity UI): a legacy text graphic; the screen shows its text.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        protected internal override string Describe()
        {
            if (!enabled || string.IsNullOrEmpty(m_Text))
            {
                return null;
            }
            return "\"" + m_Text + "\"";
        }
    }
}
