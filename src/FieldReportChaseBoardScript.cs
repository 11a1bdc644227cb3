/*
 * Moves a police marker along a row of spots toward a fixed player spot and keeps the board
 * squares showing police, player or combined sprites. currentPoliceSpot indexes both spots and
 * boardSquares. SetStartDistanceFromPolice places the marker instantly; StepForward and StepBack
 * move the index by one, redraw the affected squares and call AnimateToPosition, whose tween ends
 * in StepComplete.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FieldReportChaseBoardScript : MonoBehaviour
{
    public Animator playerAnim;
    public Animator policeAnim;
    RectTransform policeRectTran;
    int currentPoliceSpot;
    /// <summary>
    /// Once currentPoliceSpot reaches this index the combined sprite is used and the player marker
    /// is hidden.
    /// </summary>
    int playerSpot = 4;
    float stepTime = 0.4f;
    float waitTime = 0.4f;
    public Image[] spots;

    public Sprite policeSprite;
    public Sprite playerSprite;
    public Sprite combinedSprite;
    public FieldReportBoardSquare[] boardSquares;
    public void StepForward()
    {
        currentPoliceSpot++;

        // At the last spot the index is clamped back and no square changes, though the marker
        // still animates in place.
        if (currentPoliceSpot >= spots.Length)
        {
            currentPoliceSpot = spots.Length - 1;
        }
        else
        {
            boardSquares[currentPoliceSpot - 1].FadeOut();

            // With playerSpot 4, stepping from 3 to 4 fades square 3 out and turns square 4 into
            // the combined sprite.
            if (currentPoliceSpot >= playerSpot)
            {
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(combinedSprite);
            }
            else
            {
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(policeSprite);
            }
        }

        AnimateToPosition();
    }

    private Vector2 tempV2;
    public void AnimateToPosition()
    {
        tempV2 = GetNewPolicePosition();
        // The X move and its callback start after waitTime, while Y rises 35 units over the first
        // half of the step and bounces back over the second, giving a hop.
        policeRectTran.DOAnchorPosX(tempV2.x, stepTime).SetDelay(waitTime).OnComplete(StepComplete);
        policeRectTran.DOAnchorPosY(tempV2.y + 35, stepTime / 2f).SetEase(Ease.OutCirc).SetDelay(waitTime);
        policeRectTran.DOAnchorPosY(tempV2.y, stepTime / 2f).SetEase(Ease.OutBounce).SetDelay(stepTime / 2f + waitTime);
    }

    public void StepComplete()
    {
        if (currentPoliceSpot >= playerSpot)
        {
            playerAnim.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        policeRectTran = policeAnim.gameObject.GetComponent<RectTransform>();
    }

    internal void SetStartDistanceFromPolice(int newDistance)
    {
        for (int i = 0; i < boardSquares.Length; i++)
        {
            boardSquares[i].image.enabled = false;
        }
        policeRectTran.gameObject.SetActive(true);

        // With playerSpot 4 and at least five spots, distance 2 gives spot 2, distance 9 gives 0,
        // and distance 0 gives 4, which shows the combined sprite.
        currentPoliceSpot = Mathf.Min(Mathf.Max(0, playerSpot - newDistance), spots.Length - 1);

        MoveToSpotPositionInstant();

        if (currentPoliceSpot >= playerSpot)
        {
            playerAnim.gameObject.SetActive(false);
        }
        else
        {
            playerAnim.gameObject.SetActive(true);
        }
    }

    public void StepBack()
    {
        currentPoliceSpot--;

        if (currentPoliceSpot < playerSpot)
        {
            // Stepping back from spot 0 gives -1 here, so square 0 is redrawn and the index is
            // clamped to 0 below.
            if (currentPoliceSpot < 0)
            {
                boardSquares[0].FadeOutIntoNextSprite(policeSprite);
            }
            else
            {
                // Leaving the player's square restores the plain player sprite there instead of
                // fading it out.
                if (currentPoliceSpot + 1 == playerSpot)
                {
                    boardSquares[playerSpot].FadeOutIntoNextSprite(playerSprite);
                }
                else
                {
                    boardSquares[currentPoliceSpot + 1].FadeOut();
                }
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(policeSprite);
            }

            playerAnim.gameObject.SetActive(true);
        }
        else
        {
            if (currentPoliceSpot >= playerSpot)
            {
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(combinedSprite);
                // True when the police stand exactly on playerSpot, clearing the square they just
                // left.
                if (currentPoliceSpot + 1 == playerSpot + 1)
                {
                    boardSquares[currentPoliceSpot + 1].FadeOut();
                }
            }
            else if (currentPoliceSpot + 1 == playerSpot)
            {
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(playerSprite);
            }
            else
            {
                boardSquares[currentPoliceSpot + 1].FadeOut();
                boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(policeSprite);
            }
        }

        if (currentPoliceSpot < 0)
        {
            currentPoliceSpot = 0;
        }

        AnimateToPosition();
    }

    void MoveToSpotPositionInstant()
    {
        policeRectTran.anchoredPosition = GetNewPolicePosition();


        if (currentPoliceSpot >= playerSpot)
        {
            boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(combinedSprite);
        }
        else
        {
            boardSquares[currentPoliceSpot].FadeOutIntoNextSprite(policeSprite);
            boardSquares[playerSpot].FadeOutIntoNextSprite(playerSprite);
        }
    }
    Vector2 GetNewPolicePosition()
    {
        // Clamps the stored index as a side effect, so callers see an in-range currentPoliceSpot
        // afterwards.
        currentPoliceSpot = Mathf.Max(Mathf.Min(spots.Length - 1, currentPoliceSpot), 0);
        return spots[currentPoliceSpot].rectTransform.anchoredPosition;
    }

    internal void OnItemNotFound()
    {
    }

    internal void OnEndingFlourish()
    {
    }

    internal int GetDistanceToPolice()
    {
        // Negative once the police are past the player spot, zero when on it.
        return (playerSpot - currentPoliceSpot);
    }
}
