// Stands in for inkle's ink runtime: InkList (an ink LIST value, here the names of its items).
using System.Collections.Generic;

namespace Ink.Runtime
{
    public class InkList : HashSet<string>
    {
        public bool ContainsItemNamed(string itemName)
        {
            return Contains(itemName);
        }
    }
}
