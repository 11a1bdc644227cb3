/*
 * Scrolls a credits RectTransform upward in fixed steps after a two-second delay, jumps it back
 * below once it passes a height limit, and restores the starting position whenever the component
 * is disabled.
 */
using System.Collections;
using UnityEngine;

public class CreditAutoscroll : MonoBehaviour
{
    /// <summary>
    /// Added on each step rather than per second, so the scroll rate also depends on how often the
    /// coroutine resumes.
    /// </summary>
    public float speed;
    [SerializeField]
    private RectTransform thisRT;
    /// <summary>
    /// Restored in OnDisable so each enable restarts the roll from the same place.
    /// </summary>
    private Vector2 _originalAnchoredPosition;
    private Coroutine _rollCoroutine;

    private void OnEnable()
    {
        _originalAnchoredPosition = thisRT.anchoredPosition;
        _rollCoroutine = StartCoroutine(RollCredits());
    }
    private void OnDisable()
    {
        if (_rollCoroutine != null)
        {
            StopCoroutine(_rollCoroutine);
            _rollCoroutine = null;
        }
        thisRT.anchoredPosition = _originalAnchoredPosition;
    }

    IEnumerator RollCredits()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            thisRT.anchoredPosition += new Vector2(0, speed);

            if (thisRT.anchoredPosition.y > 7980f)
            {
                thisRT.anchoredPosition = new Vector2(0, -800);
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
}
