using Core.Arch;

namespace Core.ScriptableObjects.Tutorials
{
    public partial class TutorialEventGroup
    {
        /// <summary>
        /// Undoes TrySubscribeEvent. GlobalEvents removes every listener of the event at once.
        /// </summary>
        public void UnsubscribeEvent()
        {
            GlobalEvents.Instance.RemoveListener(GlobalEvent);
        }
    }
}
