/*
 * Moves a UI marker so it follows whatever the EventSystem currently has selected. Each LateUpdate
 * reads the selection and applies that control's HighlighterConfig: speed, offset, override
 * position, or hide. A selection whose Image or CanvasGroup is fully transparent counts as no
 * selection. Directional or submit input that lands on a new selection wakes the marker.
 * MoveHighlighterToPosition then eases the marker toward the target and fades it once two seconds
 * pass without a wake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Core.Objects.Scripts;
using Core.Arch;
using Core.Objects.Classes;
using Core.Control.Controllers;
using Core.Arch.Enums;
using Core.Control;
using Rewired;
using static LocalizationManager;

public class Highlighter : MonoBehaviour
{
	Rewired.Player player;
	[SerializeField]
	Camera _camera;

	/// <summary>
	/// Time.time of the last wake; the marker starts fading once more than 2 seconds have passed
	/// since this value.
	/// </summary>
	float highlightTimer;
    GameObject prevSelectGO, currSelectGO;
    
    Image highlighterImage;
    /// <summary>
    /// Fraction of the remaining distance covered per LateUpdate: 0.1 moves 10% of the gap each
    /// frame, so the speed depends on frame rate.
    /// </summary>
    float highlighterSpeed = .1f;

    RectTransform highlighter;

    Vector3 offset;
    Transform overridePosition;
    /// <summary>
    /// Set by navigation or submit input and cleared when the marker's alpha reaches 0, so a faded
    /// marker only turns visible again after fresh input.
    /// </summary>
    bool inputReceived;
	private void Awake()
	{
		player = ReInput.players.GetPlayer(0);

		highlighter = GetComponent<RectTransform>();
        highlighterImage = GetComponent<Image>();
		SetupHighlighter();
        NavigationMain.Instance._camera = _camera;
    }

	

	GameObject GetSelectedGameObject()
	{
		return EventSystem.current.currentSelectedGameObject;
	}

	void SetupHighlighter()
	{
		prevSelectGO = GetSelectedGameObject();
		// Starting at 0 means the marker begins fading once two seconds of play time have passed,
		// unless it is woken first.
		highlightTimer = 0;
	}

	private void WakeHighlighter()
	{
        // A wake without input only resets the timer; the colour is left as is, so a hidden marker
        // stays hidden.
        if (inputReceived)
            highlighterImage.color = Color.white;
        highlightTimer = Time.time;
    }

	void MoveHighlighterToPosition(GameObject targetGO, float accuracy = .1f)
	{
        if (targetGO == null)
            return;

		Vector3 comparePos;

        // calculate midpoint between left & right positioning
		RectTransform rectTransform = targetGO.GetComponent<RectTransform>();

		if (rectTransform)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			// corners[0] is bottom-left and corners[2] is top-right, so this yields their average,
			// the rect's centre: corners (0,0) and (100,40) give (50,20).
			Vector2 midpoint = corners[0] - (corners[0] - corners[2]) / 2;
			comparePos = new Vector3(midpoint.x, midpoint.y, 0);
		}
		else
		{
			comparePos = targetGO.transform.position;
		}

		// An override transform replaces the rect centre entirely.
		if (overridePosition != null)
		{
			comparePos = overridePosition.transform.position;
		}

        // Tappable content converts the world point into screen pixels before it is compared and
        // moved to.
        if (targetGO.GetComponent<TappableContentScript>() && _camera != null)
        {
            comparePos = _camera.WorldToScreenPoint(comparePos);
        }


        // The squared distance is compared against accuracy, so the default .1 stops movement
        // within about 0.32 units of the point; the offset is not part of this distance.
        if (Mathf.Pow(comparePos.x - highlighter.transform.position.x, 2) + Mathf.Pow(comparePos.y - highlighter.transform.position.y, 2) > accuracy)
        {
            highlighter.transform.position = Vector3.Lerp(highlighter.transform.position, comparePos + offset, highlighterSpeed);
		}

		// Each call past the two-second mark removes 0.1 alpha, so a fully visible marker vanishes
		// over about ten frames.
		if (Time.time - highlightTimer > 2)
		{
			FadeHighlighter();
		}

        // While the target point lies outside the screen rectangle, the timer keeps being reset
        // and the marker does not fade.
        if(comparePos.x>Screen.width || comparePos.x < 0 || comparePos.y > Screen.height || comparePos.y<0)
        {
            WakeHighlighter();
        }
	}

    /// <summary>
    /// Subtracts step from alpha and clamps the result to 0..1; step 1 hides the marker at once.
    /// Reaching exactly 0 also clears inputReceived.
    /// </summary>
    void FadeHighlighter(float step = .1f)
    {
        var color = highlighterImage.color;
        color.a -= step;
        if (color.a < 0)
            color.a = 0;
        if (color.a > 1)
            color.a = 1;
        if (color.a == 0)
            inputReceived = false;
        highlighterImage.color = color;
    }

    private void LateUpdate()
	{
        currSelectGO = GetSelectedGameObject();
		if (currSelectGO != null)
        {
            var config = currSelectGO.GetComponent<HighlighterConfig>();

            if (config)
            {
                // Hides the marker instantly but still lets it track the control below.
                if (!config.isShowHighlighter)
                    FadeHighlighter(1);

                // The value -1 means use the default 0.1.
                if (config.highlighterSpeed != -1)
                    highlighterSpeed = config.highlighterSpeed;
                else
                    highlighterSpeed = 0.1f;


                if (config.PositionOverrideObject != null)
                {
                    overridePosition = config.PositionOverrideObject.transform;
                }
                else
                {
                    overridePosition = null;
                }

                offset = config.offset;
            }
            else
            {
                // Resets the defaults so a previous control's config does not carry over.
                highlighterSpeed = 0.1f;
                offset = Vector3.zero;
                overridePosition = null;
            }

            var selectedImg = currSelectGO.GetComponent<Image>();
            var canvasGroup = currSelectGO.GetComponent<CanvasGroup>();

            // A selected but invisible control is treated as no selection, which hides the marker
            // below.
            if (selectedImg && selectedImg.color.a == 0)
            {
                currSelectGO = null;
            }

            if (canvasGroup && canvasGroup.alpha == 0)
            {
                currSelectGO = null;
            }
        }

        // Only input-driven selection changes wake the marker; a change made without this input
        // just moves it.
        if(GetUpInput() || GetDownInput() || GetLeftInput() || GetRightInput() || player.GetButtonDown(RewiredConsts.Action.UISubmit))
        {
            inputReceived = true;
            if (currSelectGO != prevSelectGO)
            {
                prevSelectGO = currSelectGO;
                WakeHighlighter();
            }
        }

        if (currSelectGO != null)
		{
			MoveHighlighterToPosition(currSelectGO);
        }
		else
		{
            FadeHighlighter(1);
        }
	}

    /// <summary>
    /// Starts one bump when condition holds, no bump handle is stored and a direction is pressed.
    /// When condition is false the handle is dropped so a later true can bump again.
    /// </summary>
    private void AnimateButtonOnce(ref Coroutine co, bool condition, Transform transform)
    {
        if (condition)
        {
            if (co == null && GetDirectionalInput())
            {
                co = StartCoroutine(BumpAnimation(transform));
            }
        }
        else
        {
            co = null;
        }
    }

    /// <summary>
    /// After 0.1 s, grows the scale by 0.005 per step for 6 steps (0.03 in total), then shrinks it
    /// by the same amount, ending at the starting scale.
    /// </summary>
    IEnumerator BumpAnimation(Transform target)
    {
        float delayBeforeBeginning = .1f;

        int numSteps = 6;
        float timeBetweenSteps = 0.01f;
        float amountIncremented = 0.005f;

        yield return new WaitForSeconds(delayBeforeBeginning);

        Vector3 scaleInc = new Vector3(amountIncremented, amountIncremented, 0);

        for (int i = 0; i < numSteps; i++)
        {
            target.localScale += scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
        }
        for (int i = 0; i < numSteps; i++)
        {
            target.localScale -= scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
        }
    }

    #region Input Functions
    bool GetDirectionalInput()
    {
        return (GetUpInput() ||
            GetDownInput() ||
            GetLeftInput() ||
            GetRightInput());
    }

    /// <summary>
    /// Up needs vertical above the deadzone and larger in magnitude than horizontal. An exact
    /// diagonal such as (0.5, 0.5) counts as no direction in any of these checks.
    /// </summary>
    bool GetUpInput(float deadzone = .1f)
    {
        return (player.GetAxisRaw(RewiredConsts.Action.UIVertical) > deadzone && Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIVertical)) > Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIHorizontal)));
    }

    /// <summary>
    /// The deadzone is negative here and compared with &lt;, so down needs vertical below -0.1.
    /// </summary>
    bool GetDownInput(float deadzone = -0.1f)
    {
        return (player.GetAxisRaw(RewiredConsts.Action.UIVertical) < deadzone && Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIVertical)) > Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIHorizontal)));
    }

    bool GetRightInput(float deadzone = .1f)
    {
        return (player.GetAxisRaw(RewiredConsts.Action.UIHorizontal) > deadzone && Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIHorizontal)) > Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIVertical)));
    }

    bool GetLeftInput(float deadzone = -0.1f)
    {
        return (player.GetAxisRaw(RewiredConsts.Action.UIHorizontal) < deadzone && Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIHorizontal)) > Mathf.Abs(player.GetAxisRaw(RewiredConsts.Action.UIVertical)));
    }
    #endregion
}
