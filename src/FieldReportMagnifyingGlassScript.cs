/*
 * Moves a magnifying-glass UI element toward a target each frame with a damped spring and optional
 * circling, and reports when it is close. LateUpdate also keeps a background obstructor on the
 * glass. It rotates the glass by its offset angle from the police element less 45 degrees, and
 * shrinks and hides it as it nears that element's height. Callers drive it through SetTarget,
 * ReturnToOfficer, SetFreeze, SetSpotted and SetUndulate, and poll arrived. Freezing and spotting
 * stop the spring motion, and nothing moves in the first half second after enabling.
 */
using Core.Arch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FieldReportMagnifyingGlassScript : MonoBehaviour
{
    public RectTransform backgroundObstructor;
    public RectTransform policeRectTransform;
    private Image myImage, bgImage;

    private RectTransform rectTransform;
    public RectTransform handRectTransform, boardRectTransform;

    /// <summary>
    /// Offset from the police element, with the vertical gap between the hand and board containers
    /// added.
    /// </summary>
    private Vector2 distanceToPolice;
    private float distanceYBetweenPoliceContainerAndMine;
    
    private Vector3 myTargetScale, obstructorTargetScale;
    
    public float acceleration = 5f;

    public float friction = 1.5f;

    public float undulationSpeed = 3f;

    public float maxSpeed = 900f, maxSpeedReturnToPolice = 3000f;

    /// <summary>
    /// Speed cap in use: maxSpeed after SetTarget, and maxSpeedReturnToPolice after
    /// ReturnToOfficer.
    /// </summary>
    private float maxSpeedCurrent = 550f;

    private RectTransform cursorTarget;

    /// <summary>
    /// targetSize is the circling amplitude on each axis. targetOffset shifts the target and is
    /// nonzero only on the return to the officer.
    /// </summary>
    private Vector2 targetSize, targetPosition, targetPositionWithUndulation, targetOffset;
    
    private Vector2 distance;

    private float timeRunning;

    private Vector2 velocity;

    private bool _undulate = true;
    
    /// <summary>
    /// Time since enabling; movement waits until it reaches 0.5s.
    /// </summary>
    private float timeSinceStarted = 0f;

    private bool _freeze = false;
    private bool _spotted = false;
    
    private bool _arrived = false;
    public bool arrived { get { return _arrived; } }

    private void OnEnable()
    {
        _freeze = true;

        rectTransform = GetComponent<RectTransform>();
        
        // Needed before ReturnToOfficer, which offsets the officer target by this gap.
        distanceYBetweenPoliceContainerAndMine = handRectTransform.localPosition.y - boardRectTransform.localPosition.y;

        myTargetScale = transform.localScale;
        obstructorTargetScale = backgroundObstructor.localScale;
        
        myImage = GetComponent<Image>();
        bgImage = backgroundObstructor.GetComponent<Image>();

        timeSinceStarted = 0f;
        
        // ReturnToOfficer sets targetPosition, so the following SetFreeze snaps the glass onto the
        // officer and holds it there.
        ReturnToOfficer();
        SetFreeze(true);
    }

    public void SetSpotted(bool spotted)
    {
        // Repeated calls with the same value do nothing, so the snap happens once per change.
        if (spotted == _spotted)
        {
            return;
        }

        _spotted = spotted;

        if (_spotted)
        {
            // Starts the shake from the target point; LateUpdate jitters around it while spotted.
            rectTransform.anchoredPosition = targetPosition;
            velocity = Vector3.zero;
        }
        else
        {
            velocity = Vector3.zero;
        }
    }
    
    void LateUpdate()
    {
        backgroundObstructor.anchoredPosition = rectTransform.anchoredPosition;
        
        distanceToPolice = rectTransform.anchoredPosition - policeRectTransform.anchoredPosition;
        
        distanceYBetweenPoliceContainerAndMine = handRectTransform.localPosition.y - boardRectTransform.localPosition.y;

        distanceToPolice.y += distanceYBetweenPoliceContainerAndMine;
        
        rectTransform.localEulerAngles = Vector3.forward * (Mathf.Atan2(distanceToPolice.y, distanceToPolice.x) * Mathf.Rad2Deg - 45f);

        // Shown only while more than 10 units above the officer, after the offset.
        bgImage.enabled = myImage.enabled = distanceToPolice.y > 10f;
        // Lerp clamps its factor, so scale grows from 10% at height 0 to full at 200; at height
        // 100 it is 55%.
        rectTransform.localScale = Vector3.Lerp(myTargetScale * 0.1f, myTargetScale, distanceToPolice.y * 0.005f);
        backgroundObstructor.localScale = Vector3.Lerp(obstructorTargetScale * 0.1f, obstructorTargetScale, distanceToPolice.y * 0.005f);

        timeSinceStarted += Time.deltaTime;
        
        // While frozen or warming up the glass stays put and arrived is not updated.
        if (_freeze)
        {
            return;
        }

        if (timeSinceStarted < 0.5f)
        {
            return;
        }
        
        float tempFriction = friction;
        float tempAcceleration = acceleration;

        if (_spotted)
        {
            // Each frame picks a new point up to 20 up or down and 5 sideways from the target,
            // giving a shake with no spring motion.
            rectTransform.anchoredPosition = targetPositionWithUndulation = targetPosition + Vector2.up * Random.Range(-20f, 20f) + Vector2.left * Random.Range(-5f, 5f);
            
            return;
        }

        timeRunning += Time.deltaTime;
        
        if (cursorTarget != null)
        {
            targetPosition = cursorTarget.anchoredPosition + targetOffset;
            if (_undulate)
            {
                // The circling radius eases toward a quarter of the target's scaled size, growing
                // 100 units per second horizontally. For example, a 120-wide target gives 30.
                targetSize.x = Mathf.MoveTowards(targetSize.x, cursorTarget.rect.width * cursorTarget.localScale.x * 0.25f, Time.deltaTime * 100f);
                targetSize.y = Mathf.MoveTowards(targetSize.y, cursorTarget.rect.height * cursorTarget.localScale.y * 0.25f, Time.deltaTime * 250f);
            }
            else
            {
                targetSize.x = Mathf.MoveTowards(targetSize.x, 0f, Time.deltaTime * 150f);
                targetSize.y = Mathf.MoveTowards(targetSize.y, 0f, Time.deltaTime * 350f);
            }
        }
        else
        {
            // With no target the radius shrinks by only one unit per second.
            targetSize.x = Mathf.MoveTowards(targetSize.x, 0f, Time.deltaTime);
            targetSize.y = Mathf.MoveTowards(targetSize.y, 0f, Time.deltaTime);
        }
        
        targetPositionWithUndulation = targetPosition;
        // Sine on x and cosine on y move the goal around an ellipse with radii targetSize.
        targetPositionWithUndulation.x += Mathf.Sin(timeRunning * undulationSpeed) * targetSize.x;
        targetPositionWithUndulation.y += Mathf.Cos(timeRunning * undulationSpeed) * targetSize.y;
        
        distance = targetPositionWithUndulation - rectTransform.anchoredPosition;

        // Removes friction*dt of the velocity each frame; for example, 1.5 at 60 fps takes off
        // 2.5% per frame.
        velocity -= velocity * tempFriction * Time.deltaTime;

        // Arrived when within half the target's unscaled width, for example within 40 units of an
        // 80-wide target.
        _arrived = cursorTarget != null && distance.sqrMagnitude < cursorTarget.rect.width * cursorTarget.rect.width * 0.25f;

        if (distance.sqrMagnitude > 0.0001f)
        {
            // Acceleration grows with distance, making a spring that friction damps.
            velocity += distance * tempAcceleration * Time.deltaTime;
        }
        else if (velocity.sqrMagnitude < 0.0004f)
        {
            // Once on the goal, any leftover speed below 0.02 is zeroed.
            velocity = Vector2.zero;
        }

        if (velocity.sqrMagnitude > maxSpeedCurrent * maxSpeedCurrent && !_spotted)
        {
            velocity.Normalize();
            velocity *= maxSpeedCurrent;
        }
        
        // Above double time scale, the glass jumps straight to its goal instead of integrating.
        if (Time.timeScale > 2f)
        {
            velocity = Vector2.zero;
            rectTransform.anchoredPosition = targetPositionWithUndulation;
        }
        else
        {
            rectTransform.anchoredPosition += velocity * Time.deltaTime;
        }
    }

    internal void SetUndulate(bool v)
    {
        _undulate = v;
    }

    internal void SetFreeze(bool v)
    {
        _freeze = v;
        // Any freeze change clears velocity and snaps to targetPosition. That position updates
        // only while moving or through ReturnToOfficer.
        velocity = Vector2.zero;
        
        rectTransform.anchoredPosition = targetPosition;
    }

    internal void SetTarget(RectTransform _cursorTarget, bool undulate = true)
    {
        cursorTarget = _cursorTarget;

        // Resets circling, spotted, arrived and freeze, so each new target starts unfrozen with
        // zero circling radius.
        targetSize = Vector2.zero;
        
        _spotted = false;
        _arrived = false;
        _freeze = false;
        _undulate = undulate;

        targetOffset = Vector2.zero;
        maxSpeedCurrent = maxSpeed;
    }

    internal void ReturnToOfficer()
    {
        SetTarget(policeRectTransform, false);
        targetOffset = Vector2.down * distanceYBetweenPoliceContainerAndMine;
        // Set now rather than on the next frame, so SetFreeze can snap straight to the officer.
        targetPosition = cursorTarget.anchoredPosition + targetOffset;
        maxSpeedCurrent = maxSpeedReturnToPolice;
    }
}
