using Core.Control.Directors;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using Core.Arch.Enums;

// Plays the intro video, which can be skipped with the skip button
namespace Core.Arch.Managers
{
    /// <summary>
    /// Plays the intro video and moves to the next scene either when it ends or when the skip
    /// button closes it.
    /// </summary>
    public class IntroVideoManager : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _player;
        [SerializeField] private Button _skipButton;

        private void OnEnable()
        {
            // Focuses the skip button so controller or keyboard input can press it straight away.
            EventSystem.current.SetSelectedGameObject(_skipButton.gameObject);
            _player.loopPointReached += VideoEnded;
        }
        private void OnDisable()
        {
            // Unsubscribes to match OnEnable, so a re-enabled manager does not advance the scene
            // twice.
            _player.loopPointReached -= VideoEnded;
        }

        private void VideoEnded(VideoPlayer source)
        {
            CloseVideo();
        }
        
        /// <summary>
        /// Closes the video and moves on to the next scene
        /// </summary>
        public void CloseVideo()
        {
            SceneDirector.Instance.Next(false);
        }
    }
}
