/*
 * Shakes the scene's Parallaxing layer for ShakeTime seconds, with an amplitude that falls
 * linearly from ShakeTime × ShakeMultiplier toward zero. The shake stops early when a location
 * background transition starts. Start must have found the layer first, or the coroutine exits at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Control.Controllers;
using UnityEngine;

public class ScreenShakeScript : MonoBehaviour
{
    public float ShakeTime = 1f;
    public float ShakeMultiplier = 400f;
    private Parallaxing myLayer;
    private Vector2 startPos;

    IEnumerator ScreenShake()
    {
        if (myLayer == null)
        {
            yield break;
        }
        float currentShakeTime = ShakeTime;
        startPos = myLayer.GetCurrentPositionValues();

        // Shakes around the position captured at the start. With the defaults 1 and 400, the first
        // frame's amplitude is just under 400.
        while (currentShakeTime > 0 && (LocationController.Instance == null || !LocationController.Instance.BackgroundTransition.inTransition))
        {
            yield return null;
            currentShakeTime -= Time.deltaTime;
            myLayer.RandomShake(currentShakeTime*ShakeMultiplier, startPos.x, startPos.y);
        }
    }

    public void PlayScreenShake()
    {
        StartCoroutine(ScreenShake());
    }
    void Start()
    {
        myLayer = FindObjectOfType<Parallaxing>();
    }
}
