using UnityEngine;

/// <summary>
/// Puts every SpriteRenderer under this object on one sorting layer.
/// </summary>
public class PCSortingGroup : MonoBehaviour
{
    public string SortingLayer;

    public void Apply()
    {
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
        {
            sr.sortingLayerName = SortingLayer;
        }
    }
}
