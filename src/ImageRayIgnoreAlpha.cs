/*
 * Lowers hit-testing on this object's Image so taps land only where the sprite's alpha reaches the
 * threshold. The value is applied once in Start and defaults to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageRayIgnoreAlpha : MonoBehaviour
{
    [SerializeField]
    float threshold = 0.5f;

    void Start()
    {
        GetComponent<Image>().alphaHitTestMinimumThreshold = threshold;
    }


}
