/*
 * Fills a text box: the title is upper-cased before SetText, the body is set directly, and the
 * click action is handed to SetButton.
 */
using System;
using TMPro;

namespace Core.Objects.Scripts
{
    public class TextboxScript : BaseScript
    {

        public void Init(string title, string body, Action buttonOnclick)
        {
            SetText(title.ToUpper());
            SetBody(body);
            SetButton(buttonOnclick);
        }


        private void SetBody(string body)
        {
            // The body label must be the second child and carry a TextMeshProUGUI; otherwise this
            // line throws.
            var textBody = gameObject.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            textBody.text = body;
        }
    }
}
