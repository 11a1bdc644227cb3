using System;
using System.Collections.Generic;
using Core.Arch.Enums;
using Core.Objects.Classes;
using Core.ScriptableObjects;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The journal's content blocks, filed by section. The Achievements section always holds the two
/// pages of the stamp list, each beside the stamp detail view.
/// </summary>
public class JournalData
{
    /// <summary>
    /// Tab index and page numbering follow these values. Story, Lyrics and Diary are filled from
    /// Ink and Achievements comes last of the tabs; the dated sections are the older journal
    /// sections, still filled by JournalDebugFiller.
    /// </summary>
    public enum JournalDataTypes
    {
        Story,
        Lyrics,
        Diary,
        Achievements,
        Aug_29,
        Aug_31,
        Sep_02
    }

    private const int ACHIEVEMENTS_PER_PAGE = 16;

    private static readonly fsSerializer _serializer = new fsSerializer();

    public JournalDataTypes lastAddedDataType;

    private readonly Dictionary<JournalDataTypes, List<JournalContentBlockData>> _content = new Dictionary<JournalDataTypes, List<JournalContentBlockData>>();

    public JournalData()
    {
        Reset();
    }

    /// <summary>
    /// An unknown category is logged and filed under Story. Case is ignored.
    /// </summary>
    public static JournalDataTypes DataTypeFromString(string category)
    {
        if (Enum.TryParse(category, true, out JournalDataTypes type))
        {
            return type;
        }

        Debug.LogError("JournalData: unknown journal category " + category + ", filed under Story");
        return JournalDataTypes.Story;
    }

    public void Reset()
    {
        _content.Clear();
        for (int offset = 0; offset < ACHIEVEMENTS_PER_PAGE * 2; offset += ACHIEVEMENTS_PER_PAGE)
        {
            AddContent(new JournalContentBlockData { blockType = JournalContentBlockData.JournalContentBlockTypes.AchievementList, text = offset.ToString() }, JournalDataTypes.Achievements);
            AddContent(new JournalContentBlockData { blockType = JournalContentBlockData.JournalContentBlockTypes.AchievementItem, text = offset.ToString() }, JournalDataTypes.Achievements);
        }
        lastAddedDataType = JournalDataTypes.Story;
    }

    public void AddContent(JournalContentBlockData block, JournalDataTypes type)
    {
        GetDataByType(type).Add(block);
        lastAddedDataType = type;
    }

    /// <summary>
    /// A snippet with a sprite becomes text with the image beside it, otherwise plain text. The
    /// text is a list of Ink variable names, read when the block is shown.
    /// </summary>
    public void AddContentAutoDisplayType(string text, Sprite sprite, JournalDataTypes type, string imageSrc = null)
    {
        AddContent(new JournalContentBlockData
        {
            blockType = sprite == null ? JournalContentBlockData.JournalContentBlockTypes.text : JournalContentBlockData.JournalContentBlockTypes.textWithImageRight,
            text = text,
            imageSrc = imageSrc ?? "",
            image = sprite
        }, type);
    }

    public List<JournalContentBlockData> GetDataByType(JournalDataTypes type)
    {
        if (!_content.TryGetValue(type, out var blocks))
        {
            blocks = new List<JournalContentBlockData>();
            _content.Add(type, blocks);
        }

        return blocks;
    }

    public bool IsDataEmptyByType(JournalDataTypes type)
    {
        return GetDataByType(type).Count == 0;
    }

    /// <summary>
    /// Block heights depend on the text in the current language, so they are measured again.
    /// </summary>
    public void RefreshAfterLanguageChange()
    {
        foreach (var blocks in _content.Values)
        {
            foreach (var block in blocks)
            {
                block.calculatedHeight = false;
            }
        }
    }

    /// <summary>
    /// Each section's blocks as JSON. The journal only ever holds the running story's content.
    /// </summary>
    public Dictionary<JournalDataTypes, string> GetJournalData(GameStoryType story)
    {
        var data = new Dictionary<JournalDataTypes, string>();
        foreach (var section in _content)
        {
            _serializer.TrySerialize(typeof(List<JournalContentBlockData>), section.Value, out fsData serialised).AssertSuccessWithoutWarnings();
            data.Add(section.Key, fsJsonPrinter.CompressedJson(serialised));
        }

        return data;
    }

    /// <summary>
    /// Replaces the whole journal; sections missing from the data keep their reset content.
    /// </summary>
    public void SetJournalData(Dictionary<JournalDataTypes, string> data)
    {
        Reset();
        foreach (var section in data)
        {
            List<JournalContentBlockData> blocks = null;
            _serializer.TryDeserialize(fsJsonParser.Parse(section.Value), ref blocks).AssertSuccessWithoutWarnings();
            _content[section.Key] = blocks;
        }
    }

    public Dictionary<SaveReferenceType, string> GetJournalExtraData()
    {
        return new Dictionary<SaveReferenceType, string>
        {
            { SaveReferenceType.Journal_LastAdded, lastAddedDataType.ToString() }
        };
    }

    public void SetJournalExtraData(Dictionary<SaveReferenceType, string> data)
    {
        if (data.TryGetValue(SaveReferenceType.Journal_LastAdded, out var lastAdded))
        {
            lastAddedDataType = DataTypeFromString(lastAdded);
        }
    }
}
