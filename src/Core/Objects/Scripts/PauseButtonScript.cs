/*
 * A subclass of BaseButtonScript whose on/off overrides simply return the base result. Private
 * helpers either enter the pause state through SceneDirector or raise the global close-pause-menu
 * event.
 */
using Core.Arch;
using Core.Control.Directors;

namespace Core.Objects.Scripts
{
    public class PauseButtonScript : BaseButtonScript
    {
        public override bool OnSetOn()
        {
            return base.OnSetOn();
        }

        public override bool OnSetOff()
        {
            return base.OnSetOff();
        }
        
        private void OpenPauseScreen()
        {
            Singleton<SceneDirector>.Instance.EnterPauseState(true);
        }
        
        private void ClosePauseScreen()
        {
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.ClosePauseMenu);
        }
    }
}
