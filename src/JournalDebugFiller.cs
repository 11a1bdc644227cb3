/*
 * On start, fills the shared journal data with content blocks set in the inspector, then switches
 * on the journal presenter's whole UI. Each of the three arrays is added under its own
 * JournalDataTypes value, so the three kinds of content stay apart.
 */
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Models;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using UnityEngine;

public class JournalDebugFiller : MonoBehaviour
{

    [SerializeField]
    public JournalContentBlockData[] JournalContent;
    public JournalContentBlockData[] JournalCharacterContent;
    public JournalContentBlockData[] JournalTipsContent;
    
    private List<JournalContentBlockData> myList;

    public JournalPresenter journalPresenter;
    
    // Start is called before the first frame update
    void Start()
    {
        // Holds a copy of JournalContent, made before any content is added.
        myList = new List<JournalContentBlockData>(JournalContent);

        for (int i = 0; i < JournalContent.Length; i++)
        {
            DataModel.Instance.journalData.AddContent(JournalContent[i], JournalData.JournalDataTypes.Sep_02);
        }
        for (int i = 0; i < JournalCharacterContent.Length; i++)
        {
            DataModel.Instance.journalData.AddContent(JournalCharacterContent[i], JournalData.JournalDataTypes.Aug_29);
        }
        for (int i = 0; i < JournalTipsContent.Length; i++)
        {
            DataModel.Instance.journalData.AddContent(JournalTipsContent[i], JournalData.JournalDataTypes.Aug_31);
        }

        // The root object is activated, not just the presenter, so the presenter shows even when
        // it sits under an inactive parent.
        journalPresenter.transform.root.gameObject.SetActive(true);
    }
}
