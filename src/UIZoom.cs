/*
 * Scales this object when the public deltaF changes, checking every frame and keeping the scale
 * between its starting value and maxZoom times that.
 */
using UnityEngine;
public class UIZoom : MonoBehaviour
{
    [SerializeField]
    float zoomSpeed = 0.1f;
    [SerializeField]
    float maxZoom = 10f;
    public float deltaF = 1f;

    Vector3 initialScale;
    float fFormerValue = 1f;
    void Awake()
    {
        initialScale = transform.localScale;
    }
    void Update()
    {
        // fFormerValue starts at 1 like deltaF, so nothing happens until deltaF is changed.
        if(fFormerValue != deltaF)
        {
            SetVal(deltaF);
            fFormerValue = deltaF;
        }
    }

    public void SetVal(float fVal)
    {
        // Adds to the current scale rather than setting it: with zoomSpeed 0.1, a deltaF of 2 adds
        // 0.2 per axis, so a scale of 1 becomes 1.2.
        var delta = Vector3.one * (fVal * zoomSpeed);
        var desiredScale = transform.localScale + delta;
        desiredScale = ClampDesiredScale(desiredScale);
        transform.localScale = desiredScale;
    }


    Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        // Clamps each axis on its own; with an initial scale of (1,1,1) and maxZoom 10, each axis
        // stays within 1 to 10.
        desiredScale = Vector3.Max(initialScale, desiredScale);
        desiredScale = Vector3.Min(initialScale*maxZoom, desiredScale);
        return desiredScale;
    }
}
