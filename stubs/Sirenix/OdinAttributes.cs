// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): inspector hints, no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Odin's own enum also has None, listed first, so its numbers and default value differ from
    /// these.
    /// </summary>
    public enum InfoMessageType
    {
        Info,
        Warning,
        Error
    }

    public enum TitleAlignments
    {
        Left
    }

    /// <summary>
    /// Every constructor in these stubs drops its arguments, unlike Odin, whose attributes keep
    /// them in public fields for the inspector to read.
    /// </summary>
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name)
        {
        }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0f)
        {
        }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true)
        {
        }
    }

    public class HideInTablesAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InlineButtonAttribute : Attribute
    {
        public InlineButtonAttribute(string action, string label = null)
        {
        }
    }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width)
        {
        }
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false)
        {
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class RequiredAttribute : Attribute
    {
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true)
        {
        }
    }

    public class TableListAttribute : Attribute
    {
        public int NumberOfItemsPerPage;
        public bool ShowPaging;
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        {
        }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter)
        {
        }
    }

    public class VerticalGroupAttribute : Attribute
    {
        public VerticalGroupAttribute(string groupId, float order = 0f)
        {
        }
    }
}
