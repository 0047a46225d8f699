using UnityEngine;

/// <summary>
/// Design size of the screen and how to fit it; subclasses set the camera from these.
/// </summary>
public class MultiScaleCamera : MonoBehaviour
{
    public ScalePolicy scalePolicy;
    public float desiredWidth = 720f;
    public float desiredHeight = 1280f;
    public float pixelsToUnits = 100f;
}
