/*
 * Sets the main camera's orthographic size once at Start so the design resolution fits the screen
 * according to scalePolicy, and does nothing when the policy is UNSCALED.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MultiScaleCameraHomeStory : MultiScaleCamera
{
    private void Start()
    {
        if (scalePolicy == ScalePolicy.UNSCALED)
        {
            return;
        }

        float desiredAspect = desiredWidth / desiredHeight;
        float currentAspect = (float)Screen.width / (float)Screen.height;
        // Greater than 1 when the screen is narrower than the design aspect; a ratio of 1.25 turns
        // a half-height of 6.4 units into 8.
        float viewSpaceRatio = desiredAspect / currentAspect;

        // Half the design height in world units, e.g. 1280 px at 100 pixels per unit gives 6.4.
        float currentOrthogSizeInUnits = desiredHeight / 2f / pixelsToUnits;

        float orthogSize = 0f;

        // A screen narrower than the design overrides any policy with FIXED_WIDTH, and the field
        // keeps that value afterwards.
        if (currentAspect < desiredAspect)
        {
            scalePolicy = ScalePolicy.FIXED_WIDTH;
        }

        switch (scalePolicy)
        {
            case ScalePolicy.EXACT_FIT:
                {
                    // EXACT_FIT and STRETCH also force the camera's aspect to the design aspect.
                    Camera.main.aspect = desiredAspect;

                    if (currentAspect >= desiredAspect)
                    {
                        orthogSize = currentOrthogSizeInUnits * viewSpaceRatio;
                    }
                    else
                    {
                        orthogSize = currentOrthogSizeInUnits;
                    }
                    break;
                }
            case ScalePolicy.FIXED_WIDTH:
                {
                    orthogSize = currentOrthogSizeInUnits * viewSpaceRatio;

                    break;
                }
            case ScalePolicy.FIXED_HEIGHT:
                {
                    orthogSize = currentOrthogSizeInUnits;

                    break;
                }
            case ScalePolicy.NO_BORDER:
                {
                    if (currentAspect >= desiredAspect)
                    {
                        orthogSize = currentOrthogSizeInUnits * viewSpaceRatio;
                    }
                    else
                    {
                        orthogSize = currentOrthogSizeInUnits;
                    }

                    break;
                }
            case ScalePolicy.STRETCH:
                {
                    orthogSize = currentOrthogSizeInUnits;
                    Camera.main.aspect = desiredAspect;
                    break;
                }
        }

        // Size and aspect are set on Camera.main, the camera tagged MainCamera, rather than
        // through this component's own Camera.
        Camera.main.orthographicSize = orthogSize;
    }
}
