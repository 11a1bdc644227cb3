/*
 * On Start, turns on one scroll layer (index 0–3, moving at speed) through the ScrollersController
 * on the root object, if the root has one.
 */
using System;
using Core.Control.Controllers;
using UnityEngine;
using UnityEngine.Serialization;

public class SetLocationLayerMovingOnStart : MonoBehaviour
{
    [Range(0,3)]public int layerIndex = 3;
    public Vector2 speed = Vector2.left;
    
    private void Start()
    {
        ScrollersController scrollers = transform.root.GetComponent<ScrollersController>();
        if (scrollers != null)
        {
            scrollers.EnableSingle(layerIndex, speed);
        }
    }

    void Update()
    {
        
    }
}
