// Stands in for inkle's ink runtime: InkList and InkListItem (ink LIST values).
using System.Collections.Generic;
using System.Linq;

namespace Ink.Runtime
{
    public struct InkListItem
    {
        public readonly string originName;
        public readonly string itemName;

        public InkListItem(string originName, string itemName)
        {
            this.originName = originName;
            this.itemName = itemName;
        }
    }

    public class InkList : Dictionary<InkListItem, int>
    {
        public bool ContainsItemNamed(string itemName)
        {
            return Keys.Any(item => item.itemName == itemName);
        }
    }
}
