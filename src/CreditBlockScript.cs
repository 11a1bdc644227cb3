/*
 * Builds one credits block: each CreateIndividuals call clones the name template under this
 * object, and the divider methods switch on either a custom or the basic divider, each together
 * with the spacer.
 */
using Core.Extensions.TMProExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditBlockScript : MonoBehaviour
{
    public InkVarTextMeshProUGUI VarTitleString;
    public TextMeshProUGUI TitleString;
    public GameObject IndividualObject;
    public GameObject DividerSpacer;
    public Image CustomDivider;
    public Image BasicDivider;

    public void CreateIndividuals(string str, bool overrideUppercaseForIndividuals)
    {
        GameObject nameObj = Instantiate(IndividualObject, transform);
        TextMeshProUGUI nameText = nameObj.GetComponent<TextMeshProUGUI>();
        nameText.text = str;

        // Setting Normal replaces every style copied from the template, including any uppercase
        // style, so the name shows in the case it was given.
        if (overrideUppercaseForIndividuals)
        {
            nameText.fontStyle = FontStyles.Normal;
        }
        nameObj.SetActive(true);
    }

    public void SetDivider(Sprite spr)
    {
        CustomDivider.gameObject.SetActive(true);
        CustomDivider.sprite = spr;
        DividerSpacer.SetActive(true);

    }

    public void SetBasicDivider()
    {
        BasicDivider.gameObject.SetActive(true);
        DividerSpacer.SetActive(true);
    }
}
