/*
 * A BaseButtonScript subclass whose on and off hooks do nothing but return true, leaving all other
 * behaviour to the base class.
 */
using Rewired;
using Core.Arch;
using Core.Control.Directors;
using Core.Objects.Scripts;
using Core.Objects.Classes;
using Core.Arch.Enums;

using Core.Arch.Utilities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.Analytics;

namespace Core.Objects.Scripts
{
    public class JournalButtonScript : BaseButtonScript
    {
        public override bool OnSetOn()
        {
            return true;
        }
    
        public override bool OnSetOff()
        {
            return true;
        }
    }
}
