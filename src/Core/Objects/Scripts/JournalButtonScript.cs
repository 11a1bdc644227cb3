using Rewired;
using Core.Arch;
using Core.Control.Directors;
using Core.Control.Logic;
using Core.Interactable.InteractableActions;
using Core.Objects.Scripts;
using Core.Objects.Classes;
using Core.Control.Features.Arcade;
using Core.Control.Features.Tutorial.Logic;
using Core.Control.Features.Tutorial.Logic.TutorialFlags;
using Core.Arch.Enums;

using Core.Arch.Utilities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.Analytics;

namespace Core.Objects.Scripts
{
    public class JournalButtonScript : BaseButtonScript
    {
        /// <summary>
        /// Both state changes are accepted unconditionally and do no work here.
        /// </summary>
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
