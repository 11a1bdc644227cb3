/*
 * Animates the settings panel open and closed and relays the view's close event. Enabling
 * subscribes to CloseButtonPressed and starts the open tween. Closing raises SettingsClosed,
 * tweens the panel away, fades the backdrop and moves the scene director on once the tween ends.
 */
using Core.Arch;
using Core.Control.Directors;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AnalyticsEvent = UnityEngine.Analytics.AnalyticsEvent;

namespace Core.Objects.Scripts
{
public class SettingsMenuPresenter : MonoBehaviour
{
    [SerializeField] private SettingsMenuView _view = null;
    [SerializeField] private RectTransform _settingsBackground = null;
    [SerializeField] private Image BackgroundFadeOut = null;

    private const float _tweenDuration = 1.0f;

    Vector2 toV2;
    Vector2 fromV2;

    public Selectable firstSelection = null;
    

	private void OnEnable()
	{
		AnalyticsEvent.ScreenVisit("SettingsMenu");
        _view.CloseButtonPressed += HandleCloseButtonPressed;
        Open();
	}
	
	private void OnDisable()
	{
		_view.CloseButtonPressed -= HandleCloseButtonPressed;
	}

    /// <summary>
    /// We need to force reselection due to going to web browsers and hitting iOS settings screen
    /// </summary>
    /// <param name="hasFocus"></param>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            _view.ReFocusView();
        }
    }
	
	private void HandleCloseButtonPressed()
	{
		Close();
        // Selection moves to the glasses case at once, while the close tween is still running.
        EventSystem.current.SetSelectedGameObject(Singleton<NavigationMain>.Instance.glassesCase.gameObject);
    }

	private void Open()
	{
		EventSystem.current.SetSelectedGameObject(null);
		
        fromV2 = Vector3.zero;
        toV2 = Vector3.one;

        // Both anchors tween from (0.5, 0) to (0.5, 1) over one second with an exponential
        // ease-out.
        fromV2.x = toV2.x = .5f;

		// Focus is restored only when the anchorMax tween completes, after the selection was
		// cleared above.
		_settingsBackground
			.DOAnchorMax(toV2, _tweenDuration)
			.SetEase(Ease.OutExpo).OnComplete(FinaliseOpen)
			.From(fromV2, true);
		
		_settingsBackground
			.DOAnchorMin(toV2, _tweenDuration)
			.SetEase(Ease.OutExpo)
			.From(fromV2, true);
	}

    void FinaliseOpen()
    {
		_view.previousSelectable = firstSelection;
		_view.ReFocusView();
	}

	private void Close()
	{
		Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SettingsClosed);
		toV2 = Vector3.zero;
		toV2.x = .5f;

		_settingsBackground
			.DOAnchorMax(toV2, _tweenDuration)
			.SetEase(Ease.OutExpo);

		_settingsBackground
			.DOAnchorMin(toV2, _tweenDuration)
			.SetEase(Ease.OutExpo)
			.OnComplete(() =>
			{
				// Next runs when the anchorMin tween finishes, one second after Close.
				Singleton<SceneDirector>.Instance.Next(false);
			});
		
		BackgroundFadeOut.DOFade(0, _tweenDuration);
    }
}
}
