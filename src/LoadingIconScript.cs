using UnityEngine;

public class LoadingIconScript : MonoBehaviour
{
    public float RotationsPerMinute;

    // Update is called once per frame
    void Update () {
        // One rotation is 360 degrees per 60 seconds, so 6 degrees per second per RPM; 10 RPM
        // turns 60 degrees a second.
        transform.Rotate(0f, 0f, 6f * RotationsPerMinute * Time.deltaTime);
    }
}
